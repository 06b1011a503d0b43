/*
 * Exposes the signed-in account to WPF bindings through a lazily created singleton that wraps
 * AccountManager.Instance. Most getters read live state from AccountManager rather than from their
 * backing fields. The LoginStatusChanged handler raises property-change notifications so that
 * bound views read those getters again. Login picks a sign-in category from
 * AccountConfig.PackageChannel and opens the user-info dialog when the result is a signed-in
 * member. InitVersion must run before Instance is first read, because the private constructor
 * passes the stored version to AccountManager.Initialize only once.
 */
using TorlaVex.AccountPay.View;
using TorlaVex.Common.Args;
using TorlaVex.Common.Enums;
using TorlaVex.Tool.Utils;
using CamoryUI;
using System;
using System.Threading.Tasks;
using Hc = HandyControl.Controls;
using static HandyControl.Tools.Extension.DialogExtension;
using TorlaVex.Account.Model;
using TorlaVex.AnalysisReport;
using TorlaVex.Config;
using TorlaVex.Account;

namespace TorlaVex.AccountPay
{
    public class AccountHelper : UIVm
    {
        /// <summary>
        /// Instance creates this at most once, and the check inside the lock on lockObject keeps
        /// two racing threads from both running the constructor, which would initialize
        /// AccountManager and subscribe the handler twice.
        /// </summary>
        private static AccountHelper instance;
        static Object lockObject = new Object();
        private static string AppVersion;
        private AccountHelper() {
            // Runs once per process with the AccountConfig values and whatever AppVersion holds at
            // this moment, so a version set by InitVersion after the first Instance read is never
            // passed on.
            AccountManager.Initialize(AccountConfig.AliAppId, AccountConfig.PackageName, AccountConfig.AuthKey,
                 AccountConfig.EvritraMchId, AccountConfig.EvritraAppId,
                AccountConfig.EvritraPrivateKey, AppVersion);


            // The singleton is never released, so this subscription lasts for the life of the
            // process.
            AccountManager.Instance.LoginStatusChanged += LoginStatusChanged;
        }

        public static void InitVersion(string appVersion)
        {
            AppVersion = appVersion;
        }
        public static AccountHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (lockObject)
                    {
                        if (instance == null)
                        {
                            instance = new AccountHelper();
                        }
                    }
                }
                return instance;
            }
        }
        public AccountInfo _userInfo;

        /// <summary>
        /// 用户信息模型
        /// </summary>
        public AccountInfo UserInfo
        {
            // Reads CurrentAccount from AccountManager on every get; bindings refresh only when
            // LoginStatusChanged raises the notification for this property.
            get
            {
                return AccountManager.Instance.CurrentAccount;
            }
            set
            {
                _userInfo = value;

            }
        }
        public bool _isLogin;
        public bool IsLogin
        {
            get
            {
                return AccountManager.Instance.IsLogin;
            }
            set
            {
                _isLogin = value;
            }
        }
        public bool _isVip;
        public bool IsVip
        {
            // Checks IsLogin first so CurrentAccount is read only while signed in, which makes the
            // signed-out answer always false.
            get
            {
                if (AccountManager.Instance.IsLogin)
                {
                    return AccountManager.Instance.CurrentAccount.IsVip;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                _isVip = value;
            }
        }

        public bool _isForeverVip;
        public bool IsForeverVip
        {
            // Counts as a permanent membership when the account is a member and either its expiry
            // year text equals "2099" or the date's default string contains "9999". For example,
            // any expiry date in 2099 returns true, and an expiry in any other ordinary year
            // returns false.
            get
            {
                if (AccountManager.Instance.CurrentAccount.IsVip)
                {
                    if (AccountManager.Instance.CurrentAccount.VipExpired.Date.Year.ToString() == "2099" || AccountManager.Instance.CurrentAccount.VipExpired.Date.ToString().Contains("9999"))
                    {
                        return true;
                    }
                }

                return false;
            }
            set
            {
                _isForeverVip = value;

            }
        }

        /// <summary>
        /// These channel flags compare the configured AccountConfig.PackageChannel, and
        /// PayHelper.ShowVipView uses them to choose which purchase dialog to open.
        /// </summary>
        public bool IsEvritraIntermodalPack => AccountConfig.PackageChannel == DataServicesPlatform.evritra;
        public bool Is360IntermodalPack => AccountConfig.PackageChannel == DataServicesPlatform.qihu;

        /// <summary>
        /// Two channel values count as one platform here, and this flag also decides whether
        /// HeadImg decodes the account's own image.
        /// </summary>
        public bool IsPutPlatform => AccountConfig.PackageChannel == DataServicesPlatform.putao || AccountConfig.PackageChannel == DataServicesPlatform.putaoBlue;
        public bool IsMicrosoft => AccountConfig.PackageChannel == DataServicesPlatform.microsoft;

        private DateTime _vipExpired;
        public DateTime VipExpired
        {
            get
            {
                return AccountManager.Instance.CurrentAccount.VipExpired;
            }
            set
            {
                _vipExpired = value;
                OnPropertiesChanged(nameof(VipExpired));
            }
        }
        public System.Windows.Media.ImageSource _headImg;
        public System.Windows.Media.ImageSource HeadImg
        {
            get
            {
                // Only a signed-in account on an IsPutPlatform channel has its HeadImage decoded
                // from Base64; every other case, including signed out, gets the default header
                // image bundled in this assembly through its pack URI.
                if (IsLogin && IsPutPlatform)
                {
                    return ImageSourceHelper.Base64ToImageSource(AccountManager.Instance.CurrentAccount.HeadImage);
                }
                else
                {
                    return ImageSourceHelper.GetBitImageSource("pack://application:,,,/TorlaVex.AccountPay;component/Resource/Image/UserInfo/header.png");
                }
            }
            set
            {
                _headImg = value;
                OnPropertiesChanged(nameof(HeadImg));
            }
        }
        public string EvritraId { get; set; }

        /// <summary>
        /// Reports to analytics only when the change leaves the user signed in, then raises
        /// notifications for every derived property, because their getters compute from
        /// AccountManager and nothing else prompts bindings to re-read them.
        /// </summary>
        private void LoginStatusChanged(object sender, LoginStatusArgs e)
        {
            if (AccountManager.Instance.IsLogin)
            {
                AnalysisReportHelper.Report_LoginState();
            }
            OnPropertiesChanged(nameof(IsLogin));
            OnPropertiesChanged(nameof(IsVip));
            OnPropertiesChanged(nameof(IsForeverVip));
            OnPropertiesChanged(nameof(UserInfo));
            OnPropertiesChanged(nameof(HeadImg));
            OnPropertiesChanged(nameof(VipExpired));
        }

        /// <summary>
        /// Callers that act on the result await it (VipViewModelBase.Login); the others fire it. Each
        /// PackageChannel maps to one AccountCategory for LoginByManual, and every channel not
        /// listed falls back to putao. Afterwards the user-info dialog opens only if sign-in
        /// succeeded and the account is a member.
        /// </summary>
        public async Task Login()
        {
            AnalysisReportHelper.Report_ClickLogin();
            bool isLoginSuccess = false;
            switch (AccountConfig.PackageChannel)
            {
                case DataServicesPlatform.microsoft:
                    isLoginSuccess = await AccountManager.Instance.LoginByManual(AccountCategory.google);
                    break;
                case DataServicesPlatform.evritra:
                    isLoginSuccess = await AccountManager.Instance.LoginByManual(AccountCategory.ly);
                    break;
                case DataServicesPlatform.qihu:
                    // The qihu path resets AccountManager's QR-code window before starting this
                    // category's manual sign-in.
                    AccountManager.Instance.SetQrcodeWindowToDefault();
                    isLoginSuccess = await AccountManager.Instance.LoginByManual(AccountCategory.my360);
                    break;

                default:
                    isLoginSuccess = await AccountManager.Instance.LoginByManual(AccountCategory.putao);

                    break;
            }

            if (isLoginSuccess && instance.IsVip)
            {
                ShowUserInfoView();
            }
        }

        /// <summary>
        /// Starts AccountManager's automatic sign-in without awaiting or reading any result.
        /// </summary>
        public void LoginByAuto()
        {
            AccountManager.Instance.LoginByAuto();
        }

        /// <summary>
        /// The click is reported before Logout runs, so the event is sent even if Logout throws.
        /// </summary>
        public void LoginOut()
        {
            AnalysisReportHelper.Report_ClickLoginOut();
            AccountManager.Instance.Logout();
        }
        /// <summary>
        /// Reports the refresh, awaits the account refresh, then waits one more second before
        /// finishing; because the method is async void, no caller observes when it finishes.
        /// </summary>
        public async void RefreshAllVip()
        {
            AnalysisReportHelper.Report_RefreshCurrentAccount();
            await AccountManager.Instance.RefreshCurrentAccount();
            await Task.Delay(1000);
        }

        /// <summary>
        /// Shows UserInfoControl in the dialog container named "Main" and awaits its bool result,
        /// which is then discarded.
        /// </summary>
        public async void ShowUserInfoView()
        {
            AnalysisReportHelper.Report_UserInfoPopup();
            await Hc.Dialog.Show<UserInfoControl>("Main").GetResultAsync<bool>();
        }
    }
}
