/*
 * Binding converter that yields true only when the parameter parses as false, the bound string is
 * non-empty and it does not contain CDO in any letter case; the parameter must be text bool.Parse
 * accepts, and converting back throws.
 */
using System;
using System.Globalization;
using System.Linq;
using Core.Helpers;
using Xamarin.Forms;

namespace PrineNo.Converters
{
    public class RosterTwoValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (string)value;
            var flag = bool.Parse(parameter.ToString());
            if (!flag && !string.IsNullOrEmpty(val) && !val.Contains("CDO", StringComparison.OrdinalIgnoreCase))
                return true;
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
