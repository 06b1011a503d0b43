/*
 * Wraps the client's calls to the backend's HTTP endpoints and to the BRILEZO pay functions, using
 * one RestClient per instance plus static settings filled in by the constructor. Most public
 * methods follow one path: build a signed request model, post it as JSON, check the reply with
 * IsResponseOK, then map the payload onto AccountModel, PrivilegeModel or QRcodeModel, returning
 * null when the reply is not accepted. The static IsRelease flag, changed through
 * SetPublishStatus, decides whether each URL property gives the Release_ or the Debug_ address, so
 * it should be set before any request is made. Purchase links for the Evritra category go into a
 * static ten-minute cache keyed by account, function and category. The PopUpLy methods first
 * record the order on the backend and open the SDK pay window only when that succeeds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate.CommonModel;
using TorlaVex.ServerCommunicate.JsonModel;
using TorlaVex.ServerCommunicate.JsonModel.EvritraChannel;
using TorlaVex.ServerCommunicate.Utility;
using RestSharp;
using System.Linq;

namespace TorlaVex.ServerCommunicate
{
    /// <summary>
    /// Instance state is only the RestClient and EvritraID, while the settings are static fields
    /// shared by every instance, so constructing a second manager replaces the package name,
    /// version, merchant and app values that the first one sends.
    /// </summary>
    public class ServerCommunicateManager
    {
        #region torlavex url

        /// <summary>
        /// 微信支付AppId
        /// </summary>
        internal static string WeChatPay_APPID_Pay = "YOUR_WECHAT_PAY_APPID";

        /// <summary>
        /// Assigned from alipayAppId by the constructor and empty until a manager has been
        /// constructed.
        /// </summary>
        internal static string ALILogin_WebURL_Arg_APPID = "";
        /// <summary>
        /// Sent as packageName in every purchase and order-record body built here; each constructor
        /// call overwrites it for all instances.
        /// </summary>
        internal static string Lantanex_AUTH_PackageName = "";
        /// <summary>
        /// Assigned from appAuthSalt by the constructor, together with the package name.
        /// </summary>
        internal static string Lantanex_AUTH_Salt = "";
        /// <summary>
        /// The names the request models read: the same values as the two fields above.
        /// </summary>
        internal static string Camory_AUTH_PackageName => Lantanex_AUTH_PackageName;
        internal static string Camory_AUTH_Salt => Lantanex_AUTH_Salt;

        #region Request Url

        /// <summary>
        /// 创建支付订单
        /// </summary>
        public static string Debug_CreatePaymentUrl = "https://testpay.appservice.example/appPay/api/evritra/order/trade";
        /// <summary>
        /// Order-record endpoint used by SendLyPayInfoToTorlaVex before the SDK pay window opens,
        /// unlike the trade endpoint, whose reply carries a trade number and URL.
        /// </summary>
        public static string Debug_CreatePaymentUrl2 = "https://testpay.appservice.example/appPay/api/evritra/order/uploadOrder";
        /// <summary>
        /// Reaches the SDK as the payNotify value of every PopUpLy request, through the
        /// PayCallbackUrl2 property.
        /// </summary>
        public static string Debug_PayCallbackUrl2 = "https://testpay.appservice.example/appPay/api/evritra/order/payCallback";
        public static string Debug_Lantanex_GetWeChatPayLink_URL = "https://testpay.appservice.example/appPay/api/weixin/order/getQrCode";
        public static string Debug_Lantanex_GetALIPayddLink_URL = "https://testpay.appservice.example/appPay/api/alipay/order/getQrCode";
        /// <summary>
        /// One endpoint serves the WeChat, ALI, device and Evritra account lookups; only the request
        /// model built by the matching CommonJsonModel factory differs between them.
        /// </summary>
        public static string Debug_Lantanex_GetUserInfo_URL = "https://testpay.appservice.example/appPay/api/user/info/threePartiesLogin";
        public static string Debug_Lantanex_GetPrice_URL = "https://testpay.appservice.example/appPay/api/pay/price/getPrice";
        public static string Debug_Lantanex_GetWeChatPassCheck_URL = "https://testpay.appservice.example/appPay/api/weixin/common/getPassCheck";
        public static string Debug_Lantanex_GetAlipayPassCheck_URL = "https://testpay.appservice.example/appPay/api/alipay/common/getPassCheck";
        /// <summary>
        /// The OSS key address is on a separate host, and its property is static because
        /// GetOssAccessSecretKey is static and has no instance.
        /// </summary>
        public static string Debug_Lantanex_GetOssAccessSecretKey_URL = "https://test-appother.appservice.example/appOther/api/oss/secretKey";
        public static string Debug_Lantanex_ReduceUseCount_URL = "https://testpay.appservice.example/appPay/api/user/info/reduceUseNumber";
        public static string Debug_Lantanex_EvritraVipSyncCondition_URL = "https://testpay.appservice.example/appPay/api/user/info/evritraVipSyncCondition";
        public static string Debug_Lantanex_EvritraVipSync_URL = "https://testpay.appservice.example/appPay/api/user/info/evritraVipSync";
        /// <summary>
        /// Read only through the static Lantanex_UploadOrder_Url property that UploadOrder uses.
        /// </summary>
        public static string Debug_Lantanex_UploadOrder_Url = "https://testpay.appservice.example/appPay/api/joint360/order/uploadOrder";
        /// <summary>
        /// The Release_ constants mirror the Debug_ set path for path; a new endpoint needs both
        /// constants and a property that switches on IsRelease, or one build will post to the wrong
        /// host.
        /// </summary>
        public static string Release_CreatePaymentUrl = "https://pay.appservice.example/appPay/api/evritra/order/trade";
        public static string Release_CreatePaymentUrl2 = "https://pay.appservice.example/appPay/api/evritra/order/uploadOrder";
        public static string Release_PayCallbackUrl2 = "https://pay.appservice.example/appPay/api/evritra/order/payCallback";
        public static string Release_Lantanex_GetWeChatPayLink_URL = "https://pay.appservice.example/appPay/api/weixin/order/getQrCode";
        public static string Release_Lantanex_GetALIPayddLink_URL = "https://pay.appservice.example/appPay/api/alipay/order/getQrCode";
        public static string Release_Lantanex_GetUserInfo_URL = "https://pay.appservice.example/appPay/api/user/info/threePartiesLogin";
        public static string Release_Lantanex_GetPrice_URL = "https://pay.appservice.example/appPay/api/pay/price/getPrice";
        public static string Release_Lantanex_GetWeChatPassCheck_URL = "https://pay.appservice.example/appPay/api/weixin/common/getPassCheck";
        public static string Release_Lantanex_GetAlipayPassCheck_URL = "https://pay.appservice.example/appPay/api/alipay/common/getPassCheck";
        public static string Release_Lantanex_GetOssAccessSecretKey_URL = "https://appother.appservice.example/appOther/api/oss/secretKey";
        public static string Release_Lantanex_ReduceUseCount_URL = "https://pay.appservice.example/appPay/api/user/info/reduceUseNumber";
        public static string Release_Lantanex_EvritraVipSyncCondition_URL = "https://pay.appservice.example/appPay/api/user/info/evritraVipSyncCondition";
        public static string Release_Lantanex_EvritraVipSync_URL = "https://pay.appservice.example/appPay/api/user/info/evritraVipSync";
        public static string Release_Lantanex_UploadOrder_Url = "https://pay.appservice.example/appPay/api/joint360/order/uploadOrder";
        /// <summary>
        /// Every URL property below follows one rule: IsRelease true gives the Release_ constant,
        /// false gives the Debug_ one. IsRelease starts true, so a new manager talks to the release
        /// hosts until SetPublishStatus(false) is called.
        /// </summary>
        internal string CreatePaymentUrl
        {
            get
            {
                if (IsRelease)
                    return Release_CreatePaymentUrl;
                else
                    return Debug_CreatePaymentUrl;
            }
        }

        /// <summary>
        /// Read by SendLyPayInfoToTorlaVex, which all three PopUpLy methods call first.
        /// </summary>
        internal string CreatePaymentUrl2
        {
            get
            {
                if (IsRelease)
                    return Release_CreatePaymentUrl2;
                else
                    return Debug_CreatePaymentUrl2;
            }
        }

        /// <summary>
        /// Put into the sendData payload of all three PopUpLy methods as payNotify.
        /// </summary>
        internal string PayCallbackUrl2
        {
            get
            {
                if (IsRelease)
                    return Release_PayCallbackUrl2;
                else
                    return Debug_PayCallbackUrl2;
            }
        }
        /// <summary>
        /// Picked by both TorlavexAccount purchase methods when the category is not ALI.
        /// </summary>
        internal string Lantanex_GetWeChatPayLink_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetWeChatPayLink_URL;
                else
                    return Debug_Lantanex_GetWeChatPayLink_URL;
            }
        }
        /// <summary>
        /// Picked by both TorlavexAccount purchase methods when the category is ALI.
        /// </summary>
        internal string Lantanex_GetALIPayddLink_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetALIPayddLink_URL;
                else
                    return Debug_Lantanex_GetALIPayddLink_URL;
            }
        }
        /// <summary>
        /// Shared by all four account lookup methods.
        /// </summary>
        internal string Lantanex_GetUserInfo_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetUserInfo_URL;
                else
                    return Debug_Lantanex_GetUserInfo_URL;
            }

        }
        /// <summary>
        /// Used only by GetPrivileges.
        /// </summary>
        internal string Lantanex_GetPrice_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetPrice_URL;
                else
                    return Debug_Lantanex_GetPrice_URL;
            }
        }
        /// <summary>
        /// Used by GetCheckPass for the WeChat category.
        /// </summary>
        internal string Lantanex_GetWeChatPassCheck_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetWeChatPassCheck_URL;
                else
                    return Debug_Lantanex_GetWeChatPassCheck_URL;
            }
        }
        /// <summary>
        /// Used by GetCheckPass for the ALI category.
        /// </summary>
        internal string Lantanex_GetAlipayPassCheck_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetAlipayPassCheck_URL;
                else
                    return Debug_Lantanex_GetAlipayPassCheck_URL;
            }
        }
        /// <summary>
        /// Static, so it reads the static IsRelease directly and can be used without a manager
        /// instance.
        /// </summary>
        internal static string Lantanex_GetOssAccessSecretKey_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_GetOssAccessSecretKey_URL;
                else
                    return Debug_Lantanex_GetOssAccessSecretKey_URL;
            }
        }
        /// <summary>
        /// Used only by ReduceUseCount.
        /// </summary>
        internal string Lantanex_ReduceUseCount_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_ReduceUseCount_URL;
                else
                    return Debug_Lantanex_ReduceUseCount_URL;
            }
        }
        /// <summary>
        /// Static for the same reason as the OSS key address: EvritraVipSyncCondition has no
        /// instance.
        /// </summary>
        internal static string Lantanex_EvritraVipSyncCondition_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_EvritraVipSyncCondition_URL;
                else
                    return Debug_Lantanex_EvritraVipSyncCondition_URL;
            }
        }
        /// <summary>
        /// Used by the static EvritraVipSync.
        /// </summary>
        internal static string Lantanex_EvritraVipSync_URL
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_EvritraVipSync_URL;
                else
                    return Debug_Lantanex_EvritraVipSync_URL;
            }
        }
        /// <summary>
        /// Used by UploadOrder; it still follows the shared IsRelease flag like the instance
        /// properties.
        /// </summary>
        internal static string Lantanex_UploadOrder_Url
        {
            get
            {
                if (IsRelease)
                    return Release_Lantanex_UploadOrder_Url;
                else
                    return Debug_Lantanex_UploadOrder_Url;
            }
        }
        #endregion


        /// <summary>
        /// 查询微信支付结果URL
        /// </summary>
        public static string QueryWeChatTradeUrl = "https://api.mch.weixin.qq.com/pay/orderquery";

        #endregion

        #region evritra constant

        /// <summary>
        /// Token exchange address for GetEvritraAccountByToken; it has no Debug_ twin and ignores
        /// IsRelease.
        /// </summary>
        public static string EvritraIDUri = "https://cloud-rest.lenovomm.com/cloud-intermodal-core/api/v1/oauth/token";

        #endregion

        #region qrcode cache
        /// <summary>
        /// Each entry is (accountId, functionId, category, time stored, QR model). GetFromCache
        /// treats entries ten or more minutes old as stale, and SetCache keeps at most one entry
        /// per key triple. The list is static and is read and changed without locking, so every
        /// manager instance shares the same entries.
        /// </summary>
        private static List<Tuple<string, string, AccountCategory, DateTime, QRcodeModel>> qrModelCache = new List<Tuple<string, string, AccountCategory, DateTime, QRcodeModel>>();

        #endregion

        #region api interface impl

        /// <summary>
        /// Set by GetEvritraAccountByToken from the token exchange reply and copied into LoginId by
        /// ReduceUseCount; it stays empty until a token login succeeds on this instance.
        /// </summary>
        public string EvritraID = "";

        /// <summary>
        /// MchId and AppId are parsed with long.Parse whenever a PopUpLy payload is built, so they
        /// must be numeric strings or those methods throw FormatException after the order has
        /// already been recorded.
        /// </summary>
        public static string MchId = "";
        public static string AppId = "";
        /// <summary>
        /// Passed as the key argument to each BRILEZO pay call.
        /// </summary>
        public static string EvritraKey = "";
        /// <summary>
        /// Shared by the instance methods; the static methods create their own RestClient, which
        /// does not have this 10-second timeout.
        /// </summary>
        private RestClient restClient;
        /// <summary>
        /// Sent as ver in the purchase and order-record bodies.
        /// </summary>
        internal static string VersionCode = "";

        /// <summary>
        /// Static, so a SetPublishStatus call on any instance switches every instance and the
        /// static URL properties together.
        /// </summary>
        private static bool IsRelease = true;
        /// <summary>
        /// Stores each argument in a static field, so the values from the last constructor call
        /// apply to all instances. The client gets a 10,000 ms timeout, and ThrowOnAnyError false
        /// makes transport failures come back as unsuccessful responses rather than exceptions.
        /// </summary>
        public ServerCommunicateManager(string alipayAppId, string appPackageName, string appAuthSalt, string evritraMchId, string evritraAppId, string evritraPrivateKey, string versionCode)
        {
            restClient = new RestClient()
            {
                Timeout = 10_000,
                ThrowOnAnyError = false
            };
            ALILogin_WebURL_Arg_APPID = alipayAppId;
            Lantanex_AUTH_PackageName = appPackageName;
            Lantanex_AUTH_Salt = appAuthSalt;
            VersionCode = versionCode;
            MchId = evritraMchId;
            AppId = evritraAppId;
            EvritraKey = evritraPrivateKey;
        }

        /// <summary>
        /// Changes which host every URL property returns from then on, for all instances at once.
        /// </summary>
        public void SetPublishStatus(bool isRelease)
        {
            IsRelease = isRelease;
        }

        /// <summary>
        /// Get account
        /// </summary>
        /// <param name="accountId"> openid or unionid </param>
        /// <param name="category"></param>
        /// <returns></returns>
        public AccountModel GetTorlavexAccountById(string accountId, AccountCategory category)
        {
            // A null or empty accountId throws ArgumentNullException and a category other than
            // WeChat or ALI throws ArgumentException, while a reply that IsResponseOK does not
            // accept returns null, so callers must handle both the exceptions and null.
            if (!string.IsNullOrEmpty(accountId))
            {
                // Evritra ids and device ids go through GetEvritraAccountById and
                // GetTorlavexAccountByDeviceId instead.
                if (category == AccountCategory.WeChat || category == AccountCategory.ALI)
                {
                    // ALI gets the ALI user-info model and WeChat gets the WeChat one; the model
                    // decides how the backend reads accountId.
                    CommonJsonModel jsonModel = category == AccountCategory.ALI ?
                        CommonJsonModel.GetALIUserInfoModel(accountId) :
                        CommonJsonModel.GetWechatUserInfoModel(accountId);

                    var restRequest = new RestRequest(Lantanex_GetUserInfo_URL);
                    restRequest.AddJsonBody(jsonModel);
                    var response = restClient.Post<AccountMsgJsonModel>(restRequest);

                    // Passing IsResponseOK means HTTP 200, no exception, a deserialised body and a
                    // succ value that parses as true, so response.Data is non-null inside this
                    // branch.
                    if (IsResponseOK<AccountMsgJsonModel>(response))
                    {
                        AccountModel accountModel = new AccountModel();
                        accountModel.IsVip = response.Data.data.isR;
                        accountModel.LoginId = accountId;
                        // If timeExpire is empty or cannot be parsed, TryParse leaves dt at
                        // DateTime.MinValue, so Expired becomes MinValue instead of raising an
                        // error.
                        DateTime.TryParse(response.Data.data.timeExpire, out DateTime dt);
                        accountModel.Token = response.Data.data.accessToken;
                        accountModel.Expired = dt;
                        accountModel.Id = response.Data.data.userId;
                        // When the reply has no functions list, Functions is left unassigned
                        // rather than set to an empty array.
                        if (response.Data.data.functions != null)
                        {
                            // Maps each server function to a Function one to one, keeping the
                            // server's order.
                            accountModel.Functions = response.Data.data.functions.Select(v => new Function()
                            {
                                DateExpired = v.timeExpired,
                                FunctionId = v.functionId,
                                UseNumber = v.useNumber,
                                PurchaseType = v.purchaseType,
                                TimeStart = v.timeStart
                            }).ToArray();
                        }
                        return accountModel;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    throw new ArgumentException($"invalid account category ");
                }
            }
            else
            {
                throw new ArgumentNullException("account id can't be null ");
            }
        }

        /// <summary>
        /// Uses the same endpoint and mapping as GetTorlavexAccountById, keyed by device id through
        /// GetDeviceUserInfoModel; a reply that IsResponseOK does not accept returns null.
        /// </summary>
        public AccountModel GetTorlavexAccountByDeviceId(string deviceId)
        {
            // A null or empty deviceId throws ArgumentNullException before any request is sent.
            if (!string.IsNullOrEmpty(deviceId))
            {
                CommonJsonModel jsonModel = CommonJsonModel.GetDeviceUserInfoModel(deviceId);
                var restRequest = new RestRequest(Lantanex_GetUserInfo_URL);
                restRequest.AddJsonBody(jsonModel);
                var response = restClient.Post<AccountMsgJsonModel>(restRequest);

                if (IsResponseOK<AccountMsgJsonModel>(response))
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.IsVip = response.Data.data.isR;
                    accountModel.LoginId = deviceId;
                    DateTime.TryParse(response.Data.data.timeExpire, out DateTime dt);
                    accountModel.Token = response.Data.data.accessToken;
                    accountModel.Expired = dt;
                    accountModel.Id = response.Data.data.userId;
                    if (response.Data.data.functions != null)
                    {
                        accountModel.Functions = response.Data.data.functions.Select(v => new Function()
                        {
                            DateExpired = v.timeExpired,
                            FunctionId = v.functionId,
                            UseNumber = v.useNumber,
                            PurchaseType = v.purchaseType,
                            TimeStart = v.timeStart
                        }).ToArray();
                    }
                    return accountModel;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new ArgumentNullException("account id can't be null ");
            }
        }

        /// <summary>
        /// Get Evritra account
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public AccountModel GetEvritraAccountByToken(string token)
        {
            // Logs in in two steps: the token is exchanged at EvritraIDUri for an id, then that id
            // is looked up on the backend. A failure at either step returns null.
            var restRequest = new RestRequest(EvritraIDUri, Method.POST, DataFormat.Json);
            restRequest.AddHeader("token", token);
            // The token and a fixed realm travel as headers, while the body carries only the
            // signed LoginBaseJsonModel.
            restRequest.AddHeader("realm", "pcapp.lenovomm.com");

            // Serialises the model to JSON and reads it back into a SortedDictionary, so SignGen
            // sees the fields in key order. The sign is computed from the fields as they are
            // before sign is assigned and is then set on the same object that becomes the body.
            LoginBaseJsonModel objJsonModel = new LoginBaseJsonModel();
            // from json to utf-8 dictionary
            var data = JsonConvert.DeserializeObject<SortedDictionary<string, string>>(JsonConvert.SerializeObject(objJsonModel));
            // generate my sign
            objJsonModel.sign = SignGen.CreateRequestMySign(data);

            restRequest.AddJsonBody(objJsonModel);

            var loginResponse = restClient.Post<LoginResponseJsonModel>(restRequest);
            // For the token step only IsSuccessful is checked; the lookup step below uses
            // IsResponseOK.
            if (loginResponse.IsSuccessful)
            {
                // Kept on the instance, so later ReduceUseCount calls report this id as LoginId.
                EvritraID = loginResponse.Data.data;
                // request user info
                CommonJsonModel jsonModel = CommonJsonModel.GetEvritraUserInfoModel(EvritraID);
                var restRequestget = new RestRequest(Lantanex_GetUserInfo_URL, Method.POST, DataFormat.Json);
                restRequestget.AddJsonBody(jsonModel);
                var responseget = restClient.Post<AccountMsgJsonModel>(restRequestget);

                // LoginId is the id returned by the token exchange, while Id is the backend's
                // userId.
                if (IsResponseOK<AccountMsgJsonModel>(responseget))
                {
                    AccountModel accountModel = new AccountModel();
                    accountModel.IsVip = responseget.Data.data.isR;
                    accountModel.LoginId = EvritraID;
                    DateTime.TryParse(responseget.Data.data.timeExpire, out DateTime dt);
                    accountModel.Expired = dt;
                    accountModel.Id = responseget.Data.data.userId;
                    accountModel.Token = responseget.Data.data.accessToken;
                    if (responseget.Data.data.functions != null)
                    {
                        accountModel.Functions = responseget.Data.data.functions.Select(v => new Function()
                        {
                            DateExpired = v.timeExpired,
                            FunctionId = v.functionId,
                            UseNumber = v.useNumber,
                            PurchaseType = v.purchaseType,
                            TimeStart = v.timeStart
                        }).ToArray();
                    }
                    return accountModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up an id the caller already has, with no token exchange. Id is set to the passed
        /// accountId instead of the userId in the reply, and failure returns null.
        /// </summary>
        public AccountModel GetEvritraAccountById(string accountId)
        {
            // request user info
            CommonJsonModel jsonModel = CommonJsonModel.GetEvritraUserInfoModel(accountId);
            var restRequestget = new RestRequest(Lantanex_GetUserInfo_URL, Method.POST, DataFormat.Json);
            restRequestget.AddJsonBody(jsonModel);
            var responseget = restClient.Post<AccountMsgJsonModel>(restRequestget);

            if (IsResponseOK<AccountMsgJsonModel>(responseget))
            {
                AccountModel accountModel = new AccountModel();
                accountModel.IsVip = responseget.Data.data.isR;
                accountModel.LoginId = accountId;
                accountModel.Token = responseget.Data.data.accessToken;
                DateTime.TryParse(responseget.Data.data.timeExpire, out DateTime dt);
                accountModel.Expired = dt;
                accountModel.Id = accountId;
                if (responseget.Data.data.functions != null)
                {
                    accountModel.Functions = responseget.Data.data.functions.Select(v => new Function()
                    {
                        DateExpired = v.timeExpired,
                        FunctionId = v.functionId,
                        UseNumber = v.useNumber,
                        PurchaseType = v.purchaseType,
                        TimeStart = v.timeStart
                    }).ToArray();
                }
                return accountModel;
            }
            return null;
        }

        /// <summary>
        /// Sends all priceIDs in one request. An accepted reply gives one PrivilegeModel per server
        /// item in server order; anything else returns null.
        /// </summary>
        public PrivilegeModel[] GetPrivileges(params string[] priceIDs)
        {
            CommonJsonModel jsonModel = CommonJsonModel.GetPriceItemModel(priceIDs);
            var restRequest = new RestRequest(Lantanex_GetPrice_URL, Method.POST, DataFormat.Json);
            restRequest.AddJsonBody(jsonModel);
            var response = restClient.Post<PrivilegeMsgJsonModel>(restRequest);

            if (IsResponseOK<PrivilegeMsgJsonModel>(response))
            {
                // The discounted price is price times discount, so discount is a multiplier and
                // not an amount off: a price of 30 with a discount of 0.8 gives a discounted
                // amount of 24.
                var privileges = from v in response.Data.data
                          select new PrivilegeModel
                          {
                              // Unit is always CNY and both formatted prices carry a ￥ prefix;
                              // Category comes from buyCount converted to a string and passed to
                              // PrivilegeCategoryHelper.
                              OriginalPrice = v.price,
                              Description = v.subject,
                              FunctionId = v.functionId,
                              Discount = v.discount,
                              FormatterPrice = "￥" + v.price.ToString(),
                              FormatterDiscountPrice = "￥" + (v.price * v.discount).ToString(),
                              PurchaseType = v.purchasingType,
                              Unit = "CNY",
                              Category = PrivilegeCategoryHelper.ToPrivilegeCategory(v.buyCount.ToString())
                          };

                // ToArray runs the query here, once, so the returned array no longer depends on
                // the response object.
                return privileges.ToArray();

            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Purchase Evritra account, WeChat or AliPay service
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public QRcodeModel PurchaseEvritraAccount(string accountId, string token, string functionId, double price, string prices, string title, int viptype, string time)
        {
            // A cached model younger than ten minutes for the same account, function and Evritra
            // category is returned without contacting the server, so repeated calls reuse one
            // trade. The key holds only those three values, so the cached model is returned
            // whatever token, price or title is passed.
            var cachedModel = GetFromCache(accountId, functionId, AccountCategory.Evritra);
            if (cachedModel != null)
                return cachedModel;
            RestRequest restRequest = new RestRequest(CreatePaymentUrl);

            // partnerOrder is the local time as 17 digits of yyyyMMddHHmmssfff followed by a
            // number from 1000 to 9998, because the upper bound of Random.Next is exclusive, which
            // gives a 21-character order number.
            var data = new PurchaseRequestJsonModel()
            {
                userId = accountId,
                token = token,
                functionId = functionId,
                packageName = ServerCommunicateManager.Lantanex_AUTH_PackageName,
                partnerOrder = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999),
                productName = title,
                productDesc = title,
                vipLength = viptype,
                price = price,
                prices = prices.ToString(),
                installDate = time,
                ver = ServerCommunicateManager.VersionCode,
            };
            restRequest.AddJsonBody(data);
            var response = restClient.Post<PurchaseResponseJsonModel>(restRequest);
            // Success needs a 2xx reply, a parsed body and succ equal to the exact string True.
            // The comparison is case-sensitive, unlike the bool.TryParse used in IsResponseOK.
            if(response.IsSuccessful && response.Data != null && response.Data.succ == "True")
            {
                string tradeNo = response.Data.data.tradeNo; 

                // Price is kept in hundredths, converted through decimal so 19.9 is stored as
                // 1990. CheckPass stays null because the Evritra flow does not use a pass
                // check.
                QRcodeModel qRcodeModel = new QRcodeModel(AccountCategory.Evritra, true)
                {
                    QRcode = response.Data.data.tradeUrl,
                    CheckPass = null,
                    TradeNo = tradeNo,
                    Price = (int)((decimal)price * 100)
                };
                // Stored only after success and replacing any older entry for this key, so a
                // failed call leaves the cache as it was.
                SetCache(accountId, functionId, AccountCategory.Evritra, qRcodeModel);
                return qRcodeModel;
            }
            return null;

        }

        /// <summary>
        /// Purchase Evritra account, WeChat or AliPay service
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public QRcodeModel PurchaseEvritraAccountWithLogin(string accountId, string functionId, double price, string prices, string title, int viptype, string time)
        {
            //查询当前缓存
            var cachedModel = GetFromCache(accountId, functionId, AccountCategory.Evritra);
            // Uses the same cache key and request as PurchaseEvritraAccount, but sends a fixed
            // token string instead of a caller's token.
            if (cachedModel != null)
                return cachedModel;
            RestRequest restRequest = new RestRequest(CreatePaymentUrl);

            var data = new PurchaseRequestJsonModel()
            {
                userId = accountId,
                token = "AAA",
                functionId = functionId,
                packageName = ServerCommunicateManager.Lantanex_AUTH_PackageName,
                partnerOrder = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999),
                productName = title,
                productDesc = title,
                vipLength = viptype,
                price = price,
                prices = prices.ToString(),
                installDate = time,
                ver = ServerCommunicateManager.VersionCode,
            };
            restRequest.AddJsonBody(data);
            var response = restClient.Post<PurchaseResponseJsonModel>(restRequest);
            // As in PurchaseEvritraAccount, a 2xx reply with a parsed body and succ True builds and
            // caches the model.
            if (response.IsSuccessful && response.Data != null && response.Data.succ == "True")
            {
                string tradeNo = response.Data.data.tradeNo;

                QRcodeModel qRcodeModel = new QRcodeModel(AccountCategory.Evritra, true)
                {
                    QRcode = response.Data.data.tradeUrl,
                    CheckPass = null,
                    TradeNo = tradeNo,
                    Price = (int)((decimal)price * 100)
                };
                //存储到缓存中
                SetCache(accountId, functionId, AccountCategory.Evritra, qRcodeModel);
                return qRcodeModel;
            }
            return null;
        }

        // sale torlavex by function service purchase
        public QRcodeModel PurchaseTorlavexAccount(string accountId, double price, string title, int vipType, string time, AccountCategory category)
        {
            // Only WeChat and ALI are accepted, and any other category throws ArgumentException.
            // No cache is used, so every call asks the server for a new QR code and trade.
            if (category == AccountCategory.WeChat || category == AccountCategory.ALI)
            {
                // price.ToString() formats the price with the current culture's number format
                // before it goes into the request model.
                var jsonmodel = CommonJsonModel.GetPayQRCodeModel(accountId, price.ToString(), title, vipType);
                var linkurl = category == AccountCategory.ALI ?
                    Lantanex_GetALIPayddLink_URL : Lantanex_GetWeChatPayLink_URL;

                // alipay need specify the body param.
                jsonmodel.attach = time;
                if (category == AccountCategory.ALI)
                {
                    jsonmodel.body = time;
                }

                // A rejected reply returns null, and then no pass check is requested.
                var restRequest = new RestRequest(linkurl, Method.POST, DataFormat.Json);
                restRequest.AddJsonBody(jsonmodel);
                var response = restClient.Post<PurchaseMsgJsonModel>(restRequest);
                if (IsResponseOK<PurchaseMsgJsonModel>(response))
                {
                    var qrModel = new QRcodeModel(category, false);
                    // The reply may carry code_url or qr_code, and outTradeId or out_trade_no;
                    // each line takes the first non-null value of its pair.
                    qrModel.QRcode = response.Data.data.code_url != null ? response.Data.data.code_url : response.Data.data.qr_code;
                    qrModel.TradeNo = response.Data.data.outTradeId != null ? response.Data.data.outTradeId : response.Data.data.out_trade_no;
                    // A second request fetches the pass-check string for this trade. If that
                    // request fails, CheckPass is null but the QR model is still returned.
                    string passCheck = GetCheckPass(accountId, qrModel.TradeNo, category);
                    qrModel.CheckPass = passCheck;
                    // Price in hundredths: 19.9 becomes 1990.
                    qrModel.Price = (int)((decimal)price * 100);
                    return qrModel;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new ArgumentException($"invalid account category ");
            }
        }

        // sale torlavex by function service purchase
        public QRcodeModel PurchaseTimeTorlavexAccount(string functionId,string userId,double price, string title, int vipType, string time, AccountCategory category)
        {
            // Follows the same flow as PurchaseTorlavexAccount, but the request model also names
            // functionId, and the pass check is requested for userId.
            if (category == AccountCategory.WeChat || category == AccountCategory.ALI)
            {
                var jsonmodel = CommonJsonModel.GetPayQRCodeModelFunction(functionId,userId,price.ToString(), title, vipType);
                var linkurl = category == AccountCategory.ALI ?
                    Lantanex_GetALIPayddLink_URL : Lantanex_GetWeChatPayLink_URL;

                // alipay need specify the body param.
                jsonmodel.attach = time;
                if (category == AccountCategory.ALI)
                {
                    jsonmodel.body = time;
                }

                var restRequest = new RestRequest(linkurl, Method.POST, DataFormat.Json);
                restRequest.AddJsonBody(jsonmodel);
                var response = restClient.Post<PurchaseMsgJsonModel>(restRequest);
                if (IsResponseOK<PurchaseMsgJsonModel>(response))
                {
                    var qrModel = new QRcodeModel(category, false);
                    // The same first-non-null choice as in PurchaseTorlavexAccount applies to the
                    // QR text and the trade number.
                    qrModel.QRcode = response.Data.data.code_url != null ? response.Data.data.code_url : response.Data.data.qr_code;
                    qrModel.TradeNo = response.Data.data.outTradeId != null ? response.Data.data.outTradeId : response.Data.data.out_trade_no;
                    string passCheck = GetCheckPass(userId, qrModel.TradeNo, category);
                    qrModel.CheckPass = passCheck;
                    qrModel.Price = (int)((decimal)price * 100);
                    return qrModel;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                throw new ArgumentException($"invalid account category ");
            }
        }

        /// <summary>
        /// Walks the entries that match the key, oldest first. The first one under ten minutes old
        /// is returned, and stale ones met before it are removed from the shared list; because
        /// SetCache keeps one entry per key, there is at most one match. For example, an entry
        /// stored 9 minutes 59 seconds ago is returned, while one stored exactly 10 minutes ago is
        /// removed and null is returned.
        /// </summary>
        private QRcodeModel GetFromCache(string accountId, string functionId, AccountCategory accountCategory)
        {
            var itemSet = qrModelCache.Where(v => v.Item1 == accountId && v.Item2 == functionId && v.Item3 == accountCategory).ToList();
            // Iterates a ToList snapshot, so removing from qrModelCache inside the loop does not
            // break the enumeration.
            foreach (var item in itemSet)
            {
                if ((DateTime.Now - item.Item4).TotalMinutes < 10)
                {
                    return item.Item5;
                }
                else
                {
                    qrModelCache.Remove(item);
                }
            }
            return null;
        }

        /// <summary>
        /// Removes every entry with the same key before adding, so the list holds at most one entry
        /// per account, function and category, stamped with the current local time. Stale entries
        /// under other keys stay until GetFromCache meets them.
        /// </summary>
        private void SetCache(string accountId, string functionId, AccountCategory accountCategory, QRcodeModel qRcodeModel)
        {
            var itemSet = qrModelCache.Where(v => v.Item1 == accountId && v.Item2 == functionId && v.Item3 == accountCategory).ToList();
            foreach (var item in itemSet)
            {
                qrModelCache.Remove(item);
            }
            qrModelCache.Add(new Tuple<string, string, AccountCategory, DateTime, QRcodeModel>(accountId, functionId, accountCategory, DateTime.Now, qRcodeModel));
        }

        /// <summary>
        /// Turns the signed base model into a JObject and adds token, functionId and purchasingType
        /// "times", so the body is the base fields plus these three. JObject.Add throws if the base
        /// already has a property with one of those names. The reply is mapped like an account
        /// lookup.
        /// </summary>
        public AccountModel ReduceUseCount(string functionId, string token)
        {
            CommonJsonModel jsonModel = CommonJsonModel.GetUseCountModel(token);
            var restRequest = new RestRequest(Lantanex_ReduceUseCount_URL, DataFormat.Json);
            var jsonBody = JObject.FromObject(jsonModel);
            jsonBody.Add("token", token);
            jsonBody.Add("functionId", functionId);
            jsonBody.Add("purchasingType", "times");

            // The body goes in as ready-made JSON text through AddBody, and the request's
            // DataFormat.Json tells RestSharp how to send it.
            restRequest.AddBody(jsonBody.ToString());

            var response = restClient.Post<AccountMsgJsonModel>(restRequest);

            if (IsResponseOK<AccountMsgJsonModel>(response))
            {
                AccountModel accountModel = new AccountModel();
                accountModel.IsVip = response.Data.data.isR;
                // LoginId comes from this instance's EvritraID and not from the reply, so it is
                // empty unless GetEvritraAccountByToken succeeded on this instance.
                accountModel.LoginId = EvritraID;
                DateTime.TryParse(response.Data.data.timeExpire, out DateTime dt);
                accountModel.Expired = dt;
                accountModel.Id = response.Data.data.userId;
                accountModel.Token = response.Data.data.accessToken;
                if (response.Data.data.functions != null)
                {
                    accountModel.Functions = response.Data.data.functions.Select(v => new Function()
                    {
                        DateExpired = v.timeExpired,
                        FunctionId = v.functionId,
                        UseNumber = v.useNumber,
                        PurchaseType = v.purchaseType,
                        TimeStart = v.timeStart
                    }).ToArray();
                }
                return accountModel;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes the price in hundredths: price 1990 is sent as totalAmount 19.9. The signing
        /// fields come from a fresh CommonJsonModel. appVer is null when that model has no head.
        /// body joins the two times with a dash, giving "yyyy-MM-dd HH:mm:ss-yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public bool UploadOrder(string accountId, string orderId, double price, string vipType, string subject, DateTime installDateTime, DateTime updateDateTime)
        {

            var jsonModel = new CommonJsonModel();
            var post = new
            {
                packageName = jsonModel.packageName,
                sign = jsonModel.sign,
                noncestr = jsonModel.noncestr,
                timestamp = jsonModel.timestamp.ToString(),
                userId = accountId,
                outTradeNo = orderId,
                purchasingType = "subscribe",
                subject = subject,
                vipLength = vipType,
                totalAmount = price / 100.0,
                appVer = jsonModel.head?.versioncode,
                body = installDateTime.ToString("yyyy-MM-dd HH:mm:ss") + "-" + updateDateTime.ToString("yyyy-MM-dd HH:mm:ss")
            };
            var restRequest = new RestRequest(Lantanex_UploadOrder_Url, DataFormat.Json);
            restRequest.AddJsonBody(post);

            var response = restClient.Post<PassCheckMsgJsonModel>(restRequest);
            // Success needs HTTP 200, a parsed body and succ true.
            return IsResponseOK<PassCheckMsgJsonModel>(response);
        }
        /// <summary>
        /// Requests a signature for the trade and returns a channel-specific string made from the
        /// model's signParams plus the sign the server returns in msg: XML for WeChat, a key=value
        /// query string for ALI. It returns null for other categories or when the request fails.
        /// </summary>
        public string GetCheckPass(string accountId, string tradeNo, AccountCategory category)
        {
            if (category == AccountCategory.WeChat)
            {
                var restRequest = new RestRequest(Lantanex_GetWeChatPassCheck_URL);
                IDictionary<string, object> jsonModelResult = PassCheckJsonModel.GetWeChatPassCheckModel(accountId, tradeNo);
                restRequest.AddJsonBody(jsonModelResult);

                var response = restClient.Post<PassCheckMsgJsonModel>(restRequest);
                if (response.IsSuccessful && response.Data != null)
                {
                    // signParams is handled dynamically, so sign is set on whatever object the
                    // model holds there; DeserializeXNode then wraps the JSON under a root element
                    // named xml.
                    dynamic signParams = jsonModelResult["signParams"];
                    signParams.sign = response.Data.msg;
                    string stringData = JsonConvert.SerializeObject(signParams);
                    //2.parse to xml
                    dynamic xmlData = JsonConvert.DeserializeXNode(stringData, "xml");
                    //3.finish
                    return xmlData.ToString();
                }
            }
            else if (category == AccountCategory.ALI)
            {
                var restRequest = new RestRequest(Lantanex_GetAlipayPassCheck_URL);
                IDictionary<string, object> jsonModelResult = PassCheckJsonModel.GetAlipayPassCheckModel(accountId, tradeNo);
                restRequest.AddJsonBody(jsonModelResult);

                var response = restClient.Post<PassCheckMsgJsonModel>(restRequest);
                if (response.IsSuccessful && response.Data != null)
                {
                    // Here signParams must be an IDictionary<string, object>, and Add throws if it
                    // already holds a sign key. The sign and the JSON text of biz_content are
                    // URI-escaped, while the other values are joined unescaped.
                    var signParams = (IDictionary<string, object>)jsonModelResult["signParams"];
                    signParams.Add("sign", Uri.EscapeDataString(response.Data.msg));
                    string bizContent = JsonConvert.SerializeObject(signParams["biz_content"]);

                    signParams["biz_content"] = Uri.EscapeDataString(bizContent);
                    // ConnectKeyValues skips null values and joins the rest in the dictionary's
                    // enumeration order.
                    var qrcodestring = ConnectKeyValues(signParams);
                    return qrcodestring;
                }
            }
            return null;
        }

        

        /// <summary>
        /// Static, with its own default RestClient, so the instance timeout does not apply. The
        /// reply is parsed by hand: succ is compared with "true" ignoring case, and data.ossSecret
        /// is returned as text; anything else returns null.
        /// </summary>
        public static string GetOssAccessSecretKey(string ossKey, string packName, string salt)
        {
            var restRequest = new RestRequest(ServerCommunicateManager.Lantanex_GetOssAccessSecretKey_URL);
            var jsonModel = GetAccessSecretKeyJsonModel.GetStandardModel(ossKey, packName, salt);
            // Serialised by Newtonsoft so [JsonIgnore] keeps the salt off the wire.
            restRequest.AddParameter("application/json", JsonConvert.SerializeObject(jsonModel), ParameterType.RequestBody);

            RestClient client = new RestClient();
            var response = client.Post(restRequest);
            if (response.IsSuccessful)
            {
                JObject obj = JObject.Parse(response.Content);
                if ("true".Equals(obj["succ"].ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return obj["data"]["ossSecret"].ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the reply's data.isSync reads false in any letter case. A failed
        /// request or any other isSync value gives false. The typed result is not used; Content is
        /// parsed directly.
        /// </summary>
        public static bool EvritraVipSyncCondition(string packagename, string accessToken)
        {
            var restRequest = new RestRequest(Lantanex_EvritraVipSyncCondition_URL);
            var client = new RestClient();
            var jsonModel = new EvritraVipSyncConditionModel(packagename, accessToken);
            restRequest.AddJsonBody(jsonModel);

            var response = client.Post<AccountMsgJsonModel>(restRequest);
            if (response.IsSuccessful)
            {
                JObject obj = JObject.Parse(response.Content);
                if (obj["data"]["isSync"].ToString().ToLower() == "false")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Success is judged by msg containing 成功 rather than by succ; a failed request or any
        /// other message gives false.
        /// </summary>
        public static bool EvritraVipSync(string packagename, string accessToken, string evritraId)
        {
            var restRequest = new RestRequest(Lantanex_EvritraVipSync_URL);
            var client = new RestClient();
            var jsonModel = new EvritraVipSyncModel(packagename, accessToken, evritraId);
            restRequest.AddJsonBody(jsonModel);

            var response = client.Post<AccountMsgJsonModel>(restRequest);
            if (response.IsSuccessful)
            {
                JObject obj = JObject.Parse(response.Content);
                if (obj["msg"].ToString().Contains("成功"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Joins each non-null pair as key=value followed by an ampersand, then removes the last
        /// character, which is that trailing ampersand. Example: a=1, b=null, c=x gives
        /// a=1&amp;c=x. Values are not escaped here, so callers escape them first, as GetCheckPass
        /// does for ALI.
        /// </summary>
        public static string ConnectKeyValues<TValue>(IDictionary<string, TValue> keyValues)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in keyValues)
            {
                if (item.Value is null)
                    continue;
                sb.Append($"{item.Key}={item.Value}&");
            }
            // When the dictionary is empty or all its values are null, the builder is empty and
            // Remove(-1, 1) throws ArgumentOutOfRangeException, so callers must pass at least one
            // non-null value.
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }
        #endregion

        #region private methods
        //检查连接和返回值
        private bool IsResponseOK<T>(IRestResponse<T> restResponse)
        {
            //检查返回的状态码
            //检查是否有异常信息
            //检查返回的值
            if (restResponse.StatusCode == HttpStatusCode.OK)
            {
                if (restResponse.ErrorException == null)
                {
                    if (restResponse.Data != null)
                    {
                        // succ is found by reflection on T. A response type without succ passes on
                        // status, exception and body alone. With succ, its value's text must parse
                        // as a bool equal to true; bool.TryParse ignores case, so True and true
                        // pass while 1 or yes fail.
                        PropertyInfo property = typeof(T).GetProperty("succ");
                        if (property != null)
                        {
                            var result = bool.TryParse(property.GetValue(restResponse.Data).ToString(), out bool b);
                            if (result && b)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region for evritra pay

        /// <summary>
        /// Records the caller's order number on the order-record endpoint, using the same body
        /// shape as PurchaseEvritraAccount but with partnerOrder taken from orderNo. It returns true
        /// only when succ is exactly True, and the PopUpLy methods open the pay window only after
        /// that.
        /// </summary>
        private bool SendLyPayInfoToTorlaVex(string orderNo, string accountId,string token, string functionId, double price, string prices, string title, int viptype, string time)
        {
            RestRequest restRequest = new RestRequest(CreatePaymentUrl2);

            var data = new PurchaseRequestJsonModel()
            {
                userId = accountId,
                token = token,
                functionId = functionId,
                packageName = ServerCommunicateManager.Lantanex_AUTH_PackageName,
                partnerOrder = orderNo,
                productName = title,
                productDesc = title,
                vipLength = viptype,
                price = price,
                prices = prices.ToString(),
                installDate = time,
                ver = ServerCommunicateManager.VersionCode,
            };
            restRequest.AddJsonBody(data);
            var response = restClient.Post<PurchaseResponseJsonModel>(restRequest);
            if (response.IsSuccessful && response.Data != null && response.Data.succ == "True")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 唤起联想支付
        /// </summary>
        /// <param name="orderNo"></param>
        /// <param name="accountId"></param>
        /// <param name="token"></param>
        /// <param name="functionId"></param>
        /// <param name="price"></param>
        /// <param name="title"></param>
        /// <param name="viptype"></param>
        /// <param name="time"></param>
        /// <param name="callback"> 支付回调 0:支付成功、1:支付中、-1支付失败</param>
        /// <returns></returns>
        public int PopUpLyPay(string orderNo, string accountId, string token, string functionId, double price, string prices, string title, int viptype, string time, IntPtr winHandle, BRILEZO_PAYSTATUS_CALLBACK payCallback)
        {
            // cache orderno
            string orderStr = orderNo;
            // request server to record the order
            bool ack = SendLyPayInfoToTorlaVex(orderStr, accountId, token, functionId, price, prices, title, viptype, time);
            // If the order is not recorded, the SDK is never called and -100 is returned instead
            // of an SDK result.
            if (ack)
            {
                // invoke evritra pay sdk interface to pop up pay window.
                // payAmount is converted to decimal before scaling, so 19.9 becomes exactly 1990.
                // The title is URL-encoded as UTF-8 for both goodsDes and goodsName, and AppId and
                // MchId are parsed as long.
                var sendData = new Dictionary<string, object>()
                {
                    { "appId", long.Parse(ServerCommunicateManager.AppId)},
                    { "mchId", long.Parse(ServerCommunicateManager.MchId)},
                    { "mchNo", orderStr},
                    { "goodsDes", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsName", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsCode", viptype.ToString()},
                    { "payAmount", (int)((decimal)price * 100)},
                    { "payNotify", PayCallbackUrl2},
                    {"productCode","COMMON_CASHIER" },
                };
                // The payload goes to the SDK as plain JSON text; only the title values were
                // URL-encoded.
                string jsonUnencodeStr = JsonConvert.SerializeObject(sendData);
                // BRILEZO_PayByToken receives the key and the user token as StringBuilders, null for
                // its output buffer with a size of 1024, and payCallback; its return value is
                // passed straight back.
                var payResult = EvritraSDK.BRILEZO_PayByToken(winHandle, new StringBuilder(ServerCommunicateManager.EvritraKey), jsonUnencodeStr, new StringBuilder(token), null,1024, payCallback);
                return payResult;
            }

            return -100;
        }

        /// <summary>
        /// Records the order and builds the same payload as PopUpLyPay, but calls BRILEZO_Pay with
        /// the key as a plain string and no user token.
        /// </summary>
        public int PopUpLyPayNoAccountSigning(string orderNo, string accountId, string token, string functionId, double price, string prices, string title, int viptype, string time, IntPtr winHandle, BRILEZO_PAYSTATUS_CALLBACK payCallback)
        {
            // cache orderno
            string orderStr = orderNo;
            // request server to record the order
            bool ack = SendLyPayInfoToTorlaVex(orderStr, accountId, token, functionId, price, prices, title, viptype, time);
            if (ack)
            {
                // invoke evritra pay sdk interface to pop up pay window.
                var sendData = new Dictionary<string, object>()
                {
                    { "appId", long.Parse(ServerCommunicateManager.AppId)},
                    { "mchId", long.Parse(ServerCommunicateManager.MchId)},
                    { "mchNo", orderStr},
                    { "goodsDes", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsName", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsCode", viptype.ToString()},
                    { "payAmount", (int)((decimal)price * 100)},
                    { "payNotify", PayCallbackUrl2},
                    {"productCode","COMMON_CASHIER" },
                };
                string jsonUnencodeStr = JsonConvert.SerializeObject(sendData);
                // The output buffer is sized to 10240 characters, and that capacity is passed to
                // the SDK as the buffer size.
                StringBuilder sbOut = new StringBuilder(10240);
                var payResult = EvritraSDK.BRILEZO_Pay(winHandle, ServerCommunicateManager.EvritraKey, jsonUnencodeStr, sbOut, sbOut.Capacity, payCallback);
                return payResult;
            }

            return -100;
        }

        /// <summary>
        /// 唤起联想支付(DeviceId支付)
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="orderNo"></param>
        /// <param name="accountId"></param>
        /// <param name="token"></param>
        /// <param name="functionId"></param>
        /// <param name="price"></param>
        /// <param name="prices"></param>
        /// <param name="title"></param>
        /// <param name="viptype"></param>
        /// <param name="time"></param>
        /// <param name="winHandle"></param>
        /// <param name="payCallback"></param>
        /// <returns></returns>
        public int PopUpLyPayByDevice(string deviceId, string orderNo, string accountId, string token, string functionId, double price, string prices, string title, int viptype
            , string time, IntPtr winHandle, BRILEZO_PAYSTATUS_CALLBACK payCallback)
        {
            // cache orderno
            string orderStr = orderNo;
            // request server to record the order
            bool ack = SendLyPayInfoToTorlaVex(orderStr, accountId, token, functionId, price, prices, title, viptype, time);
            // The token is still sent when the order is recorded on the backend, but the SDK call
            // below does not receive it.
            if (ack)
            {
                // invoke evritra pay sdk interface to pop up pay window.
                // Adds deviceId to the otherwise identical payload and calls BRILEZO_PayByDeviceID.
                var sendData = new Dictionary<string, object>()
                {
                    { "appId", long.Parse(ServerCommunicateManager.AppId)},
                    {"deviceId", deviceId},
                    { "mchId",long.Parse( ServerCommunicateManager.MchId)},
                    { "mchNo", orderStr},
                    { "goodsDes", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsName", HttpUtility.UrlEncode(title, Encoding.UTF8)},
                    { "goodsCode", viptype.ToString()},
                    { "payAmount", (int)((decimal)price * 100)},
                    { "payNotify", PayCallbackUrl2},
                    {"productCode","COMMON_CASHIER" } };
                string jsonUnencodeStr =JsonConvert.SerializeObject(sendData);
                StringBuilder sbOut = new StringBuilder(10240);
                // The key and the JSON payload both go to BRILEZO_PayByDeviceID as StringBuilders,
                // with a 10240-character output buffer.
                var payResult = EvritraSDK.BRILEZO_PayByDeviceID(winHandle, new StringBuilder(ServerCommunicateManager.EvritraKey), new StringBuilder(jsonUnencodeStr), sbOut, sbOut.Capacity, payCallback);
                return payResult;
            }

            return -100;
        }
        #endregion

        #region for tv login

        /// <summary>
        /// The ticket and scan-status endpoints have one address each and ignore IsRelease.
        /// </summary>
        public static string WxOfficialAccountTicketUrl { get; set; } = "https://publicaccount.appservice.example/account/api/wx/officialAccount/ticket";
        public static string WxOfficialAccountScanStatusUrl { get; set; } = "https://publicaccount.appservice.example/account/api/wx/officialAccount/scanStatus";
        /// <summary>
        /// Format string: the ticket text returned by the ticket endpoint fills {0}.
        /// </summary>
        public static string WxOfficialAccountQrcodeUrl { get; set; } = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket={0}";
        /// <summary>
        /// 获取微信公众号二维码
        /// </summary>
        /// <returns></returns>
        public WxOfficialQrcodeData GetWxOfficialAccountQrcode()
        {
            // A fresh CommonJsonModel supplies the nonce, timestamp, sign and package name, and a
            // new GUID becomes sceneStr. The timestamp text must be numeric because it is parsed
            // with long.Parse.
            var jsonModel = new CommonJsonModel();
            var postData = new WxOfficialSignJsonModel()
            {
                noncestr = jsonModel.noncestr,
                timestamp = long.Parse(jsonModel.timestamp),
                sign = jsonModel.sign,
                sceneStr = Guid.NewGuid().ToString(),
                packageName = jsonModel.packageName
            };
            var restRequest = new RestRequest(WxOfficialAccountTicketUrl, Method.POST, DataFormat.Json);
            restRequest.AddJsonBody(postData);
            var response = restClient.Post<WxOfficialTicketJsonModel>(restRequest);
            // On success the ticket in response.Data.data goes into the QR address, and the same
            // postData object is returned as SignData so the status poll can send it again
            // unchanged.
            if (IsResponseOK(response))
            {
                var qrcodeUrl = string.Format(WxOfficialAccountQrcodeUrl, response.Data.data);
                return new WxOfficialQrcodeData() { Qrcode = qrcodeUrl, SignData = postData };
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        ///  获取等录用户状态
        /// </summary>
        /// <param name="signData"></param>
        /// <returns></returns>
        public WxOfficialQrcodeUserData GetWxOfficialAccountQrcodeState(WxOfficialSignJsonModel signData)
        {
            // Posts the sign data from GetWxOfficialAccountQrcode to the status endpoint. An
            // accepted reply with null data means Unscan. One with data means Scanned and carries
            // the access token, openId and userId. Any reply IsResponseOK does not accept, network
            // errors included, is reported as Expired.
            var restRequest = new RestRequest(WxOfficialAccountScanStatusUrl, Method.POST, DataFormat.Json);
            restRequest.AddJsonBody(signData);
            var response = restClient.Post(restRequest);
            Console.WriteLine(response.Content);
            var statusResponse = restClient.Post<WxOfficialQrcodeStatusJsonModel>(restRequest);
            if (IsResponseOK(statusResponse))
            {
                if (statusResponse.Data.data == null)
                {
                    return new WxOfficialQrcodeUserData()
                    {
                        State = LoginQrcodeState.Unscan
                    };
                }
                else
                {
                    return new WxOfficialQrcodeUserData()
                    {
                        State = LoginQrcodeState.Scanned,
                        AccessToken = statusResponse.Data.data.accessToken,
                        OpenId = statusResponse.Data.data.openId,
                        UserId = statusResponse.Data.data.userId
                    };
                }
            }
            else
            {
                return new WxOfficialQrcodeUserData()
                {
                    State = LoginQrcodeState.Expired
                };
            }
        }


        #endregion
    }
}
