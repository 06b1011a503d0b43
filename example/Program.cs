/*
 * The program's start. The host program is not in the tree: this does its part and no more. It
 * points every library's server address at the stand-in (stubs/Server), starts each library as the
 * host does, calls the jobs that need no window and prints what comes back.
 * Run: mono example/bin/Debug/net48/Example.exe [stub server url]   (default http://127.0.0.1:5080)
 */
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0].TrimEnd('/') : "http://127.0.0.1:5080";
            Console.WriteLine("stub server: " + url);
            Analytics.Run(url);
            TorlaVexServer.Run(url);
            TorlaVexAccount.Run(url);
            EasyPay.Run(url);
            EasyPayPlug.Run(url);
        }
    }
}
