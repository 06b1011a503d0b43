/*
 * Declares a string key–value store that can read, write and remove values by key.
 */
using System.Windows;
using EasyPay.Config;
using EasyPay.Tool;

namespace EasyPay.Tool
{
    public interface LocalData
    {
        string GetValue(string key);
        void SetValue(string key, string value);
        void RemoveValue(string key);
    }
}
