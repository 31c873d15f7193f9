/*
 * Inverts the bool-to-Visibility mapping for bindings: true collapses the element, and every other
 * value shows it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Document_Viewer.Converter
{
    public class InverseBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False, null and non-bool values all reach Visible.
            if (value is bool b && b)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both count as not visible and give true; Visible or a
            // non-Visibility value gives false.
            if (value is Visibility visibility && visibility != Visibility.Visible)
            {
                return true;
            }

            return false;
        }
    }
}
