/*
 * Multi-binding converter that turns the first value into its view model through the resolver
 * given as the second value. It yields null when that value is not a resolver, and it converts one
 * way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BizKit.Wpf.AppFramework.Converters;

namespace Unmined.WpfApp.Screens.Common
{
    // The values are the item and the list's view model resolver.
    public class ItemViewModelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var resolver = values[1] as IViewmodelResolver;
            return resolver == null ? null : resolver.Resolve(values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
