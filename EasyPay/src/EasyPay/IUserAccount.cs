using EasyPay.Enums;
using EasyPay.Model;
using System;
using System.Threading.Tasks;

namespace EasyPay
{
    /// <summary>
    /// 用户信息接口类
    /// </summary>
    public interface IUserAccount
    {       
        /// <summary>
        /// 交互登录状态
        /// </summary>
        LoginStatus CurrentLoginStatus { get; }

        /// <summary>
        /// 特权服务交互状态
        /// </summary>
        PrivilegeStatus CurrentLPrivilegeStatus { get; }

        /// <summary>
        /// 来源平台
        /// </summary>
        Platform CurrentPlatform { get; }

        /// <summary>
        /// 关于我们
        /// </summary>
        event Action AboutUs;

        /// <summary>
        /// 当前用户交互登录状态改变
        /// </summary>
        event Action<LoginStatus> CurrentLoginStatusChanged;

        /// <summary>
        /// 用户特权加载状态改变
        /// </summary>
        event Action<PrivilegeStatus> CurrentPrivilegeStatusChanged;

        /// <summary>
        /// 会员状态改变
        /// </summary>
        event Action<bool> CurrentVipStatusChanged;

        /// <summary>
        /// 购买事件（part：购买项目 ，type：购买方式 ，act：是否会员 ，DoPage：购买来源， IsRenewal：自动续费, VipType:会员类型,buyType：购买方式）
        /// </summary>
        event Action<int,string, int,string ,string, bool,string, bool,string> VipPurchased;

        /// <summary>
        /// 设置win第三方平台的登录方式，默认支付宝
        /// </summary>
        /// <param name="func">返回登录方式</param>
        void SetWin32LoginType(Func<LoginType> func);

        /// <summary>
        /// 设置win32平台的支付方式，默认支付宝
        /// </summary>
        /// <param name="func">支付方式</param>
        void SetWin32PayType(Func<LoginType> func);

        /// <summary>
        /// 用户账户类型
        /// </summary>
        UserAccountType AccountType { get; }

        /// <summary>
        /// 获取当前用户的特权项.
        /// </summary>
        PrivilegeItem[] Privileges { get; }

        /// <summary>
        /// 获取当前用户的单次购买的特权列表.
        /// </summary>
        PrivilegeItem[] OncePriceList { get; }

        /// <summary>
        /// 用户交互数据.
        /// </summary>
        UserInfo User { get; }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        Task<bool> GetUserInfo();

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="ChangeLoginStatus">是否改变LoginStatus</param>
        Task<bool> GetUserInfo(bool ChangeLoginStatus);

        /// <summary>
        /// 手动登录 (win32平台为匿名登录)
        /// </summary>
        Task<bool> ThirdPartLoginAsync();

        /// <summary>
        /// 自动登录 (win32平台为匿名自动登录)
        /// </summary>
        /// <param name="useCache">是否使用缓存数据登录</param>
        Task<bool> ThirdPartAutoLoginAsync(bool useCache = true);

        /// <summary>
        /// LY平台登录
        /// </summary>
        /// <param name="isAutoLogin">是否自动登录</param>
        Task<bool> LYAutoLoginAsync(bool isAutoLogin, bool useCache = false);

        /// <summary>
        /// 支付
        /// </summary>
        /// <param name="privilegeItem">特权项目</param>
        Task<PayResult> Purchase(PrivilegeItem privilegeItem);

        /// <summary>
        /// 用户登出(LY平台使用)
        /// </summary>
        /// <returns></returns>
        bool UserLogoutAsync();

        /// <summary>
        /// 获取所有套餐信息
        /// </summary>
        Task<bool> GetAllPrivilegeItem();

        /// <summary>
        /// 获取 <paramref name="priceIds"/>对应的价格列表 
        /// </summary>
        /// <param name="priceIds">特权项目对应的Id,不传时默认传全部</param>
        Task<Boolean> GetAllPrivilegeItem(string[] priceIds);

        /// <summary>
        /// 支付宝第三方支付独有，返回订单创建的二维码
        /// </summary>
        Task<string> CreatCodeStr(PrivilegeItem privilegeItem, LoginType payType);   

        /// <summary>
        /// 显示登录界面
        /// </summary>
        void ShowLoginView(string purchaseSource);

        /// <summary>
        /// 显示支付界面
        /// </summary>
        /// <param name="purchaseSource">购买来源</param>
        /// <param name="isRenewal">是否续费</param>
        /// <param name="purchaseContent">购买内容</param>
        void ShowPurchaseView(string purchaseSource, bool isRenewal,string purchaseContent, string SuperWindow = "MainWindow");

        /// <summary>
        /// 显示VIP详情
        /// </summary>
        void ShowVipInfo();

        /// <summary>
        /// 跳转至关于我们
        /// </summary>
        void JumpToAboutUs();

        /// <summary>
        /// 再次跳转特权升序
        /// </summary>
        void AgainToPriceSort();
    }
}
