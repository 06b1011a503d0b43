/*
 * Runs the plan-purchase dialog. The derived class supplies the plan ids. Loaded subscribes to
 * login changes, awaits LoadPrivilege to build ProductsPurchaseItems and preselect the
 * highest-priced plan, then asks SetPayQRCode for a WeChat code. SetPayQRCode replaces the shared
 * QRcodeModel. A background loop started in the constructor polls that model every second, and the
 * Sdk360PayHelper event, the Evritra popup callback and the store purchase are the other places a
 * payment can be seen to succeed. Every success path reports the purchase, refreshes VIP state and
 * calls Close(true), which stops polling, clears the code and hands Result to the view through
 * CloseAction.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HandyControl.Tools;
using HandyControl.Tools.Extension;
using TorlaVex.Account;
using TorlaVex.AccountPay.Model;
using TorlaVex.AnalysisReport;
using TorlaVex.AnalysisReport.Sem;
using TorlaVex.Common.Args;
using TorlaVex.Common.Enums;
using TorlaVex.Common.Utility;
using TorlaVex.Config;
using TorlaVex.Payment;
using TorlaVex.Payment.Model;
using TorlaVex.ServerCommunicate.CommonModel;
using SDK360Pay;
using SDK360Pay.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using DataServicesPlatform = TorlaVex.Common.Enums.DataServicesPlatform;

namespace TorlaVex.AccountPay.ViewModel
{
    /// <summary>
    /// Result is written by Close just before CloseAction runs, and it is true only on the paths
    /// that saw a payment succeed.
    /// </summary>
    public abstract class VipViewModelBase : ViewModelBase, IDialogResultable<bool>
    {
        public ObservableCollection<PurchaseItem> ProductsPurchaseItems { set; get; } = new ObservableCollection<PurchaseItem>();
        private AccountCategory _category = AccountCategory.WeChat;
        private ImageSource _qrCode;
        private bool _isLoadingQRCode;
        private bool _isShowCustomService;
        private const string _noVipDescribe = "还没有购买会员哦～";
        private PurchaseItem selectedPurchaseItem;

        /// <summary>
        /// 用于停止轮询
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// 存储同一笔交易的反复调用产生的重复统计，_QRcodeModelUpdateLocker 用作统计的线程锁定。
        /// 备注：StartCheckPayResult() 方法处，存在对订单查询接口的自动轮询，
        /// 该轮询导致了订单状态查询的反复调用，该调用可能导致重复统计（已通知过的）。
        /// 故增加这个锁定，进而规避同一笔交易的上述问题。
        /// </summary>
        private object _QRcodeModelUpdateLocker = new object();

        /// <summary>
        /// The returned ids are passed to GetPrivileges, so they decide which plans LoadPrivilege
        /// can show.
        /// </summary>
        protected abstract string[] GetItemPriceById();

        public bool Result { get; set; }

        /// <summary>
        /// Holds the pay method of the last generated code, and the refresh command and login
        /// changes regenerate the code with it.
        /// </summary>
        public virtual AccountCategory Category { get => _category; set { _category = value; RaisePropertyChanged(nameof(Category)); } }

        public Action CloseAction { get; set; }

        public QRcodeModel QRcodeModel { get; set; }

        public ImageSource QRCode { get => _qrCode; set { _qrCode = value; RaisePropertyChanged(nameof(QRCode)); } }

        public bool IsLoadingQRCode { get => _isLoadingQRCode; set { _isLoadingQRCode = value; RaisePropertyChanged(nameof(IsLoadingQRCode)); } }

        public bool IsShowCustomService { get => _isShowCustomService; set { _isShowCustomService = value; RaisePropertyChanged(nameof(IsShowCustomService)); } }

        private string vipDescribe = _noVipDescribe;
        public string VipDescribe
        {
            get
            {
                return vipDescribe;
            }
            set
            {
                vipDescribe = value;
                RaisePropertyChanged(nameof(VipDescribe));
            }
        }
        /// <summary>
        /// The change notice fires only when a different instance is assigned. Picking a plan does
        /// not by itself rebuild the code, because PriceSelectionChangeCommand does that.
        /// </summary>
        public virtual PurchaseItem SelectedPurchaseItem
        {
            get
            {
                return selectedPurchaseItem;
            }
            set
            {
                if (selectedPurchaseItem != value)
                {
                    selectedPurchaseItem = value;
                    RaisePropertyChanged(nameof(SelectedPurchaseItem));
                }
            }
        }

        /// <summary>
        /// These are the raw items from the last successful load, and they stay null until then.
        /// MicrosoftPay looks up the chosen plan here by category.
        /// </summary>
        private Payment.Model.PrivilegeItem[] Privileges { get; set; }

        private object lockParam = new object();

        private bool _isProductLoading;
        public bool IsProductLoading { get => _isProductLoading; set { _isProductLoading = value; RaisePropertyChanged(nameof(IsProductLoading)); } }

        public string PurchaseSourceName { get; set; }

        /// <summary>
        /// 检测是否支付成功时存储用过的tradeNo
        /// </summary>
        private List<string> TradeNoList = new List<string>();

        public RelayCommand LoginCommand { get; set; }
        public RelayCommand LoadedCommand { get; set; }
        public RelayCommand WechatCommand { get; set; }
        public RelayCommand AlipayCommand { get; set; }
        public RelayCommand OutLoginCommand { get; set; }
        public RelayCommand RefreshQRCodeCommand { get; set; }
        public RelayCommand PriceSelectionChangeCommand { get; set; }
        public RelayCommand CustomerServiceCommand { get; set; }
        public RelayCommand CloseCommand { get; set; }
        public RelayCommand LyPayCommand { get; set; }
        public RelayCommand RefreshInfoCommand { get; set; }
        public RelayCommand MicrosoftPayCommand { get; set; }

        public object InstallHelper { get; private set; }

        /// <summary>
        /// MicrosoftPayCommand is created only for the MicrosoftStore channel and is null
        /// otherwise. Polling starts here, before Loaded, but each pass does nothing while
        /// QRcodeModel is null. Removing the handler before adding it keeps this instance
        /// subscribed once.
        /// </summary>
        public VipViewModelBase()
        {
            if (AccountConfig.PackageChannel == DataServicesPlatform.MicrosoftStore)
            {
                MicrosoftPayCommand = new RelayCommand(MicrosoftPay);
            }
            LoginCommand = new RelayCommand(Login);
            LoadedCommand = new RelayCommand(Loaded);
            LyPayCommand = new RelayCommand(LyPay);
            WechatCommand = new RelayCommand(() =>
            {
                SetPayQRCode(AccountCategory.WeChat);
            });
            AlipayCommand = new RelayCommand(() =>
            {
                SetPayQRCode(AccountCategory.AliPay);
            });
            PriceSelectionChangeCommand = new RelayCommand(PriceSelectionChange);
            RefreshQRCodeCommand = new RelayCommand(() =>
            {
                SetPayQRCode(Category);
            });
            RefreshInfoCommand = new RelayCommand(RefreshVipWindow);
            CustomerServiceCommand = new RelayCommand(CustomerService);
            CloseCommand = new RelayCommand(Close);
            OutLoginCommand = new RelayCommand(OutLogin);
            if (AccountConfig.PackageChannel != DataServicesPlatform.Evritra)
            {
                StartCheckPayResult();
            }
            if (AccountHelper.Instance.Is360IntermodalPack)
            {
                Sdk360PayHelper.PayStatusChanged -= this.Sdk360PayHelper_PayStatusChanged;
                Sdk360PayHelper.PayStatusChanged += this.Sdk360PayHelper_PayStatusChanged;
            }
        }
        /// <summary>
        /// Finds the loaded privilege whose Category matches the chosen plan and buys it through
        /// the store. The report sends OriginalPrice in cents, so 68.0 becomes 6800, with a new
        /// Guid as the order id.
        /// </summary>
        private async void MicrosoftPay()
        {
            PrivilegeItem selectPrivilege = Privileges.FirstOrDefault(x => x.Category == SelectedPurchaseItem.VIPType);
            if (await PaymentManager.Instance.BuyPrivileges(selectPrivilege))
            {
                AccountHelper.Instance.RefreshAllVip();
                AnalysisReportHelper.Report_VipBuy(selectPrivilege.Category, (int)((decimal)selectPrivilege.OriginalPrice * 100), selectPrivilege.Unit, AccountConfig.PackageChannel.ToString(), Guid.NewGuid().ToString(), true);
                Close(true);
            }
        }
        private void RefreshVipWindow()
        {
            AccountHelper.Instance.RefreshAllVip();
        }
        private void CustomerService()
        {
            IsShowCustomService = true;
        }

        /// <summary>
        /// Order matters here. SetPayQRCode returns early while SelectedPurchaseItem is null, so
        /// the code can only be requested after LoadPrivilege has filled and selected the plans.
        /// </summary>
        public virtual async void Loaded()
        {
            if (AccountHelper.Instance.Is360IntermodalPack)
            {
                Sdk360PayHelper.Init(new Sdk360Env
                {
                    AppId = "YOUR_360_APP_ID",
                    Qid = 0
                });
            }
            // Loaded runs each time the view enters the tree, so the handler is attached once.
            AccountManager.Instance.LoginStatusChanged -= UserLoginStatusChanged;
            AccountManager.Instance.LoginStatusChanged += UserLoginStatusChanged;
            await LoadPrivilege();
            SetPayQRCode(AccountCategory.WeChat);
        }
        /// <summary>
        /// IsProductLoading is true only while the request is pending. A null or empty result
        /// leaves the current list and selection unchanged.
        /// </summary>
        public async Task LoadPrivilege()
        {
            IsProductLoading = true;
            Privileges = await PaymentManager.Instance.GetPrivileges(GetItemPriceById());
            IsProductLoading = false;

            if (Privileges != null && Privileges.Length > 0)
            {
                GeneratePrivilege();
            }
        }
        public void GeneratePrivilege()
        {
            // Runs on the UI dispatcher because the collection and the selection are bound to the
            // view, and the method is also reached from continuations that may not be on that
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (ProductsPurchaseItems != null)
                {
                    ProductsPurchaseItems.Clear();

                    List<PurchaseItem> purchaseItems = new List<PurchaseItem>();
                    foreach (PrivilegeItem item in Privileges)
                    {
                        purchaseItems.Add(RepricingVIPProduct(item));
                    }

                    // Under UWP only three categories are shown, in this fixed order. Otherwise
                    // every loaded plan is shown in server order.
                    if (UWPPlatformCheckTool.IsRunningAsUwp)
                    {
                        ProductsPurchaseItems.Add(purchaseItems.FirstOrDefault(x => x.VIPType == PrivilegeCategory.ProHD4k));
                        ProductsPurchaseItems.Add(purchaseItems.FirstOrDefault(x => x.VIPType == PrivilegeCategory.ToolAdvanced));
                        ProductsPurchaseItems.Add(purchaseItems.FirstOrDefault(x => x.VIPType == PrivilegeCategory.Vip));
                    }
                    else
                    {
                        purchaseItems.ForEach(item =>
                        {
                            ProductsPurchaseItems.Add(item);
                        });
                    }


                    RaisePropertyChanged(nameof(ProductsPurchaseItems));

                    // 默认选中的商品
                    var recommendItem = ProductsPurchaseItems.OrderByDescending(x => x.Price).FirstOrDefault();

                    // Marks the plan with the largest Price and then selects the first marked one.
                    // For prices 30, 198 and 68, the 198 plan is preselected. When prices tie,
                    // OrderByDescending keeps list order, so the earlier plan wins.
                    if (recommendItem != null) recommendItem.IsRecommand = true;
                    SelectedPurchaseItem = ProductsPurchaseItems?.FirstOrDefault(v => v.IsRecommand);
                }
            });
        }

        /// <summary>
        /// 商品定价计算
        /// </summary>
        /// <param name="privilegeItem">VIP商品</param>
        /// <returns>已赋价格的商品</returns>
        protected virtual PurchaseItem RepricingVIPProduct(PrivilegeItem privilegeItem)
        {
            var vName = PayHelper.SetVIPProductName(privilegeItem);

            // Price is OriginalPrice plus DiscountPrice and is used for ranking. RealPrice is
            // OriginalPrice as text and is parsed back when the order is built. With OriginalPrice
            // 68 and DiscountPrice 30, Price is 98 and RealPrice is "68".
            return new PurchaseItem()
            {
                Discount = 0,
                OriginalPrivilegeItem = privilegeItem,
                Price = privilegeItem.OriginalPrice + privilegeItem.DiscountPrice,
                Unit = privilegeItem.Unit,
                RealPrice = privilegeItem.OriginalPrice.ToString(),
                DisplayPrice = privilegeItem.FormatterPrice.ToString(),
                Name = vName,
                Description = privilegeItem.Description,
                StoreID = privilegeItem.FunctionId,
                VIPType = privilegeItem.Category
            };
        }

        /// <summary>
        /// Every channel except MicrosoftStore regenerates the code for the current Category, so
        /// the shown code always belongs to the newly chosen plan. The notice hook then runs for
        /// derived classes.
        /// </summary>
        internal virtual void PriceSelectionChange()
        {
            if (AccountConfig.PackageChannel != DataServicesPlatform.MicrosoftStore) SetPayQRCode(Category);

            PriceSelectionChangeNotice();
        }

        /// <summary>
        /// Buys the selected plan's original item through the store and reports DiscountPrice in
        /// cents with an empty order id. The account is refreshed before the dialog closes with
        /// true.
        /// </summary>
        protected async void MicrosoftStore_BuyPrivileges()
        {
            var privilegeItem = SelectedPurchaseItem.OriginalPrivilegeItem;
            if (await PaymentManager.Instance.BuyPrivileges(SelectedPurchaseItem.OriginalPrivilegeItem))
            {
                AnalysisReportHelper.Report_VipBuy(privilegeItem.Category, (int)((decimal)privilegeItem.DiscountPrice * 100),
                       privilegeItem.Unit, AccountConfig.PackageChannel.ToString(), "");
                await AccountManager.Instance.RefreshCurrentAccount();
                Close(true);
            }
        }
        protected virtual void PriceSelectionChangeNotice()
        {

        }

        /// <summary>
        /// Regenerates with the current pay method. After a logout, SetPayQRCode's own guard makes
        /// this a no-op.
        /// </summary>
        private void UserLoginStatusChanged(object sender, LoginStatusArgs e)
        {
            SetPayQRCode(Category);
        }

        /// <summary>
        /// 生成支付二维码
        /// </summary>
        /// <param name="accountCategory">支付方式</param>
        public async void SetPayQRCode(AccountCategory accountCategory)
        {
            // When there is no login or no chosen plan, nothing changes and the previous code
            // stays on screen.
            if (!AccountManager.Instance.IsLogin || SelectedPurchaseItem == null)
            {
                return;
            }
            // In a Evritra intermodal pack the requested method is replaced by Evritra, whichever
            // button was pressed.
            if (AccountHelper.Instance.IsEvritraIntermodalPack)
            {
                accountCategory = AccountCategory.Evritra;
            }

            IsLoadingQRCode = true;

            if (AccountHelper.Instance.Is360IntermodalPack)
            {
                // This path builds the order synchronously and sets QRcodeModel only when
                // UploadOrder succeeds.
                Create360LyQrCode();
            }
            else
            {
                // Replacing QRcodeModel is what moves the polling loop on to the new order at its
                // next tick.
                QRcodeModel = await PaymentManager.Instance.BuyPrivileges(GetPrivilegeItem(SelectedPurchaseItem), AccountManager.Instance.CurrentAccount.Id,
                        AccountManager.Instance.CurrentAccount.Token,
                        accountCategory,
                        AccountConfig.PackageChannel,
                        AccountConfig.FirstInstallDateTime,
                        AccountConfig.UpdateDateTime);
            }
            // ImageSource is built on the UI thread. A null model leaves the previous image in
            // place.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (QRcodeModel != null)
                {
                    QRCode = Tool.Utils.ImageSourceHelper.QRcodeStrToImageSource(QRcodeModel.QRcode);
                }
            });
            IsLoadingQRCode = false;
            // Set after the request, so Category records the method actually used, including the
            // forced Evritra value.
            Category = accountCategory;
        }

        private async void LyPay()
        {
            try
            {
                // Opens the popup for the chosen plan, and any exception raised while converting
                // or opening it is swallowed.
                SetPayQRCodeEvritra(ConvertPurchaseItemToPrivilegeItem());
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the main window handle as the popup owner and passes the given account id and token
        /// instead of the Evritra session. The result arrives in PopUpLyPayCallback.
        /// </summary>
        public void SetPayQRCodeWithOutEvritraId(PrivilegeItem privilegeItem, string accountid, string token)
        {
            var hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            PaymentManager.Instance.PopUpLyPayNoAccountSigning(hwnd, privilegeItem, accountid, token, DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now, PopUpLyPayCallback);
        }

        public void SetPayQRCodeEvritra(PrivilegeItem privilegeItem)
        {
            var hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            // This is the same popup flow, but signed with the Evritra id and token of the current
            // session.
            PaymentManager.Instance.PopUpLyPay(hwnd, privilegeItem, AccountManager.Instance.EvritraId, AccountManager.Instance.EvritraToken, DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now, PopUpLyPayCallback);
        }

        private void PopUpLyPayCallback(bool paySuccess, string orderNo, TorlaVex.Payment.Model.PrivilegeItem privilegeItem)
        {
            // Only a success acts. It reports DiscountPrice in cents with the popup's order number
            // and closes with true, while a failure leaves the dialog open.
            if (paySuccess)
            {
                AccountHelper.Instance.RefreshAllVip();
                AnalysisReportHelper.Report_VipBuy(privilegeItem.Category, (int)((decimal)privilegeItem.DiscountPrice * 100),
                       privilegeItem.Unit, AccountConfig.PackageChannel.ToString(), orderNo);
                Close(true);
            }
        }

        /// <summary>
        /// 将前端PurchaseItem转换PrivilegeItem
        /// </summary>
        /// <returns></returns>
        public PrivilegeItem ConvertPurchaseItemToPrivilegeItem()
        {
            // Works on the PrivilegeItem instance held by the selected PurchaseItem itself, so the
            // parsed price and the shortened description stay on that item after the call.
            PrivilegeItem privilege = SelectedPurchaseItem.OriginalPrivilegeItem;
            privilege.OriginalPrice = Convert.ToDouble(SelectedPurchaseItem.RealPrice);
            privilege.Description = privilege.Description.Replace("增值服务", "");
            return privilege;
        }

        public int GetVipType(PrivilegeCategory privilege)
        {
            // Maps the three known categories to the fixed type codes that Create360LyQrCode sends
            // to UploadOrder. Any other category gives 0.
            switch (privilege)
            {
                case PrivilegeCategory.Vip:
                    return 1;
                case PrivilegeCategory.ToolAdvanced:
                    return 12;
                case PrivilegeCategory.ProHD4k:
                    return 13;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 360支付状态变化事件
        /// </summary>
        /// <param name="e"></param>
        private void Sdk360PayHelper_PayStatusChanged(Sdk360PayStatusChangedEventArgs e)
        {
            // Only the success status is handled. The trade number of the current QRcodeModel is
            // recorded, so repeated success events for the same order report and close only once.
            if (e.PayStatus == Sdk360PayStatus.PAY_STATUS_SUCCESS)
            {
                e.Handled = true;
                if (TradeNoList.Contains(QRcodeModel?.TradeNo))
                {
                    //订单已成功
                    return;
                }
                TradeNoList.Add(QRcodeModel?.TradeNo);

                PrivilegeItem privileg = GetPrivilegeItem(SelectedPurchaseItem);
                //统计
                AnalysisReportHelper.Report_VipBuy(privileg.Category, (int)((decimal)privileg.DiscountPrice * 100),
                       privileg.Unit, AccountConfig.PackageChannel.ToString(), QRcodeModel?.TradeNo);
                AccountHelper.Instance.RefreshAllVip();
                Close(true);
            }
        }

        /// <summary>
        /// 生成360闪电支付二维码
        /// </summary>
        public void Create360LyQrCode()
        {
            // The order id is the local time to the millisecond followed by a random number from
            // 1000 to 9998, since the upper bound of Next is exclusive. That is 17 digits plus 4.
            string orderid = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999).ToString();

            string desc = AccountConfig.AppName + "-" + SelectedPurchaseItem.Name + "-" + DataServicesPlatform.LightningPlay.GetPaymentSuffix();
            // The price is sent in cents, so RealPrice "68" gives 6800. The order is registered
            // with UploadOrder first, and the SDK code is created only when that call returns
            // true.
            if (PaymentManager.Instance.UploadOrder(AccountManager.Instance.CurrentAccount.Id, orderid, Double.Parse(SelectedPurchaseItem.RealPrice) * 100, GetVipType(SelectedPurchaseItem.OriginalPrivilegeItem.Category).ToString(), desc, DateTime.Now, DateTime.Now))
            {
                Sdk360OrderResponse response = Sdk360PayHelper.CreateQrcodeOrder(new Sdk360OrderRequest
                {
                    OrderId = orderid,
                    Amount = (uint)((decimal)Double.Parse(SelectedPurchaseItem.RealPrice) * 100),
                    OrderCreateTime = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds(),
                    UserId = AccountManager.Instance.CurrentAccount.Id,
                    ProductId = SelectedPurchaseItem.StoreID,
                    ProductDescription = desc
                });
                QRcodeModel = Convert360OrderToQRcode(response);
                // Both fields take the local order id, so the duplicate check in the pay-status
                // handler matches this order.
                QRcodeModel.TradeNo = orderid;
                QRcodeModel.CheckPass = orderid;
            }
        }

        public QRcodeModel Convert360OrderToQRcode(Sdk360OrderResponse sdk360Order)
        {
            // Amount is already in cents and is copied into Price unchanged. The SDK's QR text
            // becomes the code that SetPayQRCode renders.
            return new QRcodeModel(AccountCategory.LightningPlay, false)
            {
                Price = (int)sdk360Order.Amount,
                QRcode = sdk360Order.QrCode
            };

        }

        #region Helper
        /// <summary>
        /// 开启轮询检测是否支付成功
        /// </summary>
        private void StartCheckPayResult()
        {
            // The token only stops the task from starting once it has been cancelled. The loop
            // itself watches the same token at the end of each pass.
            Task.Run(CheckPayResult, cancellationTokenSource.Token);
        }
        #endregion
        #region 用户登录及设备授权

        /// <summary>
        /// Acts only when there is no login yet. After logging in and refreshing, an unexpired VIP
        /// below the fixed cutoff gets a WeChat code. A VIP whose expiry reaches the cutoff closes
        /// the dialog with false. Everyone else sees the no-VIP text. Exceptions are swallowed.
        /// </summary>
        public async void Login()
        {
            try
            {
                if (!AccountHelper.Instance.IsLogin)
                {
                    await AccountHelper.Instance.Login();
                    AccountHelper.Instance.RefreshAllVip();

                    if (AccountHelper.Instance.IsLogin && AccountHelper.Instance.VipExpired < new DateTime(2098, 1, 1) && AccountHelper.Instance.VipExpired > DateTime.Now)
                    {
                        SetPayQRCode(AccountCategory.WeChat);
                    }
                    else if (AccountHelper.Instance.IsLogin && AccountHelper.Instance.IsVip && AccountHelper.Instance.VipExpired >= new DateTime(2098, 1, 1))
                    {
                        Close();
                    }
                    else
                    {
                        VipDescribe = _noVipDescribe;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region 退出账户
        private void OutLogin()
        {
            AccountHelper.Instance.LoginOut();
            // Clearing the model makes the polling loop skip the old order on its next pass.
            QRcodeModel = null;
            VipDescribe = _noVipDescribe;
        }
        #endregion

        #region 关闭对话框
        public void Close()
        {
            Close(false);
        }
        /// <summary>
        /// Can be called from the polling thread, so Result and CloseAction are marshalled to the
        /// dispatcher, with Result set first so the dialog reads the right value. Cancelling the
        /// token lets the loop exit at the end of its current pass, and a closed dialog no longer
        /// orders a new code on login changes.
        /// </summary>
        public virtual void Close(bool isPay)
        {
            Sdk360PayHelper.PayStatusChanged -= this.Sdk360PayHelper_PayStatusChanged;
            AccountManager.Instance.LoginStatusChanged -= UserLoginStatusChanged;
            cancellationTokenSource.Cancel();
            QRCode = null;
            QRcodeModel = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Result = isPay;
                CloseAction?.Invoke();
            });
        }
        #endregion

        private PrivilegeItem GetPrivilegeItem(PurchaseItem purchaseItem)
        {
            // Builds a new item from the purchase item, with Discount 1 and PurchaseType
            // "subscribe". The price is parsed back from RealPrice.
            return new PrivilegeItem
            {
                Category = purchaseItem.VIPType,
                Description = purchaseItem.Description,
                Discount = 1,
                Unit = purchaseItem.Unit,
                OriginalPrice = Convert.ToDouble(purchaseItem.RealPrice),
                FunctionId = purchaseItem.StoreID,
                PurchaseType = "subscribe"
            };
        }

        #region 检查订单状态_Helper
        private void CheckPayResult()
        {
            try
            {
                // Checks the current order once per second on a pool thread and blocks it with
                // Wait between checks.
                while (true)
                {
                    Task.Delay(1000).Wait();
                    if (QRcodeModel != null)
                    {
                        // The lock makes each status query and the report that follows it run as
                        // one step.
                        lock (_QRcodeModelUpdateLocker)
                        {
                            // UpdateStatusAsync may return null, so the Wait is skipped in that
                            // case. A failed query, or a model cleared meanwhile, is tried again
                            // at the next pass.
                            try
                            {
                                QRcodeModel.UpdateStatusAsync()?.Wait();
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            if (QRcodeModel?.TradeStatus == TradeStatus.Success)
                            {
                                var privileg = GetPrivilegeItem(SelectedPurchaseItem);
                                AnalysisReportHelper.Report_VipBuy(privileg.Category, (int)((decimal)privileg.DiscountPrice * 100),
                                        privileg.Unit, AccountConfig.PackageChannel.ToString(), QRcodeModel?.TradeNo);

                                // These marketing reports are sent only when
                                // AccountConfig.IsActive is set.
                                if (AccountConfig.IsActive)
                                {
                                    SEMDataReport.SendNewUserPaymentMsg((int)((decimal)privileg.DiscountPrice * 100));
                                    // 发送会员充值回传
                                    SEMDataReport.SendDownloaderMsg(Tool.Enums.SemConvertType.BuyVip, false, QRcodeModel?.TradeNo);
                                }

                                // Up to three checks wait for the VIP state to show the purchase.
                                // Each check refreshes, waits one second and then checks IsVip,
                                // and a miss waits two more seconds. After about nine seconds of
                                // misses the dialog still closes with true.
                                for (int i = 0; i < 3; i++)
                                {
                                    AccountHelper.Instance.RefreshAllVip();
                                    Task.Delay(1000).Wait();
                                    if (AccountHelper.Instance.IsVip)
                                    {
                                        Close(true);
                                        return;
                                    }
                                    else
                                    {
                                        Task.Delay(2000).Wait();
                                        continue;
                                    }
                                }
                                Close(true);
                            }
                        }
                    }
                    // Close cancels the token, so after any close the loop ends at its next check.
                    // Any other exception ends polling quietly.
                    if (cancellationTokenSource.Token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        #endregion
    }
}
