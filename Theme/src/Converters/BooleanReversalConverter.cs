/*
 * A binding converter that negates bool values in both directions, so one flag can drive its
 * opposite setting.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Theme.Converters
{
    public class BooleanReversalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var val = (bool)value;
                return !(val);
            }
            // Non-bool input, including null, passes through unchanged instead of being rejected.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                var val = (bool)value;
                return !(val);
            }
            return value;
        }
    }
}
