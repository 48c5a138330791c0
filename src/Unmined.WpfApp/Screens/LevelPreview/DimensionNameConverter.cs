/*
 * WPF value converter that turns a dimension folder name into a display label: the three known
 * names get a friendly suffix, other strings pass through unchanged, and a non-string or null
 * value yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class DimensionNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dimension = value as string;
            if (dimension == null)
            {
                return null;
            }

            switch (dimension)
            {
                // The overworld is reported as ".", so only the friendly label is shown and "."
                // becomes "(Overworld)".
                case ".":
                    return "(Overworld)";

                case "DIM-1":
                    return "DIM-1 (Nether)";

                case "DIM1":
                    return "DIM1 (The End)";

                default:
                    return dimension;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: any binding that writes back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
