/*
 * Localized text for C# callers: the same lookup as the XAML Lang extension.
 */
namespace EasyPay.Utils
{
    public static class LanguageHelper
    {
        public static string GetValue(string key)
        {
            return new View.Lang(key).ProvideValue();
        }
    }
}
