/*
 * Implements ILoginRelated by forwarding calls to the payment library's default account. Both
 * properties read the current user and status on every access instead of storing them.
 */
using EasyPay;
using EasyPay.Enums;
using EasyPayPlug.Constant;
using EasyPayPlug.Interface;

namespace EasyPayPlug.Achieve
{
    public class LoginRelated : ILoginRelated
    {
        public UserInfo UserInfo { get { return UserAccountHelper.DefaultAccount.User; } }

        public LoginStatus LoginState{ get { return UserAccountHelper.DefaultAccount.CurrentLoginStatus; } }

        public void JumpToAboutUs()
        {
            UserAccountHelper.DefaultAccount.JumpToAboutUs();
        }

        /// <summary>
        /// 展示登录界面
        /// </summary>
        public void ShowLoginView()
        {
            UserAccountHelper.DefaultAccount.ShowLoginView(LoginPortal.HomePage);
        }

        public void AutoLogin()
        {
            // The LY auto-login runs only when the flag is true. Otherwise the third-party
            // auto-login runs.
            if (UserAccountHelper.IsEvritraLYMode == true)
            {
                UserAccountHelper.DefaultAccount.LYAutoLoginAsync(true,true);
            }
            else
            {
                UserAccountHelper.DefaultAccount.ThirdPartAutoLoginAsync(true);
            }
        }
    }
}
