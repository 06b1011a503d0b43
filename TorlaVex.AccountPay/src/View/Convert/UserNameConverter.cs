/*
 * One-way binding converter that prefixes a user name with a label for the configured package
 * channel.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TorlaVex.Config;

namespace TorlaVex.AccountPay.View.Convert
{
    public class UserNameConverter : IValueConverter
    {
        /// <summary>
        /// Casts value to string, so a value that is not a string throws InvalidCastException, and
        /// null yields just the prefix. For DataServicesPlatform.qihu, "abc" becomes "360-abc";
        /// channels other than evritra and qihu return the name unchanged.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (AccountConfig.PackageChannel)
            {
                case Common.Enums.DataServicesPlatform.evritra:
                    return $"Evritra-{(string)value}";
                case Common.Enums.DataServicesPlatform.qihu:
                    return $"360-{(string)value}";
                default:
        
            return (string)value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a binding that writes back to its source calls this, so bindings using this
            // converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
