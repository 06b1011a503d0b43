/*
 * Turns a dictionary of event data into a JSON string by hand, gzips it as UTF-8 and posts it
 * as the single part of a multipart form to WMAPI. The response body comes back as
 * text. SendEventToWM is the entry point. ToJson recurses through DictionaryToJson and ListToJson,
 * then HttpPostMultipartFormData wraps the compressed bytes and sends them. One boundary string,
 * built from the clock when the class is first touched, is shared by every request. Any failure in
 * SendEventToWM comes back as the exception's text instead of being thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NetPowAnalysis
{
    public class PostClient
    {
        /// <summary>
        /// Upload address of every event; the host may point it elsewhere before the first report.
        /// </summary>
        public static string WMAPI = "https://warehouse.camoryapps.com/api/log/gzip/receive";
        /// <summary>
        /// Built once per process, so all requests share it. The ticks are written in hex, e.g.
        /// ticks 255 give "----CustomBoundaryff".
        /// </summary>
        private static string boundary = "----CustomBoundary" + DateTime.Now.Ticks.ToString("x");
        private static PostClient instance;

        /// <summary>
        /// Created lazily on first get, with no locking. The static send methods do not go through
        /// it.
        /// </summary>
        public static PostClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PostClient();
                }
                return instance;
            }
        }

        /// <summary>
        /// Callers get either the server's response text or ex.ToString(), both as strings.
        /// TrackManager calls this without awaiting, so there both are discarded.
        /// </summary>
        public static async Task<string> SendEventToWM(Dictionary<string, object> data)
        {
            try
            {
                string jsonStr = ToJson(data);

                return await HttpPostMultipartFormData(WMAPI, jsonStr, "body");
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// fileName serves as both the form field name and the file name of the one part.
        /// </summary>
        public static async Task<string> HttpPostMultipartFormData(string url, string json, string fileName)
        {
            var jsonResult = "";
            try
            {
                using (var content = new MultipartFormDataContent(boundary))
                {
                    // An empty json gives null from GZipCompressString, which ByteArrayContent
                    // rejects with an exception. SendEventToWM turns that exception into its
                    // returned text.
                    var gzipFileContent = new ByteArrayContent(GZipCompressString(json));
                    content.Add(gzipFileContent, fileName, fileName);

                    HttpClientHandler httpClientHandler = new HttpClientHandler();
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
                    // Without this, the client would send an Expect: 100-continue header and wait
                    // for an interim reply before sending the body.
                    request.Headers.ExpectContinue = false;
                    request.Content = content;
                    using HttpClient httpClient = new HttpClient(httpClientHandler);
                    using HttpResponseMessage response = await httpClient.SendAsync(request);
                    // The body is read whatever the status code, so an error response is returned
                    // like any other text.
                    jsonResult = await response.Content.ReadAsStringAsync();
                }
            }
            catch (WebException)
            {
                throw;
            }
            return jsonResult;
        }

        /// <summary>
        /// Strings are quoted and escaped as JSON strings. Null becomes null, a bool true or false,
        /// and anything else uses its invariant-culture text, so 2.5 stays 2.5 in any locale.
        /// </summary>
        private static string ToJson(object obj)
        {
            if (obj is string)
            {
                return JsonConvert.ToString((string)obj);
            }

            // Only Dictionary<string, object> and List<object> (or types derived from them)
            // recurse. Any other collection falls through to ToString().
            if (obj is Dictionary<string, object>)
            {
                return DictionaryToJson((Dictionary<string, object>)obj);
            }

            if (obj is List<object>)
            {
                return ListToJson((List<object>)obj);
            }

            if (obj == null)
            {
                return "null";
            }

            if (obj is bool)
            {
                return (bool)obj ? "true" : "false";
            }

            return Convert.ToString(obj, CultureInfo.InvariantCulture);
        }

        private static string DictionaryToJson(Dictionary<string, object> dict)
        {
            // Each pair becomes "key": value with the key escaped as a JSON string. Joining a
            // one-element array yields just ToJson(d.Value), so {a: 1} gives {"a": 1}.
            var jsonDict = from d in dict
                           select string.Format("{0}: {1}", JsonConvert.ToString(d.Key), string.Join(",", new string[] { ToJson(d.Value) }));

            return "{" + string.Join(",", jsonDict) + "}";
        }

        private static string ListToJson(List<object> list)
        {
            // For example, a list holding "x" and 2 gives ["x",2].
            var jsonList = from d in list
                           select (ToJson(d));

            return "[" + string.Join(",", jsonList) + "]";
        }

        public static byte[] GZipCompressString(string rawString)
        {
            // Null or empty input returns null, not an empty gzip stream.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return null;
            }
            return Compress(Encoding.UTF8.GetBytes(rawString));
        }
        public static byte[] Compress(byte[] rawData)
        {
            MemoryStream memoryStream = new MemoryStream();
            // leaveOpen true keeps memoryStream readable after Close. Close writes the gzip
            // footer, so ToArray must come after it or the output would be cut short.
            GZipStream zip = new GZipStream(memoryStream, CompressionMode.Compress, true);
            zip.Write(rawData, 0, rawData.Length);
            zip.Close();

            return memoryStream.ToArray();
        }

        /// <summary>
        /// Gives callers outside this class the same hand-built serializer.
        /// </summary>
        public static string OutPartTransferToJson(Dictionary<string, object> dic)
        {
            return ToJson(dic);
        }
    }
}
