// Replaces the outside library BizKit (not served by any package registry): a collection kept in step with another.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BizKit.Data.Tools
{
    public class CollectionSynchronizer<TSource, TTarget>
    {
        private readonly ICollection<TSource> _source;
        private readonly ICollection<TTarget> _target;
        private readonly Func<TSource, TTarget> _create;
        private readonly Func<TTarget, TSource> _getSource;

        public CollectionSynchronizer(ICollection<TSource> source, ICollection<TTarget> target, Func<TSource, TTarget> create,
            Func<TTarget, TSource> getSource)
        {
            _source = source;
            _target = target;
            _create = create;
            _getSource = getSource;
            foreach (var item in source)
                target.Add(create(item));
            if (source is INotifyCollectionChanged notifying)
                notifying.CollectionChanged += OnSourceChanged;
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _target.Clear();
                foreach (var item in _source)
                    _target.Add(_create(item));
                return;
            }
            foreach (TSource item in e.OldItems ?? new TSource[0])
                _target.Remove(_target.First(target => Equals(_getSource(target), item)));
            var index = e.NewStartingIndex;
            foreach (TSource item in e.NewItems ?? new TSource[0])
            {
                if (_target is IList<TTarget> list && index >= 0 && index <= list.Count)
                    list.Insert(index++, _create(item));
                else
                    _target.Add(_create(item));
            }
        }
    }
}
