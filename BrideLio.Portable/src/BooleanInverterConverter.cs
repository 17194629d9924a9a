/*
 * Value converter that flips a boolean, or any value whose text parses as one, and passes
 * everything else through; ConvertBack throws, so it suits one-way bindings only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BrideLio.Portable
{
    public class BooleanInverterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // TryParse ignores case, so "True" yields false; "abc" fails and is returned
                // unchanged, and a null value throws in ToString and is returned by the catch.
                if (Boolean.TryParse(value.ToString(), out bool result))
                    return !result;

                return value;
            }
            catch (Exception)
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
