/*
 * Whether the machine has a network connection: wininet's InternetGetConnectedState on Windows,
 * else whether any network interface is up.
 */
using System;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace EasyPay.Tool
{
    public static class NetWorkHelp
    {
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        public static bool IsConnectInternet()
        {
            try
            {
                return InternetGetConnectedState(out _, 0);
            }
            catch (Exception)
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }
    }
}
