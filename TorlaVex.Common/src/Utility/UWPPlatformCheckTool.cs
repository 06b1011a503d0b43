using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorlaVex.Common.Utility
{
    /// <summary>
    /// Tells whether the process runs packaged (Store / UWP bridge): only a packaged process has a
    /// package full name. Where the call does not exist (before Windows 8, not Windows) it is false.
    /// </summary>
    public static class UWPPlatformCheckTool
    {
        private const int APPMODEL_ERROR_NO_PACKAGE = 15700;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private static readonly Lazy<bool> isRunningAsUwp = new Lazy<bool>(() =>
        {
            try
            {
                int length = 0;
                return GetCurrentPackageFullName(ref length, null) != APPMODEL_ERROR_NO_PACKAGE;
            }
            catch (Exception)
            {
                return false;
            }
        });

        public static bool IsRunningAsUwp => isRunningAsUwp.Value;
    }
}
