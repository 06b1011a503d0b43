/*
 * Gives the LocalData store of the running environment: a key/value JSON file beside the user
 * settings (%APPDATA%\LantanexPDF\LocalData.json). Setting a key to null removes it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace EasyPay.Tool
{
    public static class LocalDataFactory
    {
        /// <summary>
        /// One shared instance, so every caller reads and writes the same file under the same lock.
        /// </summary>
        private static readonly LocalData fileLocalData = new FileLocalData();

        public static LocalData GetLocalDataByCurrentEnv()
        {
            return fileLocalData;
        }

        private class FileLocalData : LocalData
        {
            /// <summary>
            /// The static lock makes each read, and each load-change-write, whole within this
            /// process.
            /// </summary>
            private static readonly object locker = new object();
            private static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LantanexPDF", "LocalData.json");

            /// <summary>
            /// Rereads the whole file on each call, so no in-memory copy goes stale; a missing key
            /// gives null.
            /// </summary>
            public string GetValue(string key)
            {
                lock (locker)
                {
                    return Load().TryGetValue(key, out var value) ? value : null;
                }
            }

            /// <summary>
            /// Loads, changes and rewrites the whole file. Example: with {"A":"1"} on disk,
            /// SetValue("B","2") writes {"A":"1","B":"2"}, and SetValue("A",null) then writes
            /// {"B":"2"}. Removing a key that is not there still rewrites the file.
            /// </summary>
            public void SetValue(string key, string value)
            {
                lock (locker)
                {
                    var values = Load();
                    if (value == null)
                    {
                        values.Remove(key);
                    }
                    else
                    {
                        values[key] = value;
                    }
                    // The folder may not exist before the first write, so it is created here.
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                }
            }

            public void RemoveValue(string key)
            {
                SetValue(key, null);
            }

            /// <summary>
            /// A missing file, a read or parse failure, and a file holding JSON null all give an
            /// empty dictionary. A SetValue after that writes a file that holds only the new key.
            /// </summary>
            private static Dictionary<string, string> Load()
            {
                try
                {
                    if (File.Exists(FilePath))
                    {
                        return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
                    }
                }
                catch (Exception)
                {
                }
                return new Dictionary<string, string>();
            }
        }
    }
}
