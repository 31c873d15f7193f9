/*
 * Converts a bool to WPF Visibility for bindings: true shows the element, and anything else
 * collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Document_Viewer.Converter
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, null and non-bool values all fall through to Collapsed.
            if (value is bool b && b)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map back to false, as does any value that isn't a
            // Visibility.
            if (value is Visibility visibility && visibility == Visibility.Visible)
            {
                return true;
            }

            return false;
        }
    }
}
