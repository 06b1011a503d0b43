/*
 * Drives a membership purchase page. On load it copies the shared account's login and privilege
 * states into bindable properties, subscribes to the account's change events, and turns the
 * account's privilege list into personal and enterprise purchase items. Choosing a plan or logging
 * in leads to DoPurchase, which picks one of four payment paths by mode and platform. Each path
 * asks the account to Purchase the matching privilege and hands the PayResult to ProcessResult,
 * which draws a QR code and caches successful results per StoreID in PayItemInfos. OnLoaded
 * attaches the account handlers and OnClose detaches them; the VipPurchased handler also detaches
 * itself when it fires. Closing the page may open a retention popup seeded from the first personal
 * item and its cached result.
 */
using CommonLibrary.Tools;
using EasyPay.Enums;
using EasyPay.Model;
using EasyPay.Utils;
using EasyPay.View;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HandyControl.Controls;
using HandyControl.Tools.Extension;
using NetPowAnalysisMain.TorlaVexAnsay;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace EasyPay.ViewModel
{
    /// <summary>
    /// Most page state lives on UserAccountHelper.DefaultAccount. ProductsPurchaseItems,
    /// EnterprisePurchaseItems, SelectedPurchaseItem, Result and CloseAction are inherited from
    /// VipBaseViewModel, and this class fills and reads them.
    /// </summary>
    public class UserBuyVipViewModel : VipBaseViewModel
    {
        /// <summary>
        /// Tab index: 0 is the personal list, and any other value is the enterprise list.
        /// </summary>
        int vipListSelectIndex = 0;
        public int VipListSelectIndex
        {
            get
            {
                return vipListSelectIndex;
            }
            set
            {
                vipListSelectIndex = value;

                // Switching tabs also selects the first item of the new list. For example, setting
                // 1 while EnterprisePurchaseItems holds three items selects the front one, which
                // GeneratePrivilege has sorted and flagged as recommended. If the target list is
                // null or empty, SelectedPurchaseItem keeps its old value even though the tab
                // index changed.
                if (value == 0)
                {
                    if (ProductsPurchaseItems?.Count > 0)
                        SelectedPurchaseItem = ProductsPurchaseItems[0];
                }
                else
                {
                    if (EnterprisePurchaseItems?.Count > 0)
                        SelectedPurchaseItem = EnterprisePurchaseItems[0];
                }

                this.RaisePropertyChanged(() => VipListSelectIndex);
            }
        }
        string userName;
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
                this.RaisePropertyChanged(() => UserName);
            }
        }
        bool isUserVip;
        public bool IsUserVip
        {
            get
            {
                return isUserVip;
            }
            set
            {
                isUserVip = value;
                this.RaisePropertyChanged("IsUserVip");
            }
        }


        string expireDate;
        public string ExpireDate
        {
            get
            {
                return expireDate;
            }
            set
            {
                expireDate = value;
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        /// <summary>
        /// One-shot flag. When it is set before the privileges arrive, GeneratePrivilege clears it
        /// and starts Login as soon as CanPurchase holds.
        /// </summary>
        public bool IsRightNowBuy { get; set; }
        bool isDispalyLoginView;

        public bool IsDispalyLoginView
        {
            get { return isDispalyLoginView; }
            set
            {
                Set(ref isDispalyLoginView, value);
            }
        }

        /// <summary>
        /// DoPurchase reads only this flag. With its default of false, the non-aggregate path goes
        /// to WeChat; IsWechatPay's initial true only feeds the view.
        /// </summary>
        bool isAliPay;

        public bool IsAliPay
        {
            get { return isAliPay; }
            set
            {
                Set(ref isAliPay, value);
            }
        }


        bool isWechatPay = true;

        public bool IsWechatPay
        {
            get { return isWechatPay; }
            set
            {
                Set(ref isWechatPay, value);
            }
        }


        /// <summary>
        /// Set by ProcessResult from a successful result whose amount matches the selected price,
        /// and set to null after a failed request.
        /// </summary>
        BitmapImage qrCode;
        public BitmapImage QRCode
        {
            get { return qrCode; }
            set
            {
                Set(ref qrCode, value);
            }
        }

        /// <summary>
        /// Channel name of the latest request: "alipay", "wechat", "evritra" or the platform
        /// enum's name. ReportPurchase passes it to the account.
        /// </summary>
        public string PayChannel { get; set; }

        /// <summary>
        /// Order number from the most recent PayResult. ReportPurchase does nothing while it is
        /// null or empty.
        /// </summary>
        public string PurchaseOrder { get; set; }

        /// <summary>
        /// Successful PayResults keyed by StoreID. ProcessResult adds only the first success for a
        /// key and never overwrites it. The aggregate paths reuse an entry while its PayAmount
        /// still matches the item's price, and a mismatch or OnProductPriceChanged removes it.
        /// OnClose passes the first personal item's entry to the retention popup.
        /// </summary>
        private Dictionary<string, PayResult> PayItemInfos;

        /// <summary>
        /// Set to true after a failed payment request so the view can show a disconnected state.
        /// The next successful result resets it to false.
        /// </summary>
        bool isShowDisconnect;
        public bool IsShowDisconnect
        {
            get
            {
                return isShowDisconnect;
            }

            set
            {
                Set(ref isShowDisconnect, value);
            }
        }
        /// <summary>
        /// Raised before each Purchase call and cleared once a result has been processed.
        /// </summary>
        bool isShowProgressBar;
        public bool IsShowProgressBar
        {
            get
            {
                return isShowProgressBar;
            }

            set
            {
                Set(ref isShowProgressBar, value);
            }
        }

        //是否已经是VIP
        public bool IsShowAlReadyBuy
        {
            // Computed on every read and has no backing field, so the UserLoginStatus setter
            // raises its change notification.
            get
            {
                return this.UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null && UserAccountHelper.DefaultAccount.User.IsVIP;
            }
        }

        //是否可以购买
        public bool IsReadyToBuy
        {
            // The same login test as IsShowAlReadyBuy without the VIP check. Login uses it to
            // decide whether to continue to DoPurchase.
            get
            {
                return this.UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null;
            }
        }
        public bool IsEvritraLyPay
        {
            // Read straight from UserAccountHelper on each get; this class raises no change
            // notification for it.
            get { return UserAccountHelper.IsEvritraLYMode; }
        }

        #region Copy From Application
        /// <summary>
        /// Set from the account in the constructor. Every platform test on the page reads this
        /// copy.
        /// </summary>
        Platform currentPlatfrom;
        public Platform CurrentPlatfrom
        {
            get { return currentPlatfrom; }
            set { currentPlatfrom = value; }
        }
        LoginStatus loginStatus;
        public LoginStatus UserLoginStatus
        {
            get
            {
                return loginStatus;
            }

            set
            {
                // Setting the status first raises notifications for every property derived from
                // it, then rebuilds the user display fields. On Suc the block dereferences
                // DefaultAccount.User, so the account must have a user whenever it reports Suc.
                loginStatus = value;
                this.RaisePropertyChanged("IsShowCircleProgress");
                this.RaisePropertyChanged("IsShowAlReadyBuy");
                this.RaisePropertyChanged("IsReadyToBuy");
                this.RaisePropertyChanged("UserLoginStatus");

                if (loginStatus == LoginStatus.Suc)
                {
                    // A blank ShowName falls back to UserName. For example, ShowName "  " with
                    // UserName "abc" gives "ID:abc".
                    UserName = "ID:" + (string.IsNullOrWhiteSpace(UserAccountHelper.DefaultAccount.User.ShowName) ? UserAccountHelper.DefaultAccount.User.UserName : UserAccountHelper.DefaultAccount.User.ShowName);
                    IsUserVip = UserAccountHelper.DefaultAccount.User.IsVIP;
                    // Forever members get a fixed text in place of a date. For everyone else, the
                    // account's ExpiredDate is appended in its own string form.
                    if (UserAccountHelper.DefaultAccount.User.IsForeverVIP)
                    {
                        ExpireDate = "有效期到: 永不过期";
                    }
                    else
                    {
                        ExpireDate = "有效期到: " + UserAccountHelper.DefaultAccount.User.ExpiredDate;
                    }
                }
                else
                {
                    // Any status other than Suc, including Loading, clears the VIP display.
                    IsUserVip = false;
                    ExpireDate = "";
                }
                this.RaisePropertyChanged("UserName");
                this.RaisePropertyChanged("IsUserVip");
                this.RaisePropertyChanged("ExpireDate");
            }
        }
        public PrivilegeStatus getPrivilegeStatus;
        public PrivilegeStatus GetPrivilegeStatus
        {
            get
            {
                return getPrivilegeStatus;
            }

            set
            {
                // Raises only the three visibility flags that depend on it. GeneratePrivilege
                // raises the discount flags itself.
                getPrivilegeStatus = value;
                this.RaisePropertyChanged("IsShowCircleProgress");
                this.RaisePropertyChanged("IsShowReloading");
                this.RaisePropertyChanged("IsShowVIPPrivilege");
            }
        }

        public bool IsShowCircleProgress
        {
            get
            {
                // The spinner shows while either the login or the privilege request is loading,
                // which is why both setters raise this property.
                return GetPrivilegeStatus == PrivilegeStatus.Loading || UserLoginStatus == LoginStatus.Loading;
            }
        }

        //是否展示重连
        public bool IsShowReloading
        {
            get
            {
                return GetPrivilegeStatus == PrivilegeStatus.Fail;
            }
        }

        public bool IsShowVIPPrivilege
        {
            get
            {
                return GetPrivilegeStatus == PrivilegeStatus.Suc;
            }
        }

        public bool IsShowEnterprisePrivilege
        {
            get
            {
                // Always true, so IsNoShowEnterprisePrivilege is always false.
                return true;
            }
        }

        public bool IsNoShowEnterprisePrivilege
        {
            get { return !IsShowEnterprisePrivilege; }
        }
        string bDSEMHeaderStr;
        public string BDSEMHeaderStr
        {
            get
            {
                // The header is recomputed from IsShowEnterprisePrivilege on every read. Because that
                // flag is always true, the getter always returns the first of the two texts, and a
                // value stored through the setter is replaced at the next read.
                if (this.IsShowEnterprisePrivilege)
                {
                    bDSEMHeaderStr = "会员中心";
                }
                else
                {
                    bDSEMHeaderStr = "个人会员";
                }
                return bDSEMHeaderStr;
            }
            set
            {
                bDSEMHeaderStr = value;
                this.RaisePropertyChanged("BDSEMHeaderStr");
            }
        }

        public bool IsShowSubcribe
        {
            get
            {
                // Only the win32 platform shows the subscribe area.
                return this.CurrentPlatfrom == Platform.win32;
            }
        }

       bool purchaseDoubleClickPrevent = false;
        /// <summary>
        /// 点击按钮前检查此属性以防连续点击
        /// </summary>
        public bool PurchaseDoubleClickPrevent
        {
            get
            {
                // CanPurchase returns false while this is true.
                return purchaseDoubleClickPrevent;
            }
            set
            {
                purchaseDoubleClickPrevent = value;
            }
        }
        public string BannerTitle
        {
            get
            {
                return "购买永久会员";
            }
        }
        public string BannerDescription
        {
            get
            {
                // The banner wording depends on EvritraLY mode and is read without change
                // notification.
                return UserAccountHelper.IsEvritraLYMode ? "畅享VIP专属权益" : "可畅享终身VIP专属权益";
            }
        }

        public RelayCommand LoadCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand LoginCommand { get; set; }
        public RelayCommand AliPayCommand { get; set; }
        public RelayCommand WechatCommand { get; set; }

        public RelayCommand PriceSelectionChangeCommand { get; set; }

        #endregion

        public UserBuyVipViewModel()
        {
            // The cache is created before any command can run. AggregatePayment and
            // HWLAggregatePayment get no command and run only through DoPurchase.
            PayItemInfos = new Dictionary<string, PayResult>();
            this.CurrentPlatfrom = UserAccountHelper.DefaultAccount.CurrentPlatform;
            LoadCommand = new RelayCommand(OnLoaded);
            CloseCommand = new RelayCommand(OnClose);
            LoginCommand = new RelayCommand(Login);
            AliPayCommand = new RelayCommand(OnAliPay);
            WechatCommand = new RelayCommand(OnWechat);
            PriceSelectionChangeCommand = new RelayCommand(PriceSelectionChange);
        }
        /// <summary>
        /// Reads the current login and privilege state first so the bindings show something at
        /// once, then subscribes so later changes rerun the same readers, then starts the helper's
        /// timer. Off the native path, only a privilege load that had already failed is retried
        /// here.
        /// </summary>
        async void OnLoaded()
        {
            GetLoginMessage();
            GetPrivilegeMessage();
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged += DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged += DefaultAccount_CurrentPrivilegeStatusChanged;
            UserAccountHelper.DefaultAccount.VipPurchased += DefaultAccount_VipPurchased;
            UserAccountHelper.StartTimer();
            // IsShowDiscount is always true on win32, so this test is the same as CurrentPlatfrom
            // == Platform.win32. Prices are then fetched by id through the inherited
            // GetItemPriceById.
            if (IsShowDiscountNative)
            {
                GetItemPriceById();
            }
            else
            {
                if (GetPrivilegeStatus == PrivilegeStatus.Fail)
                {
                    await UserAccountHelper.DefaultAccount.GetAllPrivilegeItem();
                }
            }
        }

        /// <summary>
        /// None of the arguments are read, so any VipPurchased report closes the page without
        /// setting Result. The page's handlers detach before closing, as OnClose does, so this one
        /// runs at most once per subscription.
        /// </summary>
        private void DefaultAccount_VipPurchased(int amount, string unit,
            int kind, string channel, string orderNo, bool suc, string source, bool isRenewal, string purchaseContent)
        {
            ((BaseUserAccount)UserAccountHelper.DefaultAccount).IsHasShowVip = false;
            UserAccountHelper.DefaultAccount.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
            UserAccountHelper.DefaultAccount.CurrentPrivilegeStatusChanged -= DefaultAccount_CurrentPrivilegeStatusChanged;
            UserAccountHelper.DefaultAccount.VipPurchased -= DefaultAccount_VipPurchased;
            this.CloseAction.Invoke();
        }

        /// <summary>
        /// Runs when a forever member tries to buy. It refreshes the user info (forced with true),
        /// sets Result, then clears IsHasShowVip, closes the page and by default opens the
        /// account's VIP info. Dispatcher.Invoke runs these closing steps on the UI thread,
        /// whatever thread the await resumes on.
        /// </summary>
        private async void CloseVIPPage4ForeverVIP(bool showVipInfo = true)
        {
            await UserAccountHelper.DefaultAccount.GetUserInfo(true);
            this.Result = true;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ((BaseUserAccount)UserAccountHelper.DefaultAccount).IsHasShowVip = false;
                this.CloseAction?.Invoke();

                if (showVipInfo)
                    UserAccountHelper.DefaultAccount.ShowVipInfo();
            }));
        }


        /// <summary>
        /// Sends "0" on the LoginStatue message token first, then acts only when the user is logged
        /// out (Fail) on win32; in any other state it stops after that message. In EvritraLY mode
        /// it tries an automatic login and reports "1" or "-1" on the same token. Otherwise it
        /// opens the UserLogin dialog on the "MainWindow" host and awaits its bool result. Either
        /// way, DoPurchase follows when the login succeeded or the page already counts as ready.
        /// DoPurchase repeats its own login checks, so a success not yet reflected in
        /// UserLoginStatus still stops there.
        /// </summary>
        async void Login()
        {
            TorlaVexHelp.Instance.SendCustonPointsByButton("会员中心-登录", "成功", "");
            Messenger.Default.Send<string>("0", "LoginStatue");
            if (this.UserLoginStatus == LoginStatus.Fail && CurrentPlatfrom == Platform.win32)
            {
                if (UserAccountHelper.IsEvritraLYMode)
                {
                    bool success = await UserAccountHelper.DefaultAccount.LYAutoLoginAsync(false);
                    if (success)
                        Messenger.Default.Send<string>("1", "LoginStatue");
                    else
                        Messenger.Default.Send<string>("-1", "LoginStatue");
                    if (this.IsReadyToBuy || success)
                    {
                        DoPurchase();
                    }
                }
                else
                {
                    bool success = await HandyControl.Tools.Extension.DialogExtension.GetResultAsync<bool>(HandyControl.Tools.Extension.DialogExtension.Initialize<UserLoginViewModel>(HandyControl.Controls.Dialog.Show<UserLogin>("MainWindow"), (vm) =>
                    {
                    }));

                    if (this.IsReadyToBuy || success)
                    {
                        DoPurchase();
                    }
                }
            }
        }

        /// <summary>
        /// Both account handlers ignore the event argument and re-read the account's current state,
        /// so the page shows the latest value rather than the one carried by the event.
        /// </summary>
        private void DefaultAccount_CurrentPrivilegeStatusChanged(PrivilegeStatus obj)
        {
            GetPrivilegeMessage();
        }

        private void DefaultAccount_CurrentLoginStatusChanged(LoginStatus obj)
        {
            GetLoginMessage();
        }

        /// <summary>
        /// 读取登录状态
        /// </summary>
        public void GetLoginMessage()
        {
            // Runs on the UI dispatcher so the bound properties change on the UI thread, whichever
            // thread raised the status event. The login view shows unless the status is Suc and a
            // user object exists.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.UserLoginStatus = UserAccountHelper.DefaultAccount.CurrentLoginStatus;
                if (this.UserLoginStatus == LoginStatus.Suc && UserAccountHelper.DefaultAccount.User != null)
                {
                    IsDispalyLoginView = false;
                }
                else
                {
                    IsDispalyLoginView = true;
                }
            }));
        }

        /// <summary>
        /// 读取套餐状态
        /// </summary>
        public void GetPrivilegeMessage()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The purchase lists are rebuilt only on Suc. Loading and Fail leave the previous
                // lists in place while the visibility flags switch.
                this.GetPrivilegeStatus = UserAccountHelper.DefaultAccount.CurrentLPrivilegeStatus;

                if (this.GetPrivilegeStatus == PrivilegeStatus.Suc)
                {
                    GeneratePrivilege();
                }
            }));
        }

        /// <summary>
        /// 是否展示折扣
        /// </summary>
        public bool IsShowDiscount
        {
            get
            {
                // True on win32 regardless of prices. On other platforms it is true only when the
                // account has privileges and the first one is priced in "CNY"; Privileges[0] is
                // read only after Count() > 0 has passed.
                return CurrentPlatfrom == Platform.win32 || (UserAccountHelper.DefaultAccount.Privileges != null && UserAccountHelper.DefaultAccount.Privileges.Count() > 0 && UserAccountHelper.DefaultAccount.Privileges[0].Unit == "CNY");
            }
        }

        public bool IsShowDiscountNative
        {
            get
            {
                return IsShowDiscount && CurrentPlatfrom == Platform.win32;
            }
        }

        public bool IsShowDiscountMicrosoft
        {
            get
            {
                // True only on uwp with a CNY-priced first privilege, since the win32 clause of
                // IsShowDiscount cannot hold there.
                return IsShowDiscount && CurrentPlatfrom == Platform.uwp;
            }
        }
        public bool IsShowDiscountNativePut
        {
            get
            {
                // This property and the next are complements within the native case: exactly one
                // is true on win32. The Put variant holds when the platform is HWLPC or HWLPC_PGC
                // or IsPutPlatform is set. Off win32, both are false.
                return IsShowDiscountNative && (UserAccountHelper.CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.HWLPC || UserAccountHelper.CurrentPlatform == CommonLibrary.Enums.DataServicesPlatform.HWLPC_PGC || UserAccountHelper.IsPutPlatform);
            }
        }
        public bool IsNotShowDiscountNativePut
        {
            get
            {
                return IsShowDiscountNative && (UserAccountHelper.CurrentPlatform != CommonLibrary.Enums.DataServicesPlatform.HWLPC_PGC && UserAccountHelper.CurrentPlatform != CommonLibrary.Enums.DataServicesPlatform.HWLPC && !UserAccountHelper.IsPutPlatform);
            }
        }

        /// <summary>
        /// 生成折扣
        /// </summary>
        public void GeneratePrivilege()
        {
            // Does nothing while the account has no privilege list. The discount flags are raised
            // here because they depend on Privileges, which has changed by the time this runs.
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                this.RaisePropertyChanged("IsShowDiscount");
                this.RaisePropertyChanged("IsShowDiscountNative");
                this.RaisePropertyChanged("IsShowDiscountMicrosoft");

                // Both lists are cleared and refilled in place, so repeated calls do not duplicate
                // items.
                ProductsPurchaseItems.Clear();
                EnterprisePurchaseItems.Clear();
                foreach (PrivilegeItem item in UserAccountHelper.DefaultAccount.Privileges)
                {
                    // Off win32, inherited methods recompute each privilege's price and original
                    // price before any item is built, so the items below copy the repriced values.
                    if (CurrentPlatfrom != Platform.win32)
                    {
                        //更新价格
                        RepricingProduct(item);

                        //更新折扣价
                        RepricingOriginalPrice(item);
                    }
                }

                // Called between repricing and building, so the lists follow the order that
                // Privileges has after this call.
                UserAccountHelper.DefaultAccount.AgainToPriceSort();

                foreach (PrivilegeItem item in UserAccountHelper.DefaultAccount.Privileges)
                {
                    // On win32 every privilege becomes a personal item. Price, RealPrice and
                    // DisplayPrice are all item.Price, and no enterprise items are made.
                    if (CurrentPlatfrom == Platform.win32)
                    {
                        ProductsPurchaseItems.Add(new PurchaseItem
                        {
                            Price = item.Price,
                            RealPrice = item.Price,
                            DisplayPrice = item.Price,
                            Name = item.Title,
                            StoreID = item.Key,
                            VIPType = item.VIPType,
                            Key = item.Key
                        });
                    }
                    else
                    {
                        // Off win32, only VIPType values 1, 3, 7, 12, 13 and 36 are listed; a null
                        // VIPType or any other value is skipped. Price shows "¥" plus
                        // OriginalPrice, while RealPrice and DisplayPrice take the repriced Price.
                        // Names come from resource keys and are null when a key is absent.
                        string name = item.Title;
                        if (item.VIPType != null)
                        {
                            switch (item.VIPType.Value)
                            {
                                case 1:
                                    name = GetI18NString("VIP_Month");
                                    ProductsPurchaseItems.Add(new PurchaseItem
                                    {
                                        Price = "¥" + item.OriginalPrice,
                                        RealPrice = item.Price,
                                        DisplayPrice = item.Price,
                                        Name = name,
                                        StoreID = item.Key,
                                        VIPType = item.VIPType,
                                        Key = item.Key
                                    });
                                    break;
                                case 3:
                                    name = GetI18NString("VIP_Quarter");
                                    ProductsPurchaseItems.Add(new PurchaseItem
                                    {
                                        Price = "¥" + item.OriginalPrice,
                                        RealPrice = item.Price,
                                        DisplayPrice = item.Price,
                                        Name = name,
                                        StoreID = item.Key,
                                        VIPType = item.VIPType,
                                        Key = item.Key
                                    });
                                    break;
                                case 13:
                                    name = GetI18NString("VIP_Fever");
                                    ProductsPurchaseItems.Add(new PurchaseItem
                                    {
                                        Price = "¥" + item.OriginalPrice,
                                        RealPrice = item.Price,
                                        DisplayPrice = item.Price,
                                        Name = name,
                                        StoreID = item.Key,
                                        VIPType = item.VIPType,
                                        Key = item.Key
                                    });
                                    break;
                                case 12:
                                    name = GetI18NString("VIP_Year");
                                    ProductsPurchaseItems.Add(new PurchaseItem
                                    {
                                        Price = "¥" + item.OriginalPrice,
                                        RealPrice = item.Price,
                                        DisplayPrice = item.Price,
                                        Name = name,
                                        StoreID = item.Key,
                                        VIPType = item.VIPType,
                                        Key = item.Key
                                    });
                                    break;
                                case 36:
                                    {
                                        // Within type 36, key "0406" is listed as a personal plan
                                        // and every other key as an enterprise plan.
                                        if (item.Key == "0406")
                                        {
                                            name = GetI18NString("VIP_Triennium");
                                            ProductsPurchaseItems.Add(new PurchaseItem
                                            {
                                                Price = "¥" + item.OriginalPrice,
                                                RealPrice = item.Price,
                                                DisplayPrice = item.Price,
                                                Name = name,
                                                StoreID = item.Key,
                                                VIPType = item.VIPType,
                                                Key = item.Key
                                            });
                                            break;
                                        }
                                        else
                                        {
                                            name = GetI18NString("EnterpriseVip");
                                            // LimitedNumber comes from the key: "0363" gives 100,
                                            // "0364" gives 50 and "0365" gives 30. Any other
                                            // type-36 key keeps 0.
                                            int limited = 0;
                                            switch (item.Key)
                                            {
                                                case "0363":
                                                    limited = 100;
                                                    break;
                                                case "0364":
                                                    limited = 50;
                                                    break;
                                                case "0365":
                                                    limited = 30;
                                                    break;
                                            }
                                            EnterprisePurchaseItems.Add(new PurchaseItem
                                            {
                                                Price = "¥" + item.OriginalPrice,
                                                LimitedNumber = limited,
                                                RealPrice = item.Price,
                                                DisplayPrice = item.Price,
                                                Name = name,
                                                StoreID = item.Key,
                                                VIPType = item.VIPType,
                                                Key = item.Key
                                            });
                                            break;
                                        }
                                    }
                                case 7:
                                    name = GetI18NString("VIP_Week");
                                    ProductsPurchaseItems.Add(new PurchaseItem
                                    {
                                        Price = "¥" + item.OriginalPrice,
                                        RealPrice = item.Price,
                                        DisplayPrice = item.Price,
                                        Name = name,
                                        StoreID = item.Key,
                                        VIPType = item.VIPType,
                                        Key = item.Key
                                    });
                                    break;

                            }
                        }
                    }
                }
                // The enterprise list is replaced by a new collection sorted by LimitedNumber
                // ascending, and the explicit notification tells bindings about the new instance.
                // For example, keys "0363", "0364" and "0365" end up ordered 30, 50, 100, and the
                // "0365" item at the front is flagged IsRecommand. A type-36 key with limit 0
                // would sort ahead of them and take the flag instead.
                EnterprisePurchaseItems = new ObservableCollection<PurchaseItem>(EnterprisePurchaseItems.OrderBy(x => x.LimitedNumber));
                this.RaisePropertyChanged("EnterprisePurchaseItems");
                PurchaseItem purchaseItem = EnterprisePurchaseItems.FirstOrDefault();
                if (purchaseItem != null)
                    purchaseItem.IsRecommand = true;
                // Runs after both lists are built and before the personal recommendation is
                // chosen.
                UpdateProductDiscountInformation();
                // Max uses PurchaseItem's own ordering and returns null for an empty list. The
                // selection then takes the first item carrying IsRecommand, which is this maximum
                // unless an earlier item already had the flag.
                purchaseItem = ProductsPurchaseItems.ToList().Max();
                if (purchaseItem != null)
                {
                    purchaseItem.IsRecommand = true;
                    SelectedPurchaseItem = ProductsPurchaseItems.FirstOrDefault(v => v.IsRecommand);
                }

                // IsRightNowBuy is cleared before Login so a later rebuild of the lists cannot
                // start a second login. CanPurchase does not read its argument.
                if (IsRightNowBuy && CanPurchase(null))
                {
                    IsRightNowBuy = false;
                    Login();
                }
            }
        }

        /// <summary>
        /// The argument is ignored. A purchase is possible once an item is selected and the
        /// double-click guard is off.
        /// </summary>
        public bool CanPurchase(string arg)
        {
            return SelectedPurchaseItem != null && !PurchaseDoubleClickPrevent;
        }
        protected string GetI18NString(string i18NKey)
        {
            // Returns null when the key is blank or missing from the application resources, so
            // plan names built from it can be null.
            if (!string.IsNullOrWhiteSpace(i18NKey) && Application.Current.Resources.Contains(i18NKey))
            {
                return Application.Current.Resources[i18NKey].ToString();
            }
            return null;
        }
        /// <summary>
        /// Detaches the account handlers first so no status change reaches the page after closing.
        /// The page closes at once with Result true when the user is already a VIP, the privileges
        /// did not load, or the NotRemindAgain setting is on. Otherwise it closes first and, if
        /// personal items exist, awaits the KeepPopupWindow dialog on the account's WindowKey.
        /// Result is set only after that dialog returns and stays unset when there are no personal
        /// items.
        /// </summary>
        public async void OnClose()
        {
            var account = (UserAccountHelper.DefaultAccount as BaseUserAccount);

            account.CurrentLoginStatusChanged -= DefaultAccount_CurrentLoginStatusChanged;
            account.CurrentPrivilegeStatusChanged -= DefaultAccount_CurrentPrivilegeStatusChanged;
            UserAccountHelper.DefaultAccount.VipPurchased -= DefaultAccount_VipPurchased;
            // A closed page no longer watches its order (a page opened later has its own).
            purchaseWatch++;
            if (IsShowAlReadyBuy
                || GetPrivilegeStatus != PrivilegeStatus.Suc
                || Properties.Settings.Default.NotRemindAgain
                )
            {
                this.Result = true;
                account.IsHasShowVip = false;
                this.CloseAction?.Invoke();
            }
            else
            {
                account.IsHasShowVip = false;
                this.CloseAction?.Invoke();
                if (ProductsPurchaseItems.Count > 0)
                {
                    await HandyControl.Tools.Extension.DialogExtension.GetResultAsync<bool>(HandyControl.Tools.Extension.DialogExtension.Initialize<KeepPopupViewModel>(HandyControl.Controls.Dialog.Show(new KeepPopupWindow(), account.WindowKey), (vm) =>
                    {
                        // The popup gets the first personal item in list order, which need not be
                        // the recommended one. SelectedItemPayResult stays unset when that item never
                        // got a successful result.
                        vm.SelectedPurchaseItem = ProductsPurchaseItems.First();
                        var purchaseItem = ProductsPurchaseItems.First();
                        if (PayItemInfos.TryGetValue(purchaseItem.StoreID, out PayResult result))
                        {
                            vm.SelectedItemPayResult = result;
                            // The popup's QR code pays this order: it is watched while the popup is open.
                            keepPopup = vm;
                            WatchPurchaseOrder(purchaseItem, PurchaseOrder = result.PurchaseOrder);
                        }
                    }));
                    keepPopup = null;
                    this.Result = true;
                }
            }
        }

        /// <summary>
        /// Reports a known order to the account in hundredths: a DigitalPrice of 68.5 gives 6850.
        /// It is sent with "CNY", the VIPType (or 0 when there is none) and the current PayChannel.
        /// The privilege is found by the item's StoreID.
        /// </summary>
        private void ReportPurchase(PurchaseItem purchaseItem)
        {
            if (!string.IsNullOrEmpty(PurchaseOrder))
            {
                BaseUserAccount account = UserAccountHelper.DefaultAccount as BaseUserAccount;
                PrivilegeItem privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == purchaseItem.StoreID);
                account.NotifyPurchased((int)((decimal)privilegeItem.DigitalPrice * 100), "CNY", privilegeItem.VIPType ?? 0, PayChannel, PurchaseOrder, true);
            }
        }
        /// <summary>
        /// Direct Alipay request. It marks the channel, sets the account's pay type to ALI, and
        /// always requests a new payment for the privilege whose Key equals the selected StoreID,
        /// without consulting PayItemInfos. ProcessResult runs before PurchaseOrder is updated, and
        /// the progress bar is cleared after both.
        /// </summary>
        public async void OnAliPay()
        {
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                PayChannel = "alipay";
                IsShowProgressBar = true;
                UserAccountHelper.DefaultAccount.SetWin32PayType(() =>
                {
                    return LoginType.ALI;
                });

                PurchaseItem purchaseItem = SelectedPurchaseItem;
                PrivilegeItem privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == SelectedPurchaseItem.StoreID);
                PayResult payResult = await UserAccountHelper.DefaultAccount.Purchase(privilegeItem);

                // A result for a plan the user has left meanwhile is dropped; the newly selected
                // plan has its own request.
                if (purchaseItem != SelectedPurchaseItem) return;
                ProcessResult(payResult);
                PurchaseOrder = payResult.PurchaseOrder;
                IsShowProgressBar = false;
            }
        }

        /// <summary>
        /// The same steps as OnAliPay, with the WeChat channel name and pay type.
        /// </summary>
        public async void OnWechat()
        {
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                PayChannel = "wechat";
                IsShowProgressBar = true;
                UserAccountHelper.DefaultAccount.SetWin32PayType(() =>
                {
                    return LoginType.Wechat;
                });
                PurchaseItem purchaseItem = SelectedPurchaseItem;
                PrivilegeItem privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == SelectedPurchaseItem.StoreID);
                PayResult payResult = await UserAccountHelper.DefaultAccount.Purchase(privilegeItem);
                // A result for a plan the user has left meanwhile is dropped; the newly selected
                // plan has its own request.
                if (purchaseItem != SelectedPurchaseItem) return;
                ProcessResult(payResult);
                PurchaseOrder = payResult.PurchaseOrder;
                IsShowProgressBar = false;
            }
        }
        //聚合支付
        public async void AggregatePayment()
        {
            // EvritraLY aggregate payment. It reuses the cached PayResult for the selected item
            // only while its PayAmount equals the item's RealPrice. A mismatch drops the entry and
            // requests a new payment at the new price.
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                PayChannel = "evritra";
                IsShowProgressBar = true;
                UserAccountHelper.DefaultAccount.SetWin32PayType(() =>
                {
                    return LoginType.EvritraLY;
                });


                PurchaseItem purchaseItem = SelectedPurchaseItem;
                PayResult result = null;
                if (this.PayItemInfos.TryGetValue(this.SelectedPurchaseItem.StoreID, out PayResult payResult))
                {
                    result = payResult;
                }
                // Example: a cached PayAmount of 99 with RealPrice "79" gives newPrice 79. The
                // entry is removed, the privilege's DigitalPrice becomes 79 and Purchase is called
                // again. With RealPrice "99" the cached result is reused and no request is made.
                // When newPrice is not above 0, any cached result is used as it stands.
                double newPrice = CommonLibrary.Tools.Utils.GetDoubleFromString(this.SelectedPurchaseItem.RealPrice);
                if (newPrice > 0)
                {
                    if (result == null || result.PayAmount != newPrice)
                    {
                        result = null;
                        this.PayItemInfos.Remove(this.SelectedPurchaseItem.StoreID);

                    }
                }
                if (result == null)
                {
                    // Writing DigitalPrice changes the shared privilege object on the account, so
                    // later reports and requests for it use the new amount.
                    PrivilegeItem privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == SelectedPurchaseItem.StoreID);
                    if (newPrice > 0)
                        privilegeItem.DigitalPrice = newPrice;

                    result = await UserAccountHelper.DefaultAccount.Purchase(privilegeItem);
                }
                // A result for a plan the user has left meanwhile is dropped; the newly selected
                // plan has its own request.
                if (purchaseItem != SelectedPurchaseItem) return;

                // A null result skips ProcessResult and leaves QRCode, PurchaseOrder and
                // IsShowProgressBar as they were.
                if (result != null)
                {
                    ProcessResult(result);
                    PurchaseOrder = result.PurchaseOrder;
                    IsShowProgressBar = false;
                }
            }
        }


        /// <summary>
        /// 聚合支付
        /// </summary>
        public async void HWLAggregatePayment()
        {
            // Put-platform aggregate payment. It applies the same cache and price check as
            // AggregatePayment, but the channel is the platform enum's name and the pay type is
            // WeChat.
            if (UserAccountHelper.DefaultAccount.Privileges != null)
            {
                PayChannel = UserAccountHelper.CurrentPlatform.ToString();
                IsShowProgressBar = true;
                UserAccountHelper.DefaultAccount.SetWin32PayType(() =>
                {
                    return LoginType.Wechat;
                });
                PurchaseItem purchaseItem = SelectedPurchaseItem;
                PayResult result = null;
                if (this.PayItemInfos.TryGetValue(this.SelectedPurchaseItem.StoreID, out PayResult payResult))
                {
                    result = payResult;
                }
                double newPrice = CommonLibrary.Tools.Utils.GetDoubleFromString(this.SelectedPurchaseItem.RealPrice);
                if (newPrice > 0)
                {
                    if (result == null || result.PayAmount != newPrice)
                    {
                        result = null;
                        this.PayItemInfos.Remove(this.SelectedPurchaseItem.StoreID);

                    }
                }
                if (result == null)
                {
                    PrivilegeItem privilegeItem = UserAccountHelper.DefaultAccount.Privileges.FirstOrDefault(v => v.Key == SelectedPurchaseItem.StoreID);
                    if (newPrice > 0)
                        privilegeItem.DigitalPrice = newPrice;

                    result = await UserAccountHelper.DefaultAccount.Purchase(privilegeItem);
                }
                // A result for a plan the user has left meanwhile is dropped; the newly selected
                // plan has its own request.
                if (purchaseItem != SelectedPurchaseItem) return;

                if (result != null)
                {
                    ProcessResult(result);
                    PurchaseOrder = result.PurchaseOrder;
                    IsShowProgressBar = false;
                }

            }
        }

        /// <summary>
        /// On success, the QR code is drawn from SuccessMessage only when PayAmount equals the
        /// parsed RealPrice exactly. For example, RealPrice "68" with PayAmount 68 draws it, while
        /// PayAmount 68.5 keeps the previous QRCode. The result is cached under the selected
        /// StoreID only if that key has no entry yet. On failure, the QR code is cleared and the
        /// disconnect state is shown.
        /// </summary>
        public void ProcessResult(PayResult payResult)
        {
            if (payResult.IsSuccess)
            {
                //支付成功
                IsShowDisconnect = false;
                double amount = CommonLibrary.Tools.Utils.GetDoubleFromString(SelectedPurchaseItem.RealPrice);
                if ((amount > 0) && payResult != null && payResult.PayAmount == amount)
                {
                    QRCode = QRCodeHelper.Code(payResult.SuccessMessage, 5, 8);
                }
                if (!PayItemInfos.ContainsKey(SelectedPurchaseItem.StoreID))
                {
                    PayItemInfos.Add(SelectedPurchaseItem.StoreID, payResult);
                }
                WatchPurchaseOrder(SelectedPurchaseItem, payResult.PurchaseOrder);
            }
            else
            {
                IsShowDisconnect = true;
                QRCode = null;
            }
        }

        /// <summary>
        /// Looks again every 3 s, while the order is the page's current one and the page (or its
        /// retention popup) is open, at what the server says of the user: once the user is a member
        /// who was not one, or whose expiry moved, the order is paid and ReportPurchase reports it
        /// (and an open popup closes). A newer call stops the older one.
        /// </summary>
        private int purchaseWatch;
        private KeepPopupViewModel keepPopup;
        private async void WatchPurchaseOrder(PurchaseItem item, string order)
        {
            int watch = ++purchaseWatch;
            var account = (BaseUserAccount)UserAccountHelper.DefaultAccount;
            bool wasVip = account.User?.IsVIP == true;
            string expiredDate = account.User?.ExpiredDate;
            while (!string.IsNullOrEmpty(order))
            {
                await System.Threading.Tasks.Task.Delay(3000);
                if (watch != purchaseWatch || order != PurchaseOrder || !(account.IsHasShowVip || keepPopup != null))
                {
                    return;
                }
                if (await account.GetUserInfo(false) && watch == purchaseWatch && order == PurchaseOrder
                    && account.User.IsVIP && (!wasVip || account.User.ExpiredDate != expiredDate))
                {
                    ReportPurchase(item);
                    keepPopup?.CloseAction?.Invoke();
                    return;
                }
            }
        }

        /// <summary>
        /// 尝试进行支付
        /// </summary>
        private void DoPurchase()
        {
            // These guards return silently, in order, when there is no selection, the user is not
            // logged in, or the account has no user object.
            if (SelectedPurchaseItem == null) return;
            if (UserLoginStatus != LoginStatus.Suc) return;
            if (UserAccountHelper.DefaultAccount.User == null) return;
            // Forever members are never charged. The page closes and shows their VIP info instead.
            if (UserAccountHelper.DefaultAccount.User.IsForeverVIP)
            {
                //这里执行关闭
                CloseVIPPage4ForeverVIP();
                return;
            }

            // EvritraLY mode takes priority over the Put platform. Only outside both does
            // IsAliPay choose between Alipay and WeChat.
            if (UserAccountHelper.IsEvritraLYMode)
            {
                AggregatePayment();
            }
            else if (UserAccountHelper.IsPutPlatform)
            {
                HWLAggregatePayment();
            }
            else
            {
                if (IsAliPay)
                    OnAliPay();
                else
                    OnWechat();
            }
        }

        /// <summary>
        /// Every selection change requests a payment for the new item at once, so the QR code
        /// follows the selection.
        /// </summary>
        private void PriceSelectionChange()
        {
            DoPurchase();
        }

        /// <summary>
        /// Drops the cached result so the next request uses the new price. Only the selected item
        /// is requested again; other items wait until they are selected.
        /// </summary>
        protected override void OnProductPriceChanged(PurchaseItem purchaseItem)
        {
            PayItemInfos.Remove(purchaseItem.StoreID);
            if (purchaseItem == SelectedPurchaseItem)
            {
                DoPurchase();
            }
        }
    }
}
