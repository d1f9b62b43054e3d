/*
 * Binding converter that returns true for every input, ignoring value, parameter and culture;
 * converting back is not supported and throws.
 */
using System;
using System.Globalization;
using PrineNo.Helpers;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace PrineNo.Converters
{
	public class StringCaseConverter : IValueConverter
	{		
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			 return true;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
