// Replaces the outside library Caliburn.Micro (not served by any package registry): the start of a WPF application.

using System;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public class BootstrapperBase
    {
        protected void Initialize()
        {
            Application.Current.Startup += OnStartup;
            Configure();
            IoC.GetInstance = GetInstance;
        }

        protected virtual void Configure()
        {
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual void OnStartup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Caliburn.Micro hands the view model to an IWindowManager got from IoC, whereas this stub
        /// locates, binds and shows the window itself.
        /// </summary>
        protected void DisplayRootViewFor<TViewModel>()
        {
            var model = IoC.GetInstance(typeof(TViewModel), null);
            var view = ViewLocator.LocateForModel(model);
            ViewModelBinder.Bind(model, view);
            var window = view as Window ?? new Window { Content = view, DataContext = model, SizeToContent = SizeToContent.WidthAndHeight };
            if (model is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty))
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.OneWay });
            (model as IActivate)?.Activate();
            window.Closed += (sender, e) => (model as IDeactivate)?.Deactivate(true);
            Application.Current.MainWindow = window;
            window.Show();
        }
    }
}
