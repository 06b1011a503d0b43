/*
 * Tests the EasyPay account layer through UserAccountHelper and its NationUserAccount, against the
 * server at Stub.Url. The static constructor installs WpfOnMono.StandIn, points every EasyPay
 * address at the server, and initializes UserAccountHelper once for the class. The tests then
 * cover sign-in by token, cache, last id, redirect code and LY SDK, as well as sign-out,
 * membership refresh, price lists, orders and coupons. They check both the account's state and the
 * request bodies the server recorded in EasyPayRequests, keyed by path. The default account, the
 * saved token in UserInfoConfig, the current platform and LyUserInfo are shared by all tests, so
 * tests that change them put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommonLibrary.Enums;
using CouponsMg.Coupons;
using EasyPay;
using EasyPay.BrileZo;
using EasyPay.Config;
using EasyPay.Enums;
using EasyPay.Model;
using EasyPay.Tool;
using EasyPay.Utils;
using EasyPay.ViewModel;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Xunit;

namespace Tests
{
    /// <summary>Points every address EasyPay calls at stubs/Server (its /easypay paths).</summary>
    internal static class EasyPayAddresses
    {
        /// <summary>
        /// This overwrites static address fields. It must run before EasyPay makes any request,
        /// which is why both test classes call it from their static constructors.
        /// </summary>
        public static void PointAtStub()
        {
            // The base ends with "/", so each path below is simply appended to it.
            var url = Stub.Url + "/easypay/";
            // Orders and one-off prices share the same API base.
            AccountConfig.PayServerUrl = url + "appPay/api/";
            AccountConfig.OncePriceServerUrl = url + "appPay/api/";
            AccountConfig.WeChatApiUrl = url;
            LyHelper.DomainUrl = url;
            GetPriceConfigHelper.PriceConfigUrl = url + "PdfScanner/PdfScanner-VipPrice.json";
            // Each coupon list is a separate XML file under the coupons path.
            CouponsConfig.QiNiuYun_Coupon_Other = url + "coupons/PDFConvert-Coupon-Other.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal = url + "coupons/PDFConvert-Coupon-EvritraIntermodal.xml";
            CouponsConfig.QiNiuYun_Coupon_EvritraIntermodal_V5_0 = url + "coupons/PDFConvert-Coupon-EvritraIntermodal_V5_0.xml";
            CouponsConfig.QiNiuYun_EnterpriseVip_Coupon = url + "coupons/PDFConvert-EnterpriseVip-Coupon_V5_0.xml";
        }
    }

    /// <summary>EasyPay through UserAccountHelper and its account, against stubs/Server.</summary>
    public class EasyPayTests
    {
        /// <summary>
        /// This runs once, before the class is first used. Install comes first so that the setup
        /// below finds the WPF types.
        /// </summary>
        static EasyPayTests()
        {
            // Mono has no WPF; NationUserAccount names WPF types in its fields (see stubs/WpfOnMono).
            WpfOnMono.StandIn.Install();
            Setup();
        }

        /// <summary>
        /// NoInlining keeps Setup a separate method that the JIT compiles only when it is called,
        /// which is after the install. The EasyPay types it refers to are therefore loaded after
        /// that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Setup()
        {
            EasyPayAddresses.PointAtStub();
            // An install date three days back is outside the first day, so no coupon countdown
            // starts by default.
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", "com.example.pdf", "salt", "Tencent", "1.0.0",
                DateTime.Now.AddDays(-3).ToString(), DataServicesPlatform.Tencent);
        }

        /// <summary>
        /// The cast throws if the default account is of any other type.
        /// </summary>
        private static NationUserAccount Account => (NationUserAccount)UserAccountHelper.DefaultAccount;

        /// <summary>Signs out, then signs user in through a saved token as a past session would have left it.</summary>
        private static async Task SignIn(string user)
        {
            // Signing out first clears any earlier user, so the sign-in below starts from the
            // saved token alone.
            Account.UserLogoutAsync();
            UserInfoConfig.Instance.token = "tok-" + user;
            UserInfoConfig.SaveConfig();
            // Passing false skips the local cache, so the sign-in asks the server with the token.
            Assert.True(await Account.ThirdPartAutoLoginAsync(false));
        }

        [Fact]
        public void Start_PicksTheAccountAndRunsTheCountdownOnlyInTheFirstDay()
        {
            Assert.IsType<NationUserAccount>(UserAccountHelper.DefaultAccount);
            Assert.Equal(Platform.win32, UserAccountHelper.DefaultAccount.CurrentPlatform);
            // The timer is cleared so that the null check below tests only the next Initialize
            // call.
            UserAccountHelper.CouponCountDownTimer = null;
            // 25 hours back is past the first day, so no countdown timer is created.
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", "com.example.pdf", "salt", "Tencent", "1.0.0",
                DateTime.Now.AddHours(-25).ToString(), DataServicesPlatform.Tencent);
            Assert.Null(UserAccountHelper.CouponCountDownTimer);
            // One hour back is inside the first day, so the timer is created and running.
            UserAccountHelper.Initialize("wx-app", "wx-secret", "ali-app", "com.example.pdf", "salt", "Tencent", "1.0.0",
                DateTime.Now.AddHours(-1).ToString(), DataServicesPlatform.Tencent);
            Assert.True(UserAccountHelper.CouponCountDownTimer.IsEnabled);
            // The timer is stopped so that it does not keep running for the rest of the test run.
            UserAccountHelper.CouponCountDownTimer.Stop();
            Assert.Equal("com.example.pdf", AccountConfig.Lantanex_AUTH_PackageName);
            Assert.False(UserAccountHelper.IsEvritraLYMode);
        }

        [Fact]
        public async Task AutoSignIn_TokenThenCacheThenLastIdAfterARefusedToken()
        {
            // The handler is attached after SignIn, so the statuses of that first sign-in are not
            // recorded.
            var states = new List<LoginStatus>();
            Action<LoginStatus> record = s => states.Add(s);
            await SignIn("alice");
            Account.CurrentLoginStatusChanged += record;
            try
            {
                Assert.Equal("alice", Account.User.UserName);
                Assert.False(Account.User.IsVIP);
                Assert.Equal("tok-alice", UserInfoConfig.Instance.token);

                // A recent cache signs in with no request at all.
                UserInfoConfig.Instance.token = "refused";
                UserInfoConfig.SaveConfig();
                Assert.True(await Account.ThirdPartAutoLoginAsync(true));
                // A sign-in from the cache reports Loading and then Suc, with no failure in
                // between.
                Assert.Equal(new[] { LoginStatus.Loading, LoginStatus.Suc }, states.ToArray());

                // Without the cache the refused token falls back to the last id (WeChat openId).
                Assert.True(await Account.ThirdPartAutoLoginAsync(false));
                // The fallback looks up the last id, "alice", as a WeChat openId.
                Assert.Contains("\"openId\":\"alice\"", Stub.Server.EasyPayRequests["/easypay/appPay/api/user/info/threePartiesLogin"]);
                Assert.Contains("\"loginPlatform\":\"WX\"", Stub.Server.EasyPayRequests["/easypay/appPay/api/user/info/threePartiesLogin"]);
                Assert.Equal(LoginStatus.Suc, Account.CurrentLoginStatus);
            }
            finally
            {
                Account.CurrentLoginStatusChanged -= record;
            }
        }

        [Fact]
        public async Task LyAutoSignIn_SdkTokenExchangedForAnIdThenTheLxUser_AndSignOutEndsTheSdkSession()
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            LyHelper.Key = Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(keys.GenerateKeyPair().Private).GetDerEncoded());
            Account.UserLogoutAsync();
            // Switching the platform turns IsEvritraLYMode on. The finally block switches it back
            // for the other tests.
            UserAccountHelper.CurrentPlatform = DataServicesPlatform.礼品中心;
            try
            {
                Assert.True(UserAccountHelper.IsEvritraLYMode);
                // An earlier LY sign-out holds in the SDK until its login window (LidLogin), so this
                // signs in as the buy page's login button does; a returning user needs no window.
                Assert.True(await Account.LYAutoLoginAsync(false));
                Assert.Equal(LoginStatus.Suc, Account.CurrentLoginStatus);
                Assert.StartsWith("ly-", LyUserInfo.Instance.EvritraID);
                // The LX user's display name is the id the SDK token was exchanged for.
                Assert.Equal(LyUserInfo.Instance.EvritraID, Account.User.ShowName);
                Assert.Contains("\"signType\":\"RSA2\"", Stub.Server.EasyPayRequests["/easypay/cloud-intermodal-core/api/v1/oauth/token"]);
                Assert.Contains("\"loginPlatform\":\"LX\"", Stub.Server.EasyPayRequests["/easypay/appPay/api/user/info/threePartiesLogin"]);

                // Signing out also ends the SDK session, which clears both the id and the token in
                // LyUserInfo.
                Assert.True(Account.UserLogoutAsync());
                Assert.Null(LyUserInfo.Instance.EvritraID);
                Assert.Null(LyUserInfo.Instance.Token);
            }
            finally
            {
                UserAccountHelper.CurrentPlatform = DataServicesPlatform.Tencent;
                LyUserInfo.Instance.Clear();
            }
        }

        [Fact]
        public void WechatSignIn_TheRedirectsCodeGivesTheUser_ARefusedCodeLooksNobodyUp()
        {
            const string lookup = "/easypay/appPay/api/user/info/threePartiesLogin";
            Account.UserLogoutAsync();
            // The login window (WPF) hands the account the redirect it reached.
            var byRedirect = typeof(NationUserAccount).GetMethod("GetUserInfoByRedirectURL", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // The method is non-public, so it is called by reflection with a redirect URI that
            // carries the code.
            Func<string, bool> signIn = code => (bool)byRedirect.Invoke(Account, new object[] { new Uri("https://redirect.example/?code=" + code + "&state=STATE") });
            try
            {
                Stub.InUtcPlus8(() => Assert.True(signIn("frank")));
                Assert.Equal(("frank", "frank"), (Account.User.UserName, Account.User.ShowName));
                Assert.Equal("tok-frank", UserInfoConfig.Instance.token);
                // The lookup request's timestamp field must be the current Unix time.
                Assert.True(Stub.IsUnixNow(StubServer.Server.Field(Stub.Server.EasyPayRequests[lookup], "timestamp")));

                var wechatApi = AccountConfig.WeChatApiUrl;
                // WeChat calls now go to a path the server refuses, so exchanging the code fails.
                AccountConfig.WeChatApiUrl = Stub.Url + "/refused/";
                lock (Stub.Server.EasyPayRequests)
                {
                    Stub.Server.EasyPayRequests.Remove(lookup);
                }
                try
                {
                    Assert.False(signIn("grace"));
                }
                finally
                {
                    // The address is restored inside its own finally, before the outer checks run.
                    AccountConfig.WeChatApiUrl = wechatApi;
                }
                Assert.False(Stub.Server.EasyPayRequests.ContainsKey(lookup));
            }
            finally
            {
                Account.UserLogoutAsync();
            }
        }

        [Fact]
        public async Task SignOut_EverySignOutForgetsTokenAndCache()
        {
            // Two rounds show that a sign-out after signing in again still clears everything.
            for (var i = 0; i < 2; i++)
            {
                await SignIn("bob");
                Assert.True(Account.UserLogoutAsync());
                Assert.Null(Account.User);
                Assert.Equal(LoginStatus.Fail, Account.CurrentLoginStatus);
                Assert.True(string.IsNullOrEmpty(UserInfoConfig.Instance.token));
                // The cached user is removed from local data, which is why a cache-only auto
                // sign-in then fails.
                Assert.Null(LocalDataFactory.GetLocalDataByCurrentEnv().GetValue("UserInfo"));
                Assert.False(await Account.ThirdPartAutoLoginAsync(true));
                Assert.Equal(LoginStatus.Fail, Account.CurrentLoginStatus);
            }
        }

        [Fact]
        public async Task Refresh_ByLyIdThenByToken_ReadsMembershipFromTheServer()
        {
            // Listing "ly-dave" as paid makes the server return him as a member.
            Stub.Server.EasyPayPaidUsers.Add("ly-dave");
            LyUserInfo.Instance.EvritraID = "ly-dave";
            try
            {
                // With an LY id set, GetUserInfo(true) looks the user up on the LX platform.
                Assert.True(await Account.GetUserInfo(true));
                Assert.Contains("\"loginPlatform\":\"LX\"", Stub.Server.EasyPayRequests["/easypay/appPay/api/user/info/threePartiesLogin"]);
                Assert.Equal(("ly-dave", "ly-dave"), (Account.User.ShowName, Account.User.UserName));
                Assert.True(Account.User.IsVIP);
                Assert.True(Account.User.IsForeverVIP);
                Assert.Equal(LoginStatus.Suc, Account.CurrentLoginStatus);

                // The token the LX sign-in saved refreshes the same member with its per-use functions.
                Assert.True(await Account.GetUserInfo());
                Assert.Equal("ly-dave", Account.User.UserName);
                // The token refresh returns one per-use function with a use count of "10".
                Assert.Equal("10", Account.User.functions.Single()["useNumber"]);
            }
            finally
            {
                LyUserInfo.Instance.Clear();
                Account.UserLogoutAsync();
            }
        }

        [Fact]
        public async Task PriceList_AllOrByIdSortedByPrice_AndOnceDaysPrice()
        {
            Assert.True(await Account.GetAllPrivilegeItem());
            Assert.Equal(PrivilegeStatus.Suc, Account.CurrentLPrivilegeStatus);
            // The full list comes back ordered by price, with VIP types 1, 12 and 13.
            Assert.Equal(new[] { "0408", "0409", "0410" }, Account.Privileges.Select(p => p.Key));
            Assert.Equal(new int?[] { 1, 12, 13 }, Account.Privileges.Select(p => p.VIPType));

            // Asking by id returns only those items, again ordered by price; the dearest one,
            // "0365", costs 599.
            Assert.True(await Account.GetAllPrivilegeItem(new[] { "0410", "0365" }));
            Assert.Equal(new[] { "0410", "0365" }, Account.Privileges.Select(p => p.Key));
            Assert.Equal(599, Account.Privileges.Last().DigitalPrice);

            // Clearing the prices first makes the wait below see only the result of this call.
            // GetDaysOncePrice is not awaited, so that result arrives later.
            UserAccountHelper.OnceDaysPrices = null;
            UserAccountHelper.GetDaysOncePrice();
            Assert.Equal("0403", Stub.WaitFor(() => UserAccountHelper.OnceDaysPrices, "once price").Single().Key);
        }

        [Fact]
        public async Task Order_WeChatAlipayAndLy_GiveQrAndStayUnpaid()
        {
            await SignIn("erin");
            await Account.GetAllPrivilegeItem();
            // This is the year plan, with VIP type 12 and price 69.
            var year = Account.Privileges.First(p => p.Key == "0409");

            Account.SetWin32PayType(() => LoginType.Wechat);
            var wx = await Account.Purchase(year);
            Assert.True(wx.IsSuccess);
            Assert.StartsWith("weixin://", wx.SuccessMessage);
            Assert.Equal(69, wx.PayAmount);

            Account.SetWin32PayType(() => LoginType.ALI);
            var ali = await Account.Purchase(year);
            Assert.True(ali.IsSuccess);
            // An Alipay order number starts with "ali", and the success message carries it.
            Assert.StartsWith("ali", ali.PurchaseOrder);
            Assert.Contains(ali.PurchaseOrder, ali.SuccessMessage);

            Assert.Contains("qr.alipay", await Account.CreatCodeStr(year, LoginType.ALI));
            Assert.StartsWith("weixin://", Account.GetProudctFunctionCode(year, LoginType.Wechat));

            // The Alipay order is also kept in the local order file.
            var config = new LocalStorageOrderModel();
            JsonConfig.LoadConfig(ref config);
            Assert.Contains(config.OrderInfo, o => o.OrderNo == ali.PurchaseOrder);

            var (found, orders) = await Account.GetHistoricalOrders();
            Assert.True(found);
            Assert.True(orders.Count >= 4);
            // "erin" is not in EasyPayPaidUsers, so every order stays NOTPAY and she does not
            // become a member.
            Assert.All(orders, o => Assert.Equal("NOTPAY", o.state));
            Assert.True(await Account.GetUserInfo());
            Assert.False(Account.User.IsVIP);

            // On the LY platform with an LY id set, the same purchase gives an order starting with
            // "ly".
            UserAccountHelper.CurrentPlatform = DataServicesPlatform.礼品中心;
            LyUserInfo.Instance.EvritraID = "ly-erin";
            try
            {
                var ly = await Account.Purchase(year);
                Assert.True(ly.IsSuccess);
                Assert.StartsWith("ly", ly.PurchaseOrder);
                Assert.Contains(ly.PurchaseOrder, ly.SuccessMessage);
            }
            finally
            {
                UserAccountHelper.CurrentPlatform = DataServicesPlatform.Tencent;
                LyUserInfo.Instance.Clear();
            }
            Account.UserLogoutAsync();
        }

        [Fact]
        public void Coupons_LoadDownloadPickUpAndBestDiscount()
        {
            var config = CouponsConfig.GetInstance();
            Assert.Contains(config.CouponsModels, c => c.IsSave && c.ThresholdAmount == 70);

            // GetCoupons takes a price, a VIP type and an item id, matching the year plan: 69,
            // type 12, "0409".
            var personal = config.GetCoupons(69, 12, "0409");
            var campaign = (FullReductionCouponsModel)Assert.Single(personal);
            Assert.Equal(15, campaign.DiscountAmount);
            Assert.Equal(VipCouponType.CorporateVIPCoupon, Assert.Single(config.GetCoupons(599, 36, "0365")).VipCouponType);
            Assert.Equal(2, config.GetCoupons(99, 13, "0410").Count);

            var vm = new VipBaseViewModel();
            campaign.IsPickedUp = false;
            campaign.CanBePickup = true;
            // The coupon has not been picked up, so the best price stays at the full 69.
            Assert.Equal(69, vm.CaculateBestDiscountPrice(personal, 69));

            var changed = 0;
            // Setting IsPickedUp raises CouponsStatusChanged once. The flag and the counter are
            // reset afterwards, before the real pick-up.
            config.CouponsStatusChanged += () => changed++;
            campaign.IsPickedUp = true;
            Assert.Equal(1, changed);
            campaign.IsPickedUp = false;
            changed = 0;

            // Deleting the coupon file makes the wait below succeed only once this pick-up has
            // been saved.
            System.IO.File.Delete(CouponsConfig.ConfigFilePath);
            vm.PickupCoupons(campaign);
            Assert.True(campaign.IsPickedUp);
            Assert.False(campaign.CanBePickup);
            Assert.True(changed > 0);
            // A picked-up coupon is valid for 48 hours, allowing a small tolerance.
            Assert.InRange((campaign.ExpireDate - campaign.EffectiveDate).TotalHours, 47.99, 48.01);
            // The pick-up is saved (encrypted) to the coupon file by the background save.
            Stub.WaitFor(() =>
            {
                // A missing or partly written file fails to read or decrypt, and that counts as
                // not yet saved.
                try { return MD5EncryptEx.Decrypt(System.IO.File.ReadAllText(CouponsConfig.ConfigFilePath)).Contains("<IsPickedUp>true</IsPickedUp>"); }
                catch (Exception) { return false; }
            }, "the pick-up saved");
            // Once picked up, the 15 discount applies: 69 - 15 = 54. A fresh GetCoupons call
            // reports the same state.
            Assert.Equal(54, vm.CaculateBestDiscountPrice(personal, 69));
            Assert.Equal(54, vm.CaculateBestDiscountPrice(config.GetCoupons(69, 12, "0409"), 69));

            // With the default period, the expiry is two days after the effective date.
            campaign.EffectiveDate = new DateTime(2030, 1, 1);
            Assert.Equal(new DateTime(2030, 1, 3), campaign.ExpireDate);
            campaign.EffectivePeriodType = CouponsPeriod.TenHours;
            // The effective date is set again after the period changes, so the expiry is worked
            // out with the ten-hour period.
            campaign.EffectiveDate = new DateTime(2030, 1, 1);
            Assert.Equal(new DateTime(2030, 1, 1, 10, 0, 0), campaign.ExpireDate);
        }
    }
}
