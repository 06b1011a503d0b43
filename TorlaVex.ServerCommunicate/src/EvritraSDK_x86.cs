/*
 * Declares the 32-bit imports of the native checkout library. Only a 32-bit process can load
 * these, and each names its export explicitly.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorlaVex.ServerCommunicate
{
    class EvritraSDK_x86
    {

        /// <summary>
        /// Default marshaling applies here: string and StringBuilder arguments are sent as ANSI
        /// text, and the calling convention is Winapi, which is stdcall on 32-bit Windows.
        /// </summary>
        [DllImport("BRILEZO\\x86\\BRILEZO2.dll", EntryPoint = "BRILEZO_PayByToken")]
        internal static extern int BRILEZO_PayByToken([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] string in_param, [In] StringBuilder token,
                                            [Out] StringBuilder outbuffer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatusCallback);

        [DllImport("BRILEZO\\x86\\BRILEZO2.dll", EntryPoint = "BRILEZO_Pay")]
        internal static extern int BRILEZO_Pay([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] StringBuilder in_param,
                                            [Out] StringBuilder outbufer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatusCallback);

        /// <summary>
        /// The marshaler keeps the callback delegate alive only while the call runs, so if native
        /// code calls it later, the caller must hold a reference to it.
        /// </summary>
        [DllImport("BRILEZO\\x86\\BRILEZO2.dll", EntryPoint = "BRILEZO_PayByDeviceID")]
        internal static extern int BRILEZO_PayByDeviceID([In] IntPtr hwndParent, [In] StringBuilder prikey, [In] StringBuilder in_param,
                                            [Out] StringBuilder outbufer, [In] int bufLen, [In] BRILEZO_PAYSTATUS_CALLBACK payStatus_callback);
    }
}
