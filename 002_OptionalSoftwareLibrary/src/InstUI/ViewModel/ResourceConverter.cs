/*
 * Looks up a string resource by key for a binding: the bound value must be a Dictionary<string,
 * string> and the converter parameter the key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace InstUI.ViewModel
{
    public class ResourceConverter : IValueConverter
    {
        # region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Dictionary<string, string> resources = (Dictionary<string, string>)value;
            string key = (string)parameter;

            string text = null;

            // A missing key yields null instead of throwing; a value or parameter of another type
            // throws on the cast.
            if (resources.ContainsKey(key))
            {
                text = resources[key];
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value;
        }

        #endregion
    }
}
