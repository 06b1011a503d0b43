/*
 * Stand-in for every remote server the libraries call (analytics receiver, pay/account back end,
 * vendor cloud, WeChat and Alipay). One HttpListener on loopback; each area registers its paths in
 * its own file (a partial Register* method). Sign-in answers per id; payments always stay unpaid.
 * Run by hand: mono stubs/Server/bin/Debug/net48/StubServer.exe [port]   (default port 5080)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StubServer
{
    /// <summary>What a handler sees of one request.</summary>
    public class Request
    {
        public string Path;
        public System.Collections.Specialized.NameValueCollection Query;
        public System.Collections.Specialized.NameValueCollection Headers;
        public string ContentType;
        public byte[] Body;
        public string BodyText => Encoding.UTF8.GetString(Body);
    }

    /// <summary>What a handler answers.</summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public string Body = "{}";
        /// <summary>Raw bytes (an image) to answer instead of Body.</summary>
        public byte[] Data;

        public static Reply Json(string body) => new Reply { Body = body };
        public static Reply Xml(string body) => new Reply { Body = body, ContentType = "text/xml" };
    }

    public partial class Server
    {
        public const int DefaultPort = 5080;

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, Reply>> routes = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Where each kept event or request is written; Console by default.</summary>
        public TextWriter Output = Console.Out;

        public string BaseUrl { get; }

        public Server(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            RegisterAnalytics();
            RegisterTorlaVex();
            RegisterTorlaVexAccount();
            RegisterEasyPay();
        }

        partial void RegisterAnalytics();
        partial void RegisterTorlaVex();
        partial void RegisterTorlaVexAccount();
        partial void RegisterEasyPay();

        /// <summary>Answers requests to path (any method) with handler.</summary>
        public void Route(string path, Func<Request, Reply> handler) => routes[path] = handler;

        public Server Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
            return this;
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var request = new Request
                {
                    Path = context.Request.Url.AbsolutePath,
                    Query = System.Web.HttpUtility.ParseQueryString(context.Request.Url.Query),
                    Headers = context.Request.Headers,
                    ContentType = context.Request.ContentType ?? "",
                    Body = body.ToArray(),
                };
                reply = routes.TryGetValue(request.Path, out var handler)
                    ? handler(request)
                    : new Reply { Status = 404, Body = "{\"error\":\"no such path\"}" };
            }
            catch (Exception ex)
            {
                reply = new Reply { Status = 500, ContentType = "text/plain", Body = ex.ToString() };
            }
            var bytes = reply.Data ?? Encoding.UTF8.GetBytes(reply.Body);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Data != null ? reply.ContentType : reply.ContentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The first value of a key anywhere in a JSON text (string, number or literal); null when absent or null.</summary>
        public static string Field(string json, string name)
        {
            var m = Regex.Match(json ?? "", "\"" + Regex.Escape(name) + "\"\\s*:\\s*(?:\"((?:[^\"\\\\]|\\\\.)*)\"|([^,}\\]\\s]+))");
            if (!m.Success)
            {
                return null;
            }
            if (m.Groups[1].Success)
            {
                return Regex.Unescape(m.Groups[1].Value);
            }
            return m.Groups[2].Value == "null" ? null : m.Groups[2].Value;
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            var server = new Server(port).Start();
            Console.WriteLine("stub server listening on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
