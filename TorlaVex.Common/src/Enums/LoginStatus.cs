namespace TorlaVex.Common.Enums
{
    /// <summary>
    /// 登录状态; None is the state before any login was started.
    /// </summary>
    public enum LoginStatus
    {
        None = 0,
        LogingIn,
        LoginSuccess,
        LoginError,
    }
}
