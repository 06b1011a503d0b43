/*
 * Sends three payment-checkout calls to either the 32-bit or the 64-bit native BRILEZO2 binding.
 * Each call checks Environment.Is64BitProcess, so the same caller code works in either build. Each
 * wrapper writes the chosen bitness to the debug output and passes its arguments through, except
 * that BRILEZO_Pay first copies its two strings into new StringBuilders. No state is kept between
 * calls.
 */
using System;
using System.Linq;
using System.Text;

namespace TorlaVex.ServerCommunicate
{
    /// <summary>
    /// 根据进程位数区分调用联想支付sdk
    /// </summary>
    class EvritraSDK
    {
        /// <summary>
        /// Unlike the other two wrappers, this one has no try/catch, so a failure to load or bind
        /// the native library reaches the caller as an exception.
        /// </summary>
        internal static int BRILEZO_PayByToken(nint hwndParent, StringBuilder prikey, string in_param, StringBuilder token, StringBuilder outbuffer, int bufLen, BRILEZO_PAYSTATUS_CALLBACK payStatusCallback)
        {
            // This tests the process bitness, not the OS: a 32-bit process on 64-bit Windows takes
            // the x86 branch, because it can only load a 32-bit DLL.
            if (System.Environment.Is64BitProcess)
            {
                System.Diagnostics.Debug.WriteLine("64位 LYSDK收银台");
                return EvritraSDK_x64.BRILEZO_PayByToken(hwndParent, prikey, in_param, token, outbuffer, bufLen, payStatusCallback);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("32位 LYSDK收银台");
                return EvritraSDK_x86.BRILEZO_PayByToken(hwndParent, prikey, in_param, token, outbuffer, bufLen, payStatusCallback);
            }
        }

        /// <summary>
        /// 联想收银台
        /// </summary>
        internal static int BRILEZO_Pay(nint hwndParent, string prikey, string in_param, StringBuilder outbuffer, int bufLen, BRILEZO_PAYSTATUS_CALLBACK payStatusCallback)
        {
            try
            {
                if (System.Environment.Is64BitProcess)
                {
                    System.Diagnostics.Debug.WriteLine("64位 LYSDK收银台");
                    // The strings are wrapped in new StringBuilders to match the binding's
                    // parameter types.
                    return EvritraSDK_x64.BRILEZO_Pay(hwndParent, new StringBuilder().Append(prikey), new StringBuilder().Append(in_param), outbuffer, bufLen, payStatusCallback);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("32位 LYSDK收银台");
                    return EvritraSDK_x86.BRILEZO_Pay(hwndParent, new StringBuilder().Append(prikey), new StringBuilder().Append(in_param), outbuffer, bufLen, payStatusCallback);
                }
            }
            catch (Exception e)
            {
                // Debug.Fail runs only in DEBUG builds; in release builds the exception is dropped
                // silently and 0 is returned.
                System.Diagnostics.Debug.Fail(e.Message);
                return 0;
            }
        }

        /// <summary>
        /// The caller sizes outbufer, because its capacity sets the native buffer that the
        /// marshaler allocates, and bufLen is passed separately.
        /// </summary>
        internal static int BRILEZO_PayByDeviceID(nint hwndParent, StringBuilder prikey, StringBuilder in_param, StringBuilder outbufer, int bufLen, BRILEZO_PAYSTATUS_CALLBACK payStatus_callback)
        {
            try
            {
                if (System.Environment.Is64BitProcess)
                {
                    System.Diagnostics.Debug.WriteLine("64位 LYSDK收银台");
                    return EvritraSDK_x64.BRILEZO_PayByDeviceID(hwndParent, prikey, in_param, outbufer, bufLen, payStatus_callback);
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine("32位 LYSDK收银台");
                    return EvritraSDK_x86.BRILEZO_PayByDeviceID(hwndParent, prikey, in_param, outbufer, bufLen, payStatus_callback);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.Fail(e.Message);
                return 0;
            }
        }
    }

}
