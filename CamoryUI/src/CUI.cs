/*
 * Language texts of the screens. The texts are one plain resource of key=value lines
 * (src/Lang/zh-CN.lang), read once; a key that is not there comes back as itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CamoryUI
{
    public static class CUI
    {
        private static readonly Lazy<Dictionary<string, string>> texts = new Lazy<Dictionary<string, string>>(LoadTexts);

        /// <summary>
        /// 获取多语言文本，可写作 CUI.GetLang("key") 或 "key".GetLang()
        /// </summary>
        public static string GetLang(this string key)
        {
            if (key != null && texts.Value.TryGetValue(key, out string text))
            {
                return text;
            }
            return key;
        }

        private static Dictionary<string, string> LoadTexts()
        {
            var dic = new Dictionary<string, string>();
            using (var stream = typeof(CUI).Assembly.GetManifestResourceStream("CamoryUI.Lang.zh-CN.lang"))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int index = line.IndexOf('=');
                    if (index > 0 && !line.StartsWith("#"))
                    {
                        dic[line.Substring(0, index).Trim()] = line.Substring(index + 1);
                    }
                }
            }
            return dic;
        }
    }
}
