/*
 * Formats a user name for display and adds a fixed prefix word and a space when
 * UserAccountHelper.IsEvritraLYMode is true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EasyPay.Converter
{
    class UserNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            // as gives null for a non-string value, so non-string input, like null or empty text,
            // shows an empty string.
            string username = value as string;
            if (string.IsNullOrEmpty(username))
            {
                return "";
            }
            else
            {
                if (UserAccountHelper.IsEvritraLYMode)
                {
                    return $"evritra {username}";
                }
                else
                {
                    return username;
                }
            }
        }

        /// <summary>
        /// Throws, so the converter serves only one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
