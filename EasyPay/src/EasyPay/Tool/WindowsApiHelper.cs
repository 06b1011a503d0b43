/*
 * Sends a text to another program's window found by its title (WM_COPYDATA), e.g. "Login" or
 * "LoginOut" to "PDFConverter". Nothing is sent when no such window (or no user32) exists.
 */
using System;
using System.Runtime.InteropServices;

namespace EasyPay.Tool
{
    public static class WindowsApiHelper
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public static bool SendMessagetToOherWindow(string windowTitle, string message)
        {
            try
            {
                var hwnd = FindWindow(null, windowTitle);
                if (hwnd == IntPtr.Zero)
                {
                    return false;
                }
                var data = new COPYDATASTRUCT { dwData = IntPtr.Zero, cbData = (message.Length + 1) * 2, lpData = message };
                SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
