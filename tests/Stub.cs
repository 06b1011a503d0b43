using System;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    /// <summary>One stub server (stubs/Server) on a free loopback port, started by the first test that asks.</summary>
    public static class Stub
    {
        private static readonly Lazy<StubServer.Server> server = new Lazy<StubServer.Server>(() =>
        {
            // As the example does: under Mono the pool grows slowly, and 006 blocks a pool thread per upload.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new StubServer.Server(port) { Output = Console.Out }.Start();
        });

        public static StubServer.Server Server => server.Value;

        public static string Url => Server.BaseUrl;
    }
}
