/*
 * Wraps the native BRILEZO2 sign-in library so that callers make one call whatever the process
 * bitness. Each EvritraSDK method checks Environment.Is64BitProcess and forwards to the matching
 * DllImport class, which names the library under a BRILEZO\x64 or BRILEZO\x86 folder. Text comes in
 * and goes out through StringBuilder buffers. EvritraLogin is the caller: it initializes once with
 * its callbacks, then reads status, opens the login window, logs out, or reads the device ID.
 */
using TorlaVex.Account.Interface;
using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Interop;

namespace TorlaVex.Account.EvritraChannel
{
    /// <summary>
    /// The only entry point callers use. The platform classes below hold only P/Invoke
    /// declarations, so a native library is loaded only when its class is first called. A process
    /// therefore needs only the DLL matching its own bitness.
    /// </summary>
    internal class EvritraSDK
    {
        /// <summary>
        /// Passes a JSON app description plus login and logout delegates to the native side. The
        /// native side may call these delegates later, so the caller must keep them referenced for
        /// as long as the SDK can use them; EvritraLogin does this by storing them in fields.
        /// </summary>
        internal static int BRILEZO_LidInit([In] StringBuilder appInfo, [In] BRILEZO_LOGIN_CALLBACK login_listener, [In] BRILEZO_LOGOUT_CALLBACK logout_listener)
        {
            // A 64-bit process cannot load a 32-bit DLL and the reverse also fails, so the branch
            // must match the running process, not the operating system.
            if (Environment.Is64BitProcess)
            {
                System.Diagnostics.Debug.WriteLine("64位 LYSDK初始化");
                return EvritraSDK_x64.BRILEZO_LidInit(appInfo, login_listener, logout_listener);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("32位 LYSDK初始化");
                return EvritraSDK_x86.BRILEZO_LidInit(appInfo, login_listener, logout_listener);
            }
        }

        internal static int BRILEZO_LidClose()
        {
            if (Environment.Is64BitProcess)
            {
                return EvritraSDK_x64.BRILEZO_LidClose();
            }
            else
            {
                return EvritraSDK_x86.BRILEZO_LidClose();
            }
        }


        /// <summary>
        /// loginInfo is an output buffer; bufLen should equal its Capacity so that the native code
        /// knows how many characters it may write.
        /// </summary>
        internal static int BRILEZO_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen)
        {
            if (Environment.Is64BitProcess)
            {
                return EvritraSDK_x64.BRILEZO_LidGetLoginStatus(loginInfo, bufLen);
            }
            else
            {
                return EvritraSDK_x86.BRILEZO_LidGetLoginStatus(loginInfo, bufLen);
            }
        }
        /// <summary>
        /// hwndParent parents the native login window; the default IntPtr.Zero gives it no owner.
        /// </summary>
        internal static int BRILEZO_LidLogin([In] IntPtr hwndParent = default(IntPtr))
        {
            if (Environment.Is64BitProcess)
            {
                return EvritraSDK_x64.BRILEZO_LidLogin(hwndParent);
            }
            else
            {
                return EvritraSDK_x86.BRILEZO_LidLogin(hwndParent);
            }
        }
        internal static int BRILEZO_LidLogout()
        {
            if (Environment.Is64BitProcess)
            {
                return EvritraSDK_x64.BRILEZO_LidLogout();
            }
            else
            {
                return EvritraSDK_x86.BRILEZO_LidLogout();
            }
        }
        /// <summary>
        /// Takes the same JSON app description as BRILEZO_LidInit and writes the identifier into
        /// cDeviceID, up to bufLen characters.
        /// </summary>
        internal static int BRILEZO_GetDeviceID([In] StringBuilder appInfo, [Out] StringBuilder cDeviceID, [In] System.Int32 bufLen)
        {
            if (Environment.Is64BitProcess)
            {
                return EvritraSDK_x64.BRILEZO_GetDeviceID(appInfo, cDeviceID, bufLen);
            }
            else
            {
                return EvritraSDK_x86.BRILEZO_GetDeviceID(appInfo, cDeviceID, bufLen);
            }
        }
    }
    /// <summary>
    /// The entry points match the exported names. No CharSet is given, so string and StringBuilder
    /// parameters marshal as ANSI.
    /// </summary>
    internal class EvritraSDK_x64
    {
        /// <summary>
        /// Relative path, resolved by the normal DLL search from the application's location when
        /// the first call is made.
        /// </summary>
        const string SdkFileName = "BRILEZO\\x64\\BRILEZO2.dll";

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidInit")]
        internal extern static int BRILEZO_LidInit([In] StringBuilder appInfo, [In] BRILEZO_LOGIN_CALLBACK login_listener, [In] BRILEZO_LOGOUT_CALLBACK logout_listener);

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidClose")]
        internal extern static int BRILEZO_LidClose();

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidGetLoginStatus")]
        internal extern static int BRILEZO_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen);

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidLogin")]
        internal extern static int BRILEZO_LidLogin([In] IntPtr hwndParent = default(IntPtr));

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidLogout")]
        internal extern static int BRILEZO_LidLogout();
        [DllImport(SdkFileName, EntryPoint = "BRILEZO_GetDeviceID")]
        internal extern static int BRILEZO_GetDeviceID([In] StringBuilder appInfo, [Out] StringBuilder cDeviceID,[In] System.Int32 bufLen);
    }
    /// <summary>
    /// Mirror of EvritraSDK_x64 with identical signatures; only the folder differs, so any signature
    /// change must be made in both classes.
    /// </summary>
    internal class EvritraSDK_x86
    {
        const string SdkFileName = "BRILEZO\\x86\\BRILEZO2.dll";

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidInit")]
        internal extern static int BRILEZO_LidInit([In] StringBuilder appInfo, [In] BRILEZO_LOGIN_CALLBACK login_listener, [In] BRILEZO_LOGOUT_CALLBACK logout_listener);

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidClose")]
        internal extern static int BRILEZO_LidClose();

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidGetLoginStatus")]
        internal extern static int BRILEZO_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen);

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidLogin")]
        internal extern static int BRILEZO_LidLogin([In] IntPtr hwndParent = default(IntPtr));

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_LidLogout")]
        internal extern static int BRILEZO_LidLogout();

        [DllImport(SdkFileName, EntryPoint = "BRILEZO_GetDeviceID")]
        internal extern static int BRILEZO_GetDeviceID([In] StringBuilder appInfo, [Out] StringBuilder cDeviceID, [In]System.Int32 bufLen);
    }
}
