/*
 * Wraps the native sign-in library. Each public BRILEZO_* method forwards to one of two imports of
 * the same entry point, choosing the 64-bit or 32-bit DLL folder by the running process's pointer
 * size. Static fields hold the service base address, realm and merchant values, and the endpoint
 * properties build full URLs from that base on every read. Going by the native comments,
 * BRILEZO_LidInit with its two callbacks comes first, followed by login or status queries and
 * logout, with BRILEZO_LidClose last.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EasyPay.BrileZo
{
    public class LyHelper
    {


        /// <summary>
        /// Marshaled to native code with the cdecl convention, and the library hands the login
        /// information over as a character buffer. The delegate instance passed to BRILEZO_LidInit
        /// must stay referenced by the caller for as long as the library may call it, or the
        /// garbage collector can reclaim it while native code still holds the pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BRILEZO_LOGIN_CALLBACK(StringBuilder loginInfo);
        /// <summary>
        /// Receives the sign-out result code, and the same delegate lifetime rule as the login
        /// callback applies.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void BRILEZO_LOGOUT_CALLBACK(int errorCode);

        /// <summary>
        /// Base for all endpoint properties below. Because they concatenate on each read,
        /// reassigning this static field redirects every URL built afterwards.
        /// </summary>
        public static string DomainUrl = "https://cloud-rest.lenovomm.com/";
        public static string CreatePaymentUrl
        {
            get
            {
                return $"{DomainUrl}cloud-intermodal-core/api/v1/pay/trade";
            }
        }

        public static string RequestRefundUrl
        {
            get
            {
                return $"{DomainUrl}cloud-intermodal-core/api/v1/pay/refund";
            }
        }

        public static string GetEvritraIDUrl
        {
            get
            {
                return $"{DomainUrl}cloud-intermodal-core/api/v1/oauth/token";
            }
        }


        public static string EvritraRealm = "pcapp.lenovomm.com";
        /// <summary>
        /// Read by LoginParamJsonModel's constructor, so these values must be set before those
        /// objects are built.
        /// </summary>
        public static string MchId = "YOUR_MCH_ID";
        public static string AppId = "YOUR_APP_ID";
        public static string Key = "YOUR_PRIVATE_KEY";



        /// <summary>
        /// Evaluated once at type load: IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one.
        /// A process can only load a DLL of its own bitness, so this flag picks the import whose
        /// path matches. DllImport resolves on first call, so only the matching DLL must exist on
        /// disk.
        /// </summary>
        static bool is64bit = IntPtr.Size == 8;

        #region BRILEZO2.dll函数定义部分
        //函数名称：BRILEZO_LidInit()
        //功能：初始化SDK
        //入口参数：
        //      appInfo从乐元平台创建应用时获取的应用信息
        //      login_listener 登录结果通知监听器
        //      logout_listener 登出结果通知监听器

        [DllImport(@"BRILEZO\LYRelease64\BRILEZO2.dll", EntryPoint = "BRILEZO_LidInit", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidInit_X64(String appInfo, BRILEZO_LOGIN_CALLBACK login_listener, BRILEZO_LOGOUT_CALLBACK logout_listener);
        [DllImport(@"BRILEZO\LYRelease32\BRILEZO2.dll", EntryPoint = "BRILEZO_LidInit", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidInit_X86(String appInfo, BRILEZO_LOGIN_CALLBACK login_listener, BRILEZO_LOGOUT_CALLBACK logout_listener);
        /// <summary>
        /// Returns the native status code unchanged, and every wrapper below uses the same bitness
        /// switch.
        /// </summary>
        public static int BRILEZO_LidInit(String appInfo, BRILEZO_LOGIN_CALLBACK login_listener, BRILEZO_LOGOUT_CALLBACK logout_listener)
        {
            if (!is64bit)
            {
                return BRILEZO_LidInit_X86(appInfo, login_listener, logout_listener);
            }
            else
            {
                return BRILEZO_LidInit_X64(appInfo, login_listener, logout_listener);
            }
        }


        //函数名称：BRILEZO_LidGetLoginStatus()
        //功能：获取登录状态
        //入口参数：
        //      loginInfo登录信息缓冲区
        //      bufLen缓冲区长度
        [DllImport(@"BRILEZO\LYRelease64\BRILEZO2.dll", EntryPoint = "BRILEZO_LidGetLoginStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidGetLoginStatus_X64(StringBuilder loginInfo, int bufLen);
        [DllImport(@"BRILEZO\LYRelease32\BRILEZO2.dll", EntryPoint = "BRILEZO_LidGetLoginStatus", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidGetLoginStatus_X86(StringBuilder loginInfo, int bufLen);
        /// <summary>
        /// The marshaler sizes the native buffer from the builder's capacity, so bufLen should be
        /// no larger than loginInfo.Capacity. The text written by the library is in the builder
        /// when the call returns.
        /// </summary>
        public static int BRILEZO_LidGetLoginStatus(StringBuilder loginInfo, int bufLen)
        {
            if (!is64bit)
            {
                return BRILEZO_LidGetLoginStatus_X86(loginInfo, bufLen);
            }
            else
            {
                return BRILEZO_LidGetLoginStatus_X64(loginInfo, bufLen);
            }
        }


        //函数名称：BRILEZO_LidLogin()
        //功能：显示登录界面
        //入口参数：
        //	hwndParent 父窗口句柄
        [DllImport(@"BRILEZO\LYRelease64\BRILEZO2.dll", EntryPoint = "BRILEZO_LidLogin", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidLogin_X64(IntPtr hwndParent = default(IntPtr));
        [DllImport(@"BRILEZO\LYRelease32\BRILEZO2.dll", EntryPoint = "BRILEZO_LidLogin", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidLogin_X86(IntPtr hwndParent = default(IntPtr));
        /// <summary>
        /// Defaults to a zero handle when no parent window is passed.
        /// </summary>
        public static int BRILEZO_LidLogin(IntPtr hwndParent = default(IntPtr))
        {
            if (!is64bit)
            {
                return BRILEZO_LidLogin_X86(hwndParent);
            }
            else
            {
                return BRILEZO_LidLogin_X64(hwndParent);
            }
        }


        //函数名称：BRILEZO_LidLogout()
        //功能：注销登录状态
        //入口参数：无
        [DllImport(@"BRILEZO\LYRelease64\BRILEZO2.dll", EntryPoint = "BRILEZO_LidLogout", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidLogout_X64();
        [DllImport(@"BRILEZO\LYRelease32\BRILEZO2.dll", EntryPoint = "BRILEZO_LidLogout", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidLogout_X86();
        public static int BRILEZO_LidLogout()
        {
            if (!is64bit)
            {
                return BRILEZO_LidLogout_X86();
            }
            else
            {
                return BRILEZO_LidLogout_X64();
            }
        }

        //函数名称：BRILEZO_LidClose()
        //功能：关闭SDK
        //入口参数：无
        [DllImport(@"BRILEZO\LYRelease64\BRILEZO2.dll", EntryPoint = "BRILEZO_LidClose", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidClose_X64();
        [DllImport(@"BRILEZO\LYRelease32\BRILEZO2.dll", EntryPoint = "BRILEZO_LidClose", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BRILEZO_LidClose_X86();
        public static int BRILEZO_LidClose()
        {
            if (!is64bit)
            {
                return BRILEZO_LidClose_X86();
            }
            else
            {
                return BRILEZO_LidClose_X64();
            }
        }

        #endregion

    }
}
