/*
 * The program's start. The host program is not in the tree: this does its part and no more. It
 * points every library's remote address at the stand-in (stubs/Server), fills the settings once,
 * starts each library as the host does, calls the jobs that need no window and prints what comes
 * back. Sign-in windows and purchase screens (with them the 360 pay order) need a window. EasyPay and
 * EasyPayPlug start from a session a past sign-in left (the saved token of a stand-in user).
 * Run: mono example/bin/Debug/net48/Example.exe [stub server url]   (default http://127.0.0.1:5080)
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CamoryUI;
using CouponsMg.Coupons;
using EasyPay;
using EasyPay.BrileZo;
using EasyPay.Config;
using EasyPay.Utils;
using NetPowAnalysis;
using NetPowAnalysisMain;
using NetPowAnalysisMain.TorlaVexAnsay;
using TorlaVex.Account;
using TorlaVex.AccountPay;
using TorlaVex.AnalysisReport;
using TorlaVex.AnalysisReport.Sem;
using TorlaVex.Common.Enums;
using TorlaVex.Payment;
using TorlaVex.ServerCommunicate;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.Tool.Enums;
using static NetPowAnalysisMain.MsgModels.PurchaseEventParamModel;
using AccountConfig = TorlaVex.Config.AccountConfig;
using Plug = EasyPayPlug.AccountHelper;

namespace Example
{
    /// <summary>
    /// Runs each library's jobs one after another against the server at a single base address,
    /// blocking on every task so that the output follows the call order.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The same package name goes to AccountConfig and to each library's Init, so every library
        /// reports under one app.
        /// </summary>
        private const string PackageName = "example.app";
        /// <summary>
        /// Handed to the analytics Init as a Version and to the other libraries as the string
        /// "1.0.0".
        /// </summary>
        private static readonly Version AppVersion = new Version(1, 0, 0);

        /// <summary>
        /// Takes an optional base address as the first argument and hands it to Run once WPF types
        /// can load.
        /// </summary>
        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0].TrimEnd('/') : "http://127.0.0.1:5080";
            Console.WriteLine("stub server: " + url);
            // Mono has no WPF: this lets classes that name WPF types load (see stubs/WpfOnMono). Run
            // and the jobs name such classes, so they are compiled only after it.
            WpfOnMono.StandIn.Install();
            // Run must stay a separate call made after Install, so that nothing Main itself
            // compiles names a WPF type.
            Run(url);
        }

        /// <summary>
        /// Without NoInlining the JIT could fold Run into Main, and the WPF-naming types would be
        /// resolved when Main is compiled, which is before Install has run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Run(string url)
        {
            // Addresses are redirected before any library is started or called, so no request made
            // in this run goes to the original hosts.
            PointAddresses(url);
            // Start fills AccountConfig, which ServerJobs and PaymentJobs read back, and it starts
            // the helper singletons, so it must run before every job.
            Start();
            AnalyticsJobs();
            ServerJobs();
            // AccountJobs switches PackageChannel to microsoft and back to putao, so PaymentJobs,
            // which passes AccountConfig.PackageChannel, still sees putao.
            AccountJobs();
            PaymentJobs();
            // EasyPayJobs ends by signing out. EasyPayPlugJobs therefore writes the saved token
            // again before its own auto sign-in.
            EasyPayJobs();
            EasyPayPlugJobs();
            // NetPowAnalysis and NetPowAnalysisMain upload from background threads and give nothing to wait on.
            Thread.Sleep(3000);
            // Printed after the sleep. Uploads still running by then are not waited for.
            Console.WriteLine("analytics events sent to " + url + " (the stub server prints each one)");
        }

        /// <summary>Points every remote address the libraries name at the stub server.</summary>
        private static void PointAddresses(string url)
        {
            // TorlaVex.ServerCommunicate: every https address (release and debug hosts, vendor cloud, WeChat, Alipay), path kept.
            var flags = BindingFlags.Public | BindingFlags.Static;
            // GetMembers also returns methods and events. For those, both casts below give null,
            // so only string fields and properties are changed.
            foreach (var member in typeof(ServerCommunicateManager).GetMembers(flags).Concat(typeof(QRcodeModel).GetMembers(flags)))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                // A field is always read. A property is read only when it is writable, so
                // read-only properties are never read or set.
                var value = (field?.GetValue(null) ?? (property?.CanWrite == true ? property.GetValue(null) : null)) as string;
                if (value != null && value.StartsWith("https://"))
                {
                    var local = url + value.Substring(value.IndexOf('/', 8));
                    // A member is either a field or a property, so one of these two calls is
                    // skipped by ?. each time.
                    field?.SetValue(null, local);
                    property?.SetValue(null, local);
                }
            }
            // TorlaVex.Account: WeChat OAuth and profile.
            TorlaVex.Account.StaticConfig.StaticConfig.WeChatApi_Host = url;
            // EasyPay: back end, vendor cloud, WeChat OAuth, price JSON and coupon XML, all under /easypay/.
            var easyPay = url + "/easypay/";
            EasyPay.AccountConfig.PayServerUrl = easyPay + "appPay/api/";
            EasyPay.AccountConfig.OncePriceServerUrl = easyPay + "appPay/api/";
            EasyPay.AccountConfig.WeChatApiUrl = easyPay;
            LyHelper.DomainUrl = easyPay;
            GetPriceConfigHelper.PriceConfigUrl = easyPay + "PdfScanner/PdfScanner-VipPrice.json";
            CouponsConfig.QiNiuYun_Coupon_Other = easyPay + "coupons/PDFConvert-Coupon-Other.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal = easyPay + "coupons/PDFConvert-Coupon-EvritraIntermodal.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal_V5_0 = easyPay + "coupons/PDFConvert-Coupon-EvritraIntermodal_V5_0.xml";
            CouponsConfig.QiNiuYun_EnterpriseVip_Coupon = easyPay + "coupons/PDFConvert-EnterpriseVip-Coupon_V5_0.xml";
            // NetPowAnalysis and NetPowAnalysisMain: the analytics receiver.
            NetPowAnalysis.PostClient.WMAPI = url + "/api/log/gzip/receive";
            // NetPowAnalysisMain takes the bare base address, while NetPowAnalysis, set just
            // above, takes the full receive path.
            NetPowAnalysisMain.Utils.PostClient.url = url;
        }

        /// <summary>Fills the host's settings and starts NetPowAnalysis, NetPowAnalysisMain and TorlaVex.AccountPay (whose helpers start TorlaVex.Account's AccountManager and PaymentManager).</summary>
        private static void Start()
        {
            // The app's vendor private key (PKCS#8, base64), for TorlaVex.ServerCommunicate, TorlaVex.Account, PaymentManager and EasyPay's LY channel; a fresh one here.
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            // A 1024-bit RSA pair is generated with a fresh SecureRandom, so each run signs with a
            // different key.
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 1024));
            // PrivateKeyInfoFactory wraps the private half as PrivateKeyInfo, and its DER bytes
            // are base64-encoded into one string.
            var privateKey = Convert.ToBase64String(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(keys.GenerateKeyPair().Private).GetDerEncoded());
            AccountConfig.AliAppId = "2021000000000000";
            AccountConfig.PackageName = PackageName;
            AccountConfig.AuthKey = "example-salt";
            AccountConfig.EvritraMchId = "1001";
            AccountConfig.EvritraAppId = "2002";
            AccountConfig.EvritraPrivateKey = privateKey;
            // putao is the channel every job except the Microsoft Store sign-in in AccountJobs
            // runs under.
            AccountConfig.PackageChannel = DataServicesPlatform.putao;
            AccountConfig.AppName = "Example";
            AccountConfig.IsActive = true;
            // The install date is set 30 days back. PaymentJobs passes it, with UpdateDateTime, to
            // each BuyPrivileges call.
            AccountConfig.FirstInstallDateTime = DateTime.Now.AddDays(-30);
            AccountConfig.UpdateDateTime = DateTime.Now;
            // The LY channel signs with the same key as the TorlaVex libraries.
            LyHelper.Key = privateKey;

            // Under Mono each NetPowAnalysisMain upload on a pool thread waits on another pool thread for its reply;
            // with the default minimum the pool grows slowly and the uploads stall for seconds.
            ThreadPool.SetMinThreads(32, 32);
            // The handler is set before Init, so it is in place for every later upload.
            NetPowAnalysisManager.ExceptionAction = e => Console.WriteLine("NetPowAnalysisMain upload failed: " + e.Message);
            // TrackManager is given the OB platform, while NetPowAnalysisManager below gets the
            // AccountConfig channel as its enum name, "putao".
            TrackManager.Instance.Init(PackageName, CommonLibrary.Enums.DataServicesPlatform.OB, AppVersion);
            NetPowAnalysisManager.Init(PackageName, AccountConfig.PackageChannel.ToString(), AppVersion);
            // The versions are set before the Instance getters below first run.
            AccountHelper.InitVersion(AppVersion.ToString());
            PayHelper.InitVersion(AppVersion.ToString());
            // The discards only force creation of both singletons, so that the libraries start
            // here rather than at their first use inside a job.
            _ = AccountHelper.Instance;
            _ = PayHelper.Instance;
        }

        /// <summary>
        /// Sends events through both analytics libraries. Their uploads run in the background, and
        /// Run's sleep covers them.
        /// </summary>
        private static void AnalyticsJobs()
        {
            Console.WriteLine("== NetPowAnalysis and NetPowAnalysisMain");
            // The launch is recorded before the counters are read, so LaunchTimes and LaunchDays
            // include this run.
            UserConfig.Instance.UserLaunchedApp();
            Console.WriteLine("NetPowAnalysis launches: " + UserConfig.Instance.LaunchTimes + ", launch days: " + UserConfig.Instance.LaunchDays
                + ", new user: " + UserConfig.Instance.IsNewUser() + ", installed (ms): " + UserConfig.Instance.GetFirstInstallTime());
            TrackManager.Instance.VipPurchaseReport("one_year", 99, "CNY", "wechat", "example-order-1", true, "直接购买", "vip");
            TrackManager.Instance.LoadedReport(PackageName, "no error");
            // The install report takes the current time as Unix seconds in string form.
            TorlaVexHelp.SendInstallReport(DateTimeOffset.Now.ToUnixTimeSeconds().ToString());
            TorlaVexHelp.Instance.SendCustonPointsByButton("会员中心-登录", "成功");
            TorlaVexHelp.Instance.SendCustonPoints("example_event", "打开", "0");
            TorlaVexHelp.SendFunctionCustonPointsReport("example_function", "首页", "转换", "0");
            TorlaVexHelp.LoginStatueReport("点击登录");
            // The same kind of purchase report as the TrackManager call above, sent through
            // NetPowAnalysisMain with a PurchaseCategory and a null where that call passes a text.
            TorlaVexHelp.ReportPurchase(PurchaseCategory.one_year, 99, "CNY", "alipay", "example-order-2", true, null, "vip");
        }

        /// <summary>
        /// Calls ServerCommunicateManager directly. Every result goes through ?., so a null reply
        /// prints as empty, and later calls receive null ids instead of throwing.
        /// </summary>
        private static void ServerJobs()
        {
            Console.WriteLine("== TorlaVex.ServerCommunicate");
            // The manager is built from the same settings Start put into AccountConfig.
            var scm = new ServerCommunicateManager(AccountConfig.AliAppId, AccountConfig.PackageName, AccountConfig.AuthKey,
                AccountConfig.EvritraMchId, AccountConfig.EvritraAppId, AccountConfig.EvritraPrivateKey, AppVersion.ToString());
            // Both the release and the debug hosts were redirected in PointAddresses, so either
            // setting reaches the server at url.
            scm.SetPublishStatus(true);
            var wx = scm.GetTorlavexAccountById("wx-openid-1", AccountCategory.WeChat);
            Console.WriteLine($"WeChat account: id={wx?.Id} vip={wx?.IsVip} token={wx?.Token}");
            Console.WriteLine($"Alipay account: id={scm.GetTorlavexAccountById("ali-user-1", AccountCategory.ALI)?.Id}, device account: id={scm.GetTorlavexAccountByDeviceId("device-1")?.Id}");
            // EvritraID is read only after this call, in the line below.
            var ev = scm.GetEvritraAccountByToken("brilezo-local-user-token");
            Console.WriteLine($"vendor account by id: id={scm.GetEvritraAccountById("evritra-1")?.Id}, by token: evritraId={scm.EvritraID} id={ev?.Id}");
            var used = scm.ReduceUseCount("fn-example", wx?.Token);
            // Only the UseNumber of the function just used is printed. It is empty if the reply
            // lacks that function.
            Console.WriteLine($"use one: uses left={used?.Functions?.FirstOrDefault(f => f.FunctionId == "fn-example")?.UseNumber}");
            // A null price list becomes an empty array, so the loop simply runs zero times.
            foreach (var p in scm.GetPrivileges("0610", "0611", "0612", "0613", "0614") ?? new PrivilegeModel[0])
            {
                Console.WriteLine($"price: {p.FunctionId} {p.Category} {p.FormatterPrice} -> {p.FormatterDiscountPrice}");
            }
            var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // All three orders are placed while the array is built, before any status is polled.
            var orders = new[]
            {
                ("WeChat", scm.PurchaseTorlavexAccount(wx?.Id, 19.9, "VIP month", 1, now, AccountCategory.WeChat)),
                ("Alipay", scm.PurchaseTimeTorlavexAccount("fn-example", wx?.Id, 9.9, "10 uses", 0, now, AccountCategory.ALI)),
                ("vendor", scm.PurchaseEvritraAccount(ev?.LoginId, ev?.Token, "vip-month", 19.9, "19.9", "VIP month", 1, now)),
            };
            foreach (var (name, qr) in orders)
            {
                // ?. cuts off the whole chain, so a null order skips both UpdateStatusAsync and
                // Wait.
                qr?.UpdateStatusAsync().Wait();
                Console.WriteLine($"{name} order {qr?.TradeNo}: {qr?.QRcode} price={qr?.Price} status={qr?.TradeStatus}");
            }
            // The order id is the time to the millisecond plus "1234", 21 digits in all. 1990 is
            // the 19.9 price in hundredths, the same scaling PaymentJobs uses with OriginalPrice *
            // 100.
            Console.WriteLine($"360 order registered: {scm.UploadOrder(wx?.Id, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "1234", 1990, "1", "VIP month", DateTime.Now, DateTime.Now)}");
            var oa = scm.GetWxOfficialAccountQrcode();
            // The scan state is asked for only when the QR reply exists. Otherwise it prints as
            // empty.
            Console.WriteLine($"official-account QR: {oa?.Qrcode} state={(oa == null ? null : scm.GetWxOfficialAccountQrcodeState(oa.SignData)?.State.ToString())}");
            Console.WriteLine($"OSS secret: {ServerCommunicateManager.GetOssAccessSecretKey("oss-example", AccountConfig.PackageName, AccountConfig.AuthKey)}");
            Console.WriteLine($"vendor VIP sync needed: {ServerCommunicateManager.EvritraVipSyncCondition(AccountConfig.PackageName, ev?.Token)}, synced: {ServerCommunicateManager.EvritraVipSync(AccountConfig.PackageName, ev?.Token, scm.EvritraID)}");
        }

        /// <summary>
        /// Drives AccountHelper and AccountManager through cached, device-id, refresh and Store
        /// sign-ins, then signs out. The status event is used to wait for steps that return nothing
        /// to await.
        /// </summary>
        private static void AccountJobs()
        {
            Console.WriteLine("== TorlaVex.AccountPay's AccountHelper over TorlaVex.Account's AccountManager");
            var account = AccountHelper.Instance;
            var manager = AccountManager.Instance;
            // This event is set whenever AccountManager's status leaves LogingIn.
            var settled = new ManualResetEventSlim();
            // The handler is attached before the first sign-in call, so status changes from
            // LoginByAuto onward are all printed.
            manager.LoginStatusChanged += (s, e) =>
            {
                Console.WriteLine("  login status: " + e.LoginStatus);
                // LogingIn is the only in-between status. Any other value means the current step
                // has ended.
                if (e.LoginStatus != LoginStatus.LogingIn)
                {
                    settled.Set();
                }
            };
            manager.LoginUseNewWindow = true;
            manager.SetQrcodeWindowToDefault();

            account.LoginByAuto();
            Console.WriteLine("auto sign-in from the cache:" + Describe(account));
            Console.WriteLine("device id (vendor SDK): " + manager.GetDeviceId(AccountCategory.Evritra));
            // .Result blocks until the device-id sign-in task finishes.
            Console.WriteLine("device-id sign-in: " + manager.LoginByDeviceId(AccountCategory.Evritra).Result + Describe(account));
            // The trial use is charged to the token of the account signed in on the line above.
            Console.WriteLine("one trial use: " + manager.ReduceFunctionUseNumber("0610", manager.CurrentAccount.Token).Result + Describe(account));
            // RefreshAllVip gives nothing to await; the refresh is done when AccountManager's status settles.
            settled.Reset();
            // The Reset just before drops a Set left by the earlier sign-ins. Without it, the wait
            // below would return at once.
            account.RefreshAllVip();
            // The wait's result is ignored: after 15 seconds, Describe prints whatever state has
            // been reached.
            settled.Wait(TimeSpan.FromSeconds(15));
            Console.WriteLine("refresh:" + Describe(account));
            // On the Microsoft Store channel Login signs in the local Store user (stubs/WindowsStore).
            AccountConfig.PackageChannel = DataServicesPlatform.microsoft;
            account.Login().Wait();
            Console.WriteLine("sign-in on the Microsoft Store channel:" + Describe(account));
            // Restoring putao keeps the Store channel from leaking into PaymentJobs.
            AccountConfig.PackageChannel = DataServicesPlatform.putao;
            account.LoginOut();
            Console.WriteLine("signed out:" + Describe(account));
        }

        /// <summary>
        /// Builds one line from the helper's and AccountManager's current state. A null Functions
        /// array counts as 0.
        /// </summary>
        private static string Describe(AccountHelper account)
        {
            var user = account.UserInfo;
            return $" [{AccountManager.Instance.LoginStatus}] login={account.IsLogin} id={user.Id} user={user.UserName} vip={account.IsVip} forever={account.IsForeverVip}"
                + $" expires={account.VipExpired:yyyy-MM-dd} functions={user.Functions?.Length ?? 0} putao={account.IsPutPlatform} microsoft={account.IsMicrosoft}";
        }

        /// <summary>
        /// Lists the plans, places QR orders in three currencies, records a 360 order, opens the
        /// vendor pay windows with no owner window, and sends the report events.
        /// </summary>
        private static void PaymentJobs()
        {
            Console.WriteLine("== TorlaVex.AccountPay's PayHelper over TorlaVex.Payment, AnalysisReport and CamoryUI");
            // The price list must hold at least one plan, because plans[0] below indexes it
            // directly.
            var plans = PayHelper.Instance.GetPrivileges().Result;
            foreach (var plan in plans)
            {
                Console.WriteLine($"plan {plan.FunctionId}: {PayHelper.SetVIPProductName(plan)} ({plan.Category}) {plan.Description} {plan.FormatterPrice} {plan.Unit}, discount price {plan.DiscountPrice}");
            }
            AnalysisReportHelper.Report_OpenVipPage("example");
            var pm = PaymentManager.Instance;
            var item = plans[0];
            foreach (var category in new[] { AccountCategory.WeChat, AccountCategory.AliPay, AccountCategory.Evritra })
            {
                // Each category gets its own QR order for the first plan under one fixed account
                // id and token.
                var qr = pm.BuyPrivileges(item, "tv-example", "token-tv-example", category, AccountConfig.PackageChannel,
                    AccountConfig.FirstInstallDateTime, AccountConfig.UpdateDateTime).Result;
                qr.UpdateStatusAsync().Wait();
                Console.WriteLine($"{category} QR order {qr.TradeNo}: {qr.QRcode} price {qr.Price} -> {qr.TradeStatus}");
            }
            // The subject joins the app name, the plan description and the LightningPlay payment
            // suffix with '-'.
            var subject = AccountConfig.AppName + "-" + item.Description + "-" + DataServicesPlatform.LightningPlay.GetPaymentSuffix();
            var orderId = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "1000";
            // The price is passed in hundredths. For example, an OriginalPrice of 19.9 gives 1990.
            Console.WriteLine("360 order recorded: " + pm.UploadOrder("tv-example", orderId, item.OriginalPrice * 100, "1", subject, DateTime.Now, DateTime.Now));
            // IntPtr.Zero is passed as the owner window handle. The callback prints the paid flag,
            // the order number and the plan.
            pm.PopUpLyPay(IntPtr.Zero, item, "ev-example", "brilezo-local-user-token", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now,
                (paid, orderNo, privilege) => Console.WriteLine($"vendor pay window: paid={paid} order={orderNo} plan={privilege.FunctionId}"));
            pm.PopUpLyPayNoAccountSigning(IntPtr.Zero, item, "ev-example", "", DataServicesPlatform.Evritra, DateTime.Now, DateTime.Now,
                (paid, orderNo, privilege) => Console.WriteLine($"vendor pay window (no account signing): paid={paid} order={orderNo}"));
            // The overload with only the plan is the Store purchase, as the printed label says.
            Console.WriteLine("Microsoft Store purchase: " + pm.BuyPrivileges(item).Result);

            AnalysisReportHelper.Report_ClickLogin();
            AnalysisReportHelper.Report_LoginState();
            AnalysisReportHelper.Report_CustomEvent("弹出Vip限制窗", AnalysisReportHelper.AddKeyValue("Location", "example"));
            // Casting to decimal first keeps the amount exact. With a DiscountPrice of 19.9, the
            // double product 19.9 * 100 is 1989.9999999999998 and the int cast would give 1989.
            // Through decimal it is 1990.
            AnalysisReportHelper.Report_VipBuy(item.Category, (int)((decimal)item.DiscountPrice * 100), item.Unit, AccountConfig.PackageChannel.ToString(), "example-order", false);
            SEMDataReport.SendDownloaderMsg(SemConvertType.BuyVip, false, "example-order");
            var texts = new[] { "FreeTimeEx", "NeedVip", "Nopackageavailable", "NoExpiration", "Membersand", "dayswillitexpire", "ClicktoactivateVIP", "PermanentMember", "RenewalOfMembership", "ActivateMembership" };
            // Each key is looked up through CUI.GetLang and the texts are joined with " | ".
            Console.WriteLine("texts: " + string.Join(" | ", texts.Select(CUI.GetLang)));
        }

        /// <summary>
        /// Runs EasyPay twice: first on the Tencent platform, with auto sign-in, prices, orders,
        /// coupons and sign-out, then on the 礼品中心 platform, with LY sign-in and an order.
        /// </summary>
        private static void EasyPayJobs()
        {
            Console.WriteLine("== EasyPay");
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", PackageName, "salt", "Tencent", AppVersion.ToString(), DateTime.Now.ToString(), CommonLibrary.Enums.DataServicesPlatform.Tencent);
            // The cast requires DefaultAccount to be a NationUserAccount. Any other type throws
            // InvalidCastException here.
            var account = (NationUserAccount)UserAccountHelper.DefaultAccount;
            Console.WriteLine("account " + account.AccountType + " on " + account.CurrentPlatform + ", countdown " + (UserAccountHelper.CouponCountDownTimer?.IsEnabled == true));
            // The token is saved before the auto sign-in, so it finds a session to resume.
            UserInfoConfig.Instance.token = "tok-example-user";
            UserInfoConfig.SaveConfig();
            var signedIn = account.ThirdPartAutoLoginAsync(false).Result;
            Console.WriteLine("auto sign-in " + signedIn + " " + account.CurrentLoginStatus + ", user " + account.User?.UserName + ", VIP " + account.User?.IsVIP);
            Console.WriteLine("price list " + account.GetAllPrivilegeItem().Result + ": " + string.Join(", ", account.Privileges.Select(p => p.Key + " " + p.Title + " " + p.Price)));
            // GetDaysOncePrice fills OnceDaysPrices in the background and gives nothing to await.
            UserAccountHelper.GetDaysOncePrice();
            // The wait gives up after 5 seconds. A list that is still null then prints as empty
            // through ?. and Enumerable.Empty.
            SpinWait.SpinUntil(() => UserAccountHelper.OnceDaysPrices != null, TimeSpan.FromSeconds(5));
            Console.WriteLine("once price " + string.Join(", ", UserAccountHelper.OnceDaysPrices?.Select(p => p.Key + " " + p.Price) ?? Enumerable.Empty<string>()));
            if (signedIn)
            {
                // The orders run only after a successful sign-in. First throws if no privilege has
                // VIPType 12.
                var year = account.Privileges.First(p => p.VIPType == 12);
                foreach (var payType in new[] { EasyPay.Enums.LoginType.Wechat, EasyPay.Enums.LoginType.ALI })
                {
                    // A foreach variable is fresh on every pass, so each lambda returns its own
                    // pay type.
                    account.SetWin32PayType(() => payType);
                    var order = account.Purchase(year).Result;
                    Console.WriteLine(payType + " order " + order.IsSuccess + " " + order.PurchaseOrder + " QR " + order.SuccessMessage + " amount " + order.PayAmount);
                }
                Console.WriteLine("pay-per-use QR " + account.GetProudctFunctionCode(year, EasyPay.Enums.LoginType.Wechat));
                var (found, orders) = account.GetHistoricalOrders().Result;
                Console.WriteLine("orders " + found + ": " + string.Join(", ", orders?.Select(o => o.orderNo + " " + o.state) ?? Enumerable.Empty<string>()));
                // && reads User.IsVIP only when GetUserInfo succeeded.
                Console.WriteLine("still VIP after ordering? " + (account.GetUserInfo().Result && account.User.IsVIP));
            }
            var coupons = CouponsConfig.GetInstance();
            foreach (var item in account.Privileges)
            {
                // Coupons are looked up per privilege from its price, VIP type and key.
                Console.WriteLine("coupons for " + item.Key + ": " + string.Join(", ", coupons.GetCoupons(item.DigitalPrice, item.VIPType, item.Key).Select(c => c.CouponsTitle)));
            }
            // The saved token is printed after sign-out to show what the sign-out left in
            // UserInfoConfig.
            Console.WriteLine("sign-out " + account.UserLogoutAsync() + " " + account.CurrentLoginStatus + ", saved token '" + UserInfoConfig.Instance.token + "'");

            // A host of the LY channel (礼品中心) signs in through the vendor SDK (the native stand-in)
            // with its merchant key (LyHelper.Key) and orders through the vendor's trade address.
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", PackageName, "salt", "礼品中心", AppVersion.ToString(), DateTime.Now.ToString(), CommonLibrary.Enums.DataServicesPlatform.礼品中心);
            // The account object cast after the first Initialize is the one used here.
            var lySignedIn = account.LYAutoLoginAsync(true, true).Result;
            Console.WriteLine("LY auto sign-in " + lySignedIn + " " + account.CurrentLoginStatus + ", LY id " + LyUserInfo.Instance.EvritraID);
            if (lySignedIn)
            {
                // First throws if no privilege has VIPType 13, so the LY order needs such a plan.
                var ly = account.Purchase(account.Privileges.First(p => p.VIPType == 13)).Result;
                Console.WriteLine("LY order " + ly.IsSuccess + " " + ly.PurchaseOrder + " QR " + ly.SuccessMessage);
            }
            // LyUserInfo's id is printed again to show what sign-out left in it.
            Console.WriteLine("LY sign-out " + account.UserLogoutAsync() + ", LY id '" + LyUserInfo.Instance.EvritraID + "'");
        }

        /// <summary>
        /// Starts EasyPayPlug's AccountHelper from a saved token and waits for the sign-in event.
        /// </summary>
        private static void EasyPayPlugJobs()
        {
            Console.WriteLine("== EasyPayPlug");
            var signedIn = new ManualResetEventSlim();
            // Handlers are attached before Init and AutoLogin, so no status change is missed. Only
            // a true value ends the wait.
            Plug.LoginStatusChanged += v =>
            {
                Console.WriteLine("LoginStatusChanged: " + v);
                if (v)
                {
                    signedIn.Set();
                }
            };
            Plug.VipStatusChanged += v => Console.WriteLine("VipStatusChanged: " + v);
            Plug.Init(PackageName, CommonLibrary.Enums.DataServicesPlatform.OB, DateTime.Now.ToString());
            // These two values are printed right after Init.
            Console.WriteLine("Init: channel " + EasyPay.AccountConfig.Lantanex_ChannelName + ", version " + EasyPay.AccountConfig.Lantanex_AUTH_PackageVersionCode);
            // A past session's token, as the host's last run would have left it.
            UserInfoConfig.Instance.token = "tok-example-user";
            UserInfoConfig.SaveConfig();
            Plug.LoginRelated.AutoLogin();
            // The result of the wait is ignored. After 15 seconds, the state is printed as it
            // stands.
            signedIn.Wait(TimeSpan.FromSeconds(15));
            var user = Plug.LoginRelated.UserInfo;
            Console.WriteLine("AutoLogin: " + Plug.LoginRelated.LoginState + ", user " + user?.UserName + ", VIP " + user?.IsVIP);
            // The handler is attached before JumpToAboutUs, so the raised event is printed.
            UserAccountHelper.DefaultAccount.AboutUs += () => Console.WriteLine("JumpToAboutUs: AboutUs raised");
            Plug.LoginRelated.JumpToAboutUs();
        }
    }
}
