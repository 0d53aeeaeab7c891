using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelmevia.ZenviNix.Shared
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        #region Converter
        /// <summary>
        /// Converts a value
        /// </summary>
        /// <param name="value">The value produced by the binidng source</param>
        /// <param name="targetType">The type of the binding target property</param>
        /// <param name="parameter">The converter parameter to use</param>
        /// <param name="culture">The culture to use in the converter</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (bool)value;

            var isInverted = false;
            if(parameter != null && parameter.ToString() == "1")
            {
                isInverted = true;
            }

            var visibility = Visibility.Collapsed;
            if (!isInverted)
            {
                visibility = val ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                visibility = val ? Visibility.Collapsed : Visibility.Visible;
            }

            return visibility;
        }

        /// <summary>
        /// Converts a value
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value</param>
        /// <param name="targetType">The type to convert to</param>
        /// <param name="parameter">The converter parameter to use</param>
        /// <param name="culture">The culture to use in the converter</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
    #endregion
}
