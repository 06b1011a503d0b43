/*
 * Declares the login and VIP actions that AccountHelper exposes, so callers reach them through
 * these contracts.
 */
using EasyPay;
using EasyPay.Enums;

namespace EasyPayPlug.Interface
{
    /// <summary>
    /// 登录相关接口，业务类可以通过集成该接口实现相关的业务逻辑辑，如：登录，退出登录，获取用户信息 等
    /// </summary>
    public interface ILoginRelated
    {
        /// <summary>
        /// 当前登录的用户信息
        /// </summary>
        UserInfo UserInfo { get;}

        /// <summary>
        /// Gives the current status as the payment library's own LoginStatus enum, not the
        /// plug-in's LoginState enum.
        /// </summary>
        LoginStatus LoginState { get; }

        /// <summary>
        /// 自动登录
        /// </summary>
        void AutoLogin();

        /// <summary>
        /// 登录页登录/展示个人中心/退出登录
        /// </summary>
        void ShowLoginView();

        /// <summary>
        /// 跳转到关于页面
        /// </summary>
        void JumpToAboutUs();
        
    }


    /// <summary>
    /// VIP actions, implemented by VipRelated.
    /// </summary>
    public interface IVipRelated
    {
        /// <summary>
        /// 展示个人中心
        /// </summary>
        void ShowVipInfoView();

        /// <summary>
        /// 展示vip价格表
        /// </summary>
        void ShowPurchaseView();      
    }


}
