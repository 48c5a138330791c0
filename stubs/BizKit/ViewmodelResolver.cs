// Replaces the outside library BizKit (not served by any package registry): view models for models.

using System;
using System.Collections.Generic;

namespace BizKit.Wpf.AppFramework.Converters
{
    public interface IViewmodelResolver
    {
        object Resolve(object model);
    }

    public class ViewmodelResolver<TModel, TViewModel> : IViewmodelResolver
    {
        private readonly Func<TModel, TViewModel> _create;
        private readonly Dictionary<TModel, TViewModel> _viewModels = new Dictionary<TModel, TViewModel>();

        public ViewmodelResolver(Func<TModel, TViewModel> create)
        {
            _create = create;
        }

        public object Resolve(object model)
        {
            if (!(model is TModel key))
                return null;
            if (!_viewModels.TryGetValue(key, out var viewModel))
                _viewModels[key] = viewModel = _create(key);
            return viewModel;
        }
    }
}
