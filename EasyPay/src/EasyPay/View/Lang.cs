/*
 * Supplies localized text to XAML and C# by key. The static constructor loads one comma-separated
 * resource file per listed language into a dictionary keyed by language code. ProvideValue then
 * takes the current thread culture, strips its region part and looks the key up, returning a fixed
 * fallback text when either the language or the key is missing. The lookup happens when
 * ProvideValue runs, so later culture changes do not update text already provided.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace EasyPay.View
{
    public class Lang : MarkupExtension
    {
        /// <summary>
        /// The outer key is the language code, such as "zh"; the inner key is the text key.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> dict;
        static Lang()
        {
            dict = new Dictionary<string, Dictionary<string, string>>();

            //这个  en-US 区分大小写
            var names = new string[] { "zh", "en", "pt", "es", "vi", "th", "de", "fr", "ru", "ko", "ja" };
            foreach (var name in names)
            {
                try
                {
                    Dictionary<string, string> regionDict = null;
                    // A file that fails partway still registers the lines read before the failure,
                    // because TryLoad keeps the dictionary once it is created.
                    if (TryLoad(name, out regionDict))
                    {
                        dict.Add(name, regionDict);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public Lang()
        {}

        public Lang(string key)
            : this()
        {
            this.Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; private set; }

        // 支持xaml
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var cur = Thread.CurrentThread;
            var culture = cur.CurrentCulture;
            if (culture != null)
            {
                var name = culture.Name;
                // Example: "pt-BR" becomes "pt", and a neutral name like "ja" is used as is.
                var region = name.Contains("-") ? name.Split('-')[0] : name;
                if (dict.TryGetValue(region, out var regionDict)  && regionDict.TryGetValue(Key, out var value))
                {
                    return value;
                }
            }
            return "<Translation not found>";
        }

        // 支持C#调用
        public string ProvideValue()
        {
            var cur = Thread.CurrentThread;
            var culture = cur.CurrentCulture;
            if (culture != null)
            {
                var name = culture.Name;
                var region = name.Contains("-") ? name.Split('-')[0] : name;
                if (dict.TryGetValue(region, out var regionDict) && regionDict.TryGetValue(Key, out var value))
                {
                    return value;
                }
            }
            return "<Translation not found>";
        }


        private static bool TryLoad(string name, out Dictionary<string, string> regionDict)
        {
            regionDict = null;
            try
            {
                var info = Application.GetResourceStream(new Uri($@"/EasyPay;component/Resources/Globalization/{name}.txt", UriKind.Relative));
                regionDict = new Dictionary<string, string>();
                using (var reader = new System.IO.StreamReader(info.Stream))
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        if (!string.IsNullOrEmpty(line) && line.Contains(","))
                        {
                            var fields = line.Split(',');
                            // Example: "k,v,x" stores key k with value v; a repeated key keeps its
                            // first value, and loading goes on with the next line.
                            if (!regionDict.ContainsKey(fields[0]))
                            {
                                regionDict.Add(fields[0], fields[1]);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            return regionDict != null;

        }
    }
}
