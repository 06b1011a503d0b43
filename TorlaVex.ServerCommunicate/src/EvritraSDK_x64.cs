/*
 * Declares the 64-bit imports of the native checkout library, with signatures identical to the
 * 32-bit binding so the dispatcher can call either one.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorlaVex.ServerCommunicate
{
    class EvritraSDK_x64
    {

        /// <summary>
        /// No EntryPoint is given, so each import binds to the export named like the method. The
        /// DLL is loaded on the first call, and a missing file raises DllNotFoundException at that
        /// point.
        /// </summary>
        [DllImport("BRILEZO\\x64\\BRILEZO2.dll")]
        internal static extern int BRILEZO_PayByToken([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] string in_param, [In] StringBuilder token,
                                            [Out] StringBuilder outbuffer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatusCallback);

        [DllImport("BRILEZO\\x64\\BRILEZO2.dll")]
        internal static extern int BRILEZO_Pay([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] StringBuilder in_param,
                                            [Out] StringBuilder outbufer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatusCallback);

        [DllImport("BRILEZO\\x64\\BRILEZO2.dll")]
        internal static extern int BRILEZO_PayByDeviceID([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] StringBuilder in_param,
                                            [Out] StringBuilder outbufer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatus_callback);
    }
}
