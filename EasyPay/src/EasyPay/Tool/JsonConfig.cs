/*
 * Keeps one object per type as a JSON file (%APPDATA%\LantanexPDF\<TypeName>.json). LoadConfig fills
 * the object from its file (a missing file leaves it as given and counts as success); SaveConfig
 * writes it, to path when given.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace EasyPay.Tool
{
    public static class JsonConfig
    {
        public class Result
        {
            public bool? SuccessFlag { get; set; }
        }

        private static string GetPath<T>(string path)
        {
            return path ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LantanexPDF", typeof(T).Name + ".json");
        }

        public static Result LoadConfig<T>(ref T config, string path = null)
        {
            try
            {
                var file = GetPath<T>(path);
                if (File.Exists(file))
                {
                    var loaded = JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
                    if (loaded != null)
                    {
                        config = loaded;
                    }
                }
                return new Result { SuccessFlag = true };
            }
            catch (Exception)
            {
                return new Result { SuccessFlag = false };
            }
        }

        public static Result SaveConfig<T>(T config, string path = null, bool indented = false)
        {
            try
            {
                var file = GetPath<T>(path);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonConvert.SerializeObject(config, indented ? Formatting.Indented : Formatting.None));
                return new Result { SuccessFlag = true };
            }
            catch (Exception)
            {
                return new Result { SuccessFlag = false };
            }
        }
    }
}
