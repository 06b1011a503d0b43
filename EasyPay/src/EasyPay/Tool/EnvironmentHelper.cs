/*
 * Tells whether the program runs packaged (Microsoft Store / UWP): GetCurrentPackageFullName
 * answers 15700 (APPMODEL_ERROR_NO_PACKAGE) for an unpackaged process, and is missing off Windows 8+.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EasyPay.Tool
{
    public static class EnvironmentHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        /// <summary>
        /// Null until the first read; after that the answer is kept for the life of the process.
        /// There is no lock, so two threads reading first may both call the API, and both get the
        /// same answer.
        /// </summary>
        private static bool? isUWPEnvironment;
        public static bool IsUWPEnvironment
        {
            get
            {
                if (isUWPEnvironment == null)
                {
                    try
                    {
                        int length = 0;
                        // A length of 0 and a null buffer ask only for the size. Any code other
                        // than 15700, including the buffer-too-small code a packaged process gets,
                        // counts as packaged.
                        isUWPEnvironment = GetCurrentPackageFullName(ref length, null) != 15700;
                    }
                    catch (Exception)
                    {
                        // A missing kernel32 entry point or DLL ends here, and the process then
                        // counts as unpackaged.
                        isUWPEnvironment = false;
                    }
                }
                return isUWPEnvironment.Value;
            }
        }
    }
}
