using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pelmevia.ZenviNix.Shared
{
    /// <summary>
    /// Converts a bool to a double, so that it returns 2 if 
    /// true, and 0 if it isn't.
    /// </summary>
    public class BooleanToThicknessConverter : IValueConverter
    {
        ///<summary>
        ///Converts a value.
        ///</summary>
        ///<returns>
        ///A converted value. If the method returns null, the valid null value is used.
        ///</returns>
        ///
        ///<param name="value">The value produced by the binding source.</param>
        ///<param name="targetType">The type of the binding target property.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double doubleValue = 0;

            //If the value is not null and is a bool...
            if (value != null && value is bool)
            {
                //Cast the value to a bool
                var boolValue = (bool)value;

                //Return 2 if the value is true, otherwise 0
                doubleValue = boolValue ? 2 : 0;
            }

            return doubleValue;
        }

        ///<summary>
        ///Converts a value.
        ///</summary>
        ///<returns>
        ///A converted value. If the method returns null, the valid null value is used.
        ///</returns>
        ///
        ///<param name="value">The value that is produced by the binding target.</param>
        ///<param name="targetType">The type to convert to.</param>
        ///<param name="parameter">The converter parameter to use.</param>
        ///<param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
