/*
 * The Microsoft Store account, made when the program runs packaged (UWP). This build has no Store
 * sign-in or Store purchase: sign-in fails, no price list loads and no order is made.
 */
using EasyPay.Enums;
using EasyPay.Model;
using System.Threading.Tasks;

namespace EasyPay
{
    /// <summary>
    /// Each sign-in path finishes at once with false. All of them except the parameterless
    /// GetUserInfo also set the login state to Fail, which raises CurrentLoginStatusChanged.
    /// </summary>
    public class MicrosoftUserAccount : BaseUserAccount
    {
        public override UserAccountType AccountType => UserAccountType.Mircosoft;
        public override Platform CurrentPlatform => Platform.uwp;

        /// <summary>
        /// Unlike the overload, this returns false without touching the login state, so no event is
        /// raised.
        /// </summary>
        public override Task<bool> GetUserInfo() => Task.FromResult(false);
        public override Task<bool> GetUserInfo(bool ChangeLoginStatus) => Fail();
        public override Task<bool> ThirdPartLoginAsync() => Fail();
        public override Task<bool> ThirdPartAutoLoginAsync(bool useCache = true) => Fail();
        public override Task<bool> LYAutoLoginAsync(bool isAutoLogin, bool useCache = false) => Fail();

        public override Task<PayResult> Purchase(PrivilegeItem privilegeItem)
        {
            // No order is made, but PayAmount still carries the plan's DigitalPrice; a null plan
            // gives 0.
            return Task.FromResult(new PayResult() { IsSuccess = false, UserAccountType = AccountType, PayAmount = privilegeItem?.DigitalPrice ?? 0 });
        }

        /// <summary>
        /// Setting Fail raises the login event. The cached user under LocalData "UserInfo" is left
        /// as it is.
        /// </summary>
        public override bool UserLogoutAsync()
        {
            User = null;
            CurrentLoginStatus = LoginStatus.Fail;
            return true;
        }

        /// <summary>
        /// The price ids are ignored. The privilege state is set to Fail and raises its event,
        /// while Privileges keeps whatever it held before.
        /// </summary>
        public override Task<bool> GetAllPrivilegeItem(string[] priceIds)
        {
            CurrentLPrivilegeStatus = PrivilegeStatus.Fail;
            return Task.FromResult(false);
        }

        /// <summary>
        /// An empty string stands for no QR code text.
        /// </summary>
        public override Task<string> CreatCodeStr(PrivilegeItem privilegeItem, LoginType payType) => Task.FromResult(string.Empty);

        private Task<bool> Fail()
        {
            CurrentLoginStatus = LoginStatus.Fail;
            return Task.FromResult(false);
        }
    }
}
