// Replaces the outside library Caliburn.Micro (not served by any package registry): view location and binding.

using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        public static UIElement LocateForModel(object model)
        {
            if ((model as ViewAware)?.GetView() is UIElement attached && !(attached is Window))
                return attached;
            var modelType = model.GetType();
            var name = modelType.Name.Split('`')[0];
            // Only a "ViewModel" suffix becomes "View" in the same namespace and assembly here,
            // unlike Caliburn.Micro, whose conventions also map namespaces such as ViewModels to
            // Views.
            var viewType = name.EndsWith("ViewModel", StringComparison.Ordinal)
                ? modelType.Assembly.GetType(modelType.Namespace + "." + name.Substring(0, name.Length - "Model".Length))
                : null;
            if (viewType?.GetConstructor(Type.EmptyTypes) == null)
                return new TextBlock { Text = "Cannot find view for " + modelType };
            return (UIElement)Activator.CreateInstance(viewType);
        }
    }

    public static class ViewModelBinder
    {
        // A button named X calls the model's method X(), enabled by its property CanX; the search stops at elements bound to a model of their own.
        public static void Bind(object model, DependencyObject view)
        {
            if (view is FrameworkElement element)
                element.DataContext = model;
            var aware = model as ViewAware;
            if (aware != null && aware.GetView() == view)
                return;
            aware?.AttachView(view);
            BindButtons(model, view, view);
        }

        private static void BindButtons(object model, DependencyObject root, DependencyObject element)
        {
            if (element != root && element.ReadLocalValue(FrameworkElement.DataContextProperty) != DependencyProperty.UnsetValue)
                return;
            if (element is ButtonBase button && !string.IsNullOrEmpty(button.Name))
            {
                // Only buttons and methods without parameters are bound in this stub, unlike
                // Caliburn.Micro, whose conventions also bind properties to controls of the same
                // name and pass parameters to actions.
                var method = model.GetType().GetMethod(button.Name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    button.Click += (sender, e) => method.Invoke(model, null);
                    var guard = model.GetType().GetProperty("Can" + button.Name);
                    if (guard != null)
                        button.SetBinding(UIElement.IsEnabledProperty, new Binding(guard.Name) { Source = model, Mode = BindingMode.OneWay });
                }
            }
            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>())
                BindButtons(model, root, child);
        }
    }

    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject element)
        {
            return element.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject element, object value)
        {
            element.SetValue(ModelProperty, value);
        }

        private static void OnModelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not ContentControls are left alone here, whereas Caliburn.Micro
            // sets whatever content property the element declares.
            if (!(element is ContentControl control))
                return;
            if (e.NewValue == null)
            {
                control.Content = null;
                return;
            }
            var view = ViewLocator.LocateForModel(e.NewValue);
            if (view is FrameworkElement shown && shown.Parent is ContentControl previous && previous != control)
                previous.Content = null;
            ViewModelBinder.Bind(e.NewValue, view);
            control.Content = view;
        }
    }
}
