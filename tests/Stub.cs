using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Tests
{
    /// <summary>One stub server (stubs/Server) on a free loopback port, started by the first test that asks.</summary>
    public static class Stub
    {
        private static readonly Lazy<StubServer.Server> server = new Lazy<StubServer.Server>(() =>
        {
            // As the example does: under Mono the pool grows slowly, and NetPowAnalysisMain blocks a pool thread per upload.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new StubServer.Server(port) { Output = Console.Out }.Start();
        });

        public static StubServer.Server Server => server.Value;

        public static string Url => Server.BaseUrl;

        /// <summary>Waits up to 30 s for find to give a value (not null, not false) and gives it back.</summary>
        public static T WaitFor<T>(Func<T> find, string what)
        {
            for (int i = 0; i < 300; i++)
            {
                var found = find();
                if (!EqualityComparer<T>.Default.Equals(found, default(T)))
                {
                    return found;
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("Timed out waiting for " + what);
        }

        /// <summary>Runs act with the machine's zone at UTC+8 (Mono reads TZ), then puts the zone back.</summary>
        public static void InUtcPlus8(Action act)
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            TimeZoneInfo.ClearCachedData();
            try
            {
                act();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>Whether a Unix-seconds timestamp text is the current time, within a minute.</summary>
        public static bool IsUnixNow(string timestamp) => Math.Abs(long.Parse(timestamp) - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) < 60;

        /// <summary>The received NetPowAnalysisMain event (strict JSON) named en whose ep[key] is value, after the first since events.</summary>
        public static JObject Event(string en, string key, string value, int since = 0)
        {
            foreach (var text in Server.AnalyticsSnapshot().Skip(since))
            {
                try
                {
                    var o = JObject.Parse(text);
                    if ((string)o["en"] == en && (key == null || (string)o["ep"]?[key] == value))
                    {
                        return o;
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
