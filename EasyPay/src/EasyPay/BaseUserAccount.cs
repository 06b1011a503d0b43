/*
 * The shared part of every account (IUserAccount): the login and privilege states, whose setters
 * raise their events; the login and pay types the pages choose; the price list and the user; the
 * local user cache (LocalData key "UserInfo", stamped with UpdateDate); and the pages the host opens
 * (login, purchase, VIP info) in HandyControl dialogs. NotifyPurchased raises VipPurchased with the
 * source, renewal flag and content that ShowPurchaseView was given.
 */
using EasyPay.Enums;
using EasyPay.Model;
using EasyPay.Tool;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EasyPay
{
    public abstract class BaseUserAccount : IUserAccount
    {
        private LoginStatus currentLoginStatus = LoginStatus.Fail;
        /// <summary>
        /// The setter raises CurrentLoginStatusChanged on every set, even when the value does not
        /// change, and the handlers run on the thread that set it.
        /// </summary>
        public LoginStatus CurrentLoginStatus
        {
            get { return currentLoginStatus; }
            protected set
            {
                currentLoginStatus = value;
                CurrentLoginStatusChanged?.Invoke(value);
            }
        }

        private PrivilegeStatus currentLPrivilegeStatus = PrivilegeStatus.Fail;
        /// <summary>
        /// Works like the login state: it starts at Fail, and every set raises
        /// CurrentPrivilegeStatusChanged with the new value.
        /// </summary>
        public PrivilegeStatus CurrentLPrivilegeStatus
        {
            get { return currentLPrivilegeStatus; }
            protected set
            {
                currentLPrivilegeStatus = value;
                CurrentPrivilegeStatusChanged?.Invoke(value);
            }
        }

        public virtual Platform CurrentPlatform => Platform.win32;

        public event Action AboutUs;
        public event Action<LoginStatus> CurrentLoginStatusChanged;
        public event Action<PrivilegeStatus> CurrentPrivilegeStatusChanged;
        public event Action<bool> CurrentVipStatusChanged;
        /// <summary>
        /// The last three arguments come from the fields stored by ShowPurchaseView. ShowLoginView
        /// replaces only the source, so the renewal flag and the content keep the values of an
        /// earlier purchase page.
        /// </summary>
        public event Action<int, string, int, string, string, bool, string, bool, string> VipPurchased;

        public abstract UserAccountType AccountType { get; }

        public PrivilegeItem[] Privileges { get; protected set; }
        public PrivilegeItem[] OncePriceList { get; protected set; }
        public UserInfo User { get; protected set; }

        /// <summary>
        /// 购买页是否已打开
        /// </summary>
        public bool IsHasShowVip { get; set; }
        /// <summary>
        /// 购买页所在的对话框令牌
        /// </summary>
        public string WindowKey { get; private set; } = "MainWindow";

        /// <summary>
        /// The host sets these through SetWin32LoginType and SetWin32PayType. The getters call them
        /// on each read, so a later choice made on a page takes effect; with no delegate set, both
        /// give ALI.
        /// </summary>
        private Func<LoginType> loginTypeFunc;
        private Func<LoginType> payTypeFunc;
        private string purchaseSource;
        private bool isRenewal;
        private string purchaseContent;

        public void SetWin32LoginType(Func<LoginType> func) => loginTypeFunc = func;
        public void SetWin32PayType(Func<LoginType> func) => payTypeFunc = func;
        protected LoginType GetLoginType() => loginTypeFunc?.Invoke() ?? LoginType.ALI;
        protected LoginType GetPayType() => payTypeFunc?.Invoke() ?? LoginType.ALI;

        /// <summary>
        /// An empty stored value, a read failure and a parse failure all give null, so callers
        /// treat a broken cache as no cache.
        /// </summary>
        protected UserInfo GetUserCache()
        {
            try
            {
                var text = LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("UserInfo");
                return string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject<UserInfo>(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// UpdateDate is stamped with local time before the user is serialized, so the saved copy
        /// records when it was written. With no user, nothing is written and the old cache stays.
        /// </summary>
        protected void SetUserCache()
        {
            if (User == null)
            {
                return;
            }
            User.UpdateDate = DateTime.Now;
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("UserInfo", JsonConvert.SerializeObject(User));
        }

        public abstract Task<bool> GetUserInfo();
        public abstract Task<bool> GetUserInfo(bool ChangeLoginStatus);
        public abstract Task<bool> ThirdPartLoginAsync();
        public abstract Task<bool> ThirdPartAutoLoginAsync(bool useCache = true);
        public abstract Task<bool> LYAutoLoginAsync(bool isAutoLogin, bool useCache = false);
        public abstract Task<PayResult> Purchase(PrivilegeItem privilegeItem);
        public abstract bool UserLogoutAsync();
        public abstract Task<bool> GetAllPrivilegeItem(string[] priceIds);
        public abstract Task<string> CreatCodeStr(PrivilegeItem privilegeItem, LoginType payType);

        /// <summary>
        /// Passes an empty id array; what an empty list means is left to the subclass's overload.
        /// </summary>
        public Task<bool> GetAllPrivilegeItem()
        {
            return GetAllPrivilegeItem(new string[0]);
        }

        /// <summary>
        /// 报告购买结果 (金额单位：分)
        /// </summary>
        public void NotifyPurchased(int amount, string unit, int vipType, string channel, string orderNo, bool suc)
        {
            VipPurchased?.Invoke(amount, unit, vipType, channel, orderNo, suc, purchaseSource, isRenewal, purchaseContent);
        }

        public void JumpToAboutUs()
        {
            AboutUs?.Invoke();
        }

        /// <summary>
        /// Sorts with PrivilegeItem's CompareTo: by DigitalPrice, then by VIPType. Example: two 68
        /// plans with VIPType 12 and 1 come out with the 1 first. The property is replaced by a new
        /// array.
        /// </summary>
        public void AgainToPriceSort()
        {
            if (Privileges != null)
            {
                Privileges = Privileges.OrderBy(v => v).ToArray();
            }
        }

        /// <summary>
        /// The dialog's result task is not awaited, so this returns at once. The login page always
        /// opens on the "MainWindow" token.
        /// </summary>
        public void ShowLoginView(string purchaseSource)
        {
            this.purchaseSource = purchaseSource;
            DialogExtension.GetResultAsync<bool>(Dialog.Show<View.UserLogin>("MainWindow"));
        }

        /// <summary>
        /// IsHasShowVip stops a second purchase page from opening. This method sets the flag but
        /// never clears it, so whatever closes the page must reset it, or every later call returns
        /// here without doing anything.
        /// </summary>
        public void ShowPurchaseView(string purchaseSource, bool isRenewal, string purchaseContent, string SuperWindow = "MainWindow")
        {
            if (IsHasShowVip)
            {
                return;
            }
            IsHasShowVip = true;
            this.purchaseSource = purchaseSource;
            this.isRenewal = isRenewal;
            this.purchaseContent = purchaseContent;
            // The token is kept so that ShowVipInfo opens on the same dialog host as the purchase
            // page.
            WindowKey = SuperWindow;
            DialogExtension.GetResultAsync<bool>(Dialog.Show<View.BuyVIP>(SuperWindow));
        }

        public void ShowVipInfo()
        {
            // Uses the token of the last purchase page, which is "MainWindow" until one has been
            // shown. A fresh view model is created on each call.
            DialogExtension.GetResultAsync<bool>(Dialog.Show(new View.UserInfo() { DataContext = new ViewModel.UserInfoViewModel() }, WindowKey));
        }
    }
}
