using System.Runtime.InteropServices;
using System.Text;

namespace TorlaVex.Account.EvritraChannel
{
    /// <summary>
    /// 登录回调
    /// </summary>
    /// <param name="loginInfo"></param>
    internal delegate void BRILEZO_LOGIN_CALLBACK([Out] StringBuilder loginInfo);

    /// <summary>
    /// 登出回调
    /// </summary>
    /// <param name="errorInfo"></param>
    internal delegate void BRILEZO_LOGOUT_CALLBACK(int errorInfo);
}
