/*
 * Stand-in for the analytics receiver that NetPowAnalysis (PostClient.WMAPI) and NetPowAnalysisMain
 * (NetPowAnalysisMain.Utils.PostClient.url) upload to: POST /api/log/gzip/receive, multipart with
 * one part "body" holding one gzipped event. It unzips the event, keeps its text in
 * AnalyticsEvents, writes it to Output and answers {} as application/json. Events are kept as
 * the text that arrived. While AnalyticsRefuse is set, uploads are answered 503 and not kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace StubServer
{
    public partial class Server
    {
        /// <summary>Every event received, unzipped, in order of arrival.</summary>
        public readonly List<string> AnalyticsEvents = new List<string>();

        /// <summary>Set from tests to make the receiver fail.</summary>
        public volatile bool AnalyticsRefuse;

        partial void RegisterAnalytics()
        {
            Route("/api/log/gzip/receive", req =>
            {
                if (AnalyticsRefuse)
                {
                    return new Reply { Status = 503, Body = "{\"error\":\"refused\"}" };
                }
                var gz = MultipartPart(req, "body");
                if (gz == null)
                {
                    return new Reply { Status = 400, Body = "{\"error\":\"no body part\"}" };
                }
                string text;
                using (var zip = new GZipStream(new MemoryStream(gz), CompressionMode.Decompress))
                using (var reader = new StreamReader(zip, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                lock (AnalyticsEvents)
                {
                    AnalyticsEvents.Add(text);
                }
                Output?.WriteLine("analytics event: " + text);
                return Reply.Json("{}");
            });
        }

        /// <summary>Copy of the kept events, safe to read while uploads arrive.</summary>
        public List<string> AnalyticsSnapshot()
        {
            lock (AnalyticsEvents)
            {
                return new List<string>(AnalyticsEvents);
            }
        }

        /// <summary>The bytes of the multipart part with that name (quoted or not), or null.</summary>
        private static byte[] MultipartPart(Request req, string name)
        {
            var at = req.ContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return null;
            }
            var boundary = "--" + req.ContentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
            // ISO-8859-1 maps each byte to one char, so the binary part survives the string work.
            var latin1 = Encoding.GetEncoding(28591);
            var body = latin1.GetString(req.Body);
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }
                var headers = part.Substring(0, headerEnd);
                if (headers.IndexOf("name=\"" + name + "\"", StringComparison.Ordinal) < 0
                    && headers.IndexOf("name=" + name + ";", StringComparison.Ordinal) < 0
                    && !headers.EndsWith("name=" + name, StringComparison.Ordinal))
                {
                    continue;
                }
                var content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    content = content.Substring(0, content.Length - 2);
                }
                return latin1.GetBytes(content);
            }
            return null;
        }
    }
}
