/*
 * Dictionary helpers for building upload bodies. ObjectToMap turns an object's public properties
 * into a dictionary keyed by property name and remembers the object's type, so ChangeDicKey can
 * later rename those keys to the names Newtonsoft writes ([JsonProperty]). AddRange merges extra
 * entries into a dictionary.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NetPowAnalysis.Utils
{
    public static class DataHandle
    {
        /// <summary>
        /// The type each map from ObjectToMap was made from; entries go with their dictionaries.
        /// </summary>
        private static readonly ConditionalWeakTable<Dictionary<string, object>, Type> mapTypes = new ConditionalWeakTable<Dictionary<string, object>, Type>();

        /// <summary>
        /// Keys are property names. A null value is left out when isIgnoreNull is set. Returns null
        /// on error, e.g. for a null obj.
        /// </summary>
        public static Dictionary<string, object> ObjectToMap(object obj, bool isIgnoreNull = false)
        {
            try
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                Type t = obj.GetType();
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    MethodInfo mi = p.GetGetMethod();
                    if (mi == null || p.GetIndexParameters().Length > 0)
                    {
                        continue;
                    }
                    object value = mi.Invoke(obj, new object[] { });
                    if (value == null && isIgnoreNull)
                    {
                        continue;
                    }
                    map.Add(p.Name, value);
                }
                mapTypes.Add(map, t);
                return map;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds or overwrites each entry of source in target; a null source or target changes
        /// nothing.
        /// </summary>
        public static void AddRange(Dictionary<string, object> target, Dictionary<string, object> source)
        {
            if (target == null || source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                target[item.Key] = item.Value;
            }
        }

        /// <summary>
        /// Renames, in place, each key of a map from ObjectToMap whose property carries a
        /// [JsonProperty] name, e.g. "UserInfo" to "u". A dictionary not made by ObjectToMap is
        /// left as it is. Each key is removed and its new key added at once, so the order stays.
        /// </summary>
        public static void ChangeDicKey(Dictionary<string, object> dic)
        {
            if (dic == null || !mapTypes.TryGetValue(dic, out Type t))
            {
                return;
            }
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                string name = p.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName;
                if (string.IsNullOrEmpty(name) || name == p.Name || !dic.TryGetValue(p.Name, out object value))
                {
                    continue;
                }
                dic.Remove(p.Name);
                dic[name] = value;
            }
        }
    }
}
