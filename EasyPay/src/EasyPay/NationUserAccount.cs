/*
 * Signs a user in to a pay server, loads their account details, lists priced privileges and
 * creates payment QR codes, all through REST calls. Sign-in takes one of three routes: a WeChat or
 * Alipay OAuth page in a modal WebBrowser, a stored access token, or an LY SDK login that yields
 * an Evritra id. For the OAuth route, the browser's Navigating handler captures the redirect URL.
 * A worker thread then turns the redirect's query into a user key and posts it to
 * threePartiesLogin. Each successful lookup builds User, stores the returned token and display
 * name in local data and UserInfoConfig, and refreshes the user cache. Several steps hand results
 * to later ones through shared members (redirectUrl, UserKey, OrderNo, accessToken), so the order
 * of calls matters: the login dialog runs before the redirect is parsed, and an order request runs
 * before its trade number is read.
 */
using CommonLibrary.Enums;
using CommonLibrary.Tools;
using EasyPay.Config;
using EasyPay.Enums;
using EasyPay.JsonModel;
using EasyPay.BrileZo;
using EasyPay.Model;
using EasyPay.Tool;
using EasyPay.Utils;
using WellaRex.BrileZo.ApiSign;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace EasyPay
{
    /// <summary>
    /// Account whose AccountType is Nation. Every pay-server call goes through the shared
    /// restClient, except the LY id lookup, which builds its own client.
    /// </summary>
    public class NationUserAccount : BaseUserAccount
    {
        /// <summary>
        /// Native wininet entry point. NavigationURLIsMatch calls it with a null handle once the
        /// Alipay flow reaches the pay server's root path.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "InternetSetOption", CallingConvention = CallingConvention.StdCall)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);
        /// <summary>
        /// Builds the OAuth page address for the current LoginType. WeChat gets appid, an encoded
        /// redirect_uri, response_type=code, scope=snsapi_login and the #wechat_redirect fragment.
        /// Every other type gets the Alipay form, whose redirect is PayServerUrl plus
        /// "authorize/callback/alipay". Both redirect values go through UrlEncode, which escapes
        /// every byte, letters included.
        /// </summary>
        protected string LoginURL
        {
            get
            {
                if (LoginType == LoginType.Wechat)
                {
                    return string.Format("{2}?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_login&state=STATE#wechat_redirect", AccountConfig.WeChatLogin_WebURL_Arg_APPID, UrlEncode(AccountConfig.WeChatRedirectUrl), AccountConfig.WeChatLoginPageUrl);
                }
                else
                {
                    return string.Format("{2}?app_id={0}&scope=auth_user&redirect_uri={1}", AccountConfig.ALILogin_WebURL_Arg_APPID, UrlEncode(AccountConfig.PayServerUrl + "authorize/callback/alipay"), AccountConfig.AliLoginPageUrl);
                }
            }
        }

        /// <summary>
        /// Holds the third-party id sent to threePartiesLogin and used as User.UserName: the WeChat
        /// openid, the Alipay userId or the Evritra id. UserLogoutAsync clears the backing field
        /// directly.
        /// </summary>
        protected string UserKey { get => userKey; set => userKey = value; }

        private string userKey;

        /// <summary>
        /// Replaced on each OpenLoginWeb call. WebBrowser_Navigating sets DialogResult on this
        /// window to end the dialog.
        /// </summary>
        private Window window;

        private WebBrowser webBrowser;

        /// <summary>
        /// Written by WebBrowser_Navigating when a matching redirect is seen. ThirdPartLoginAsync
        /// reads it and resets it, so null there means the dialog closed before the redirect
        /// arrived.
        /// </summary>
        private Uri redirectUrl;

        /// <summary>
        /// Trade number from the latest successful order request. Purchase copies it into
        /// PayResult.PurchaseOrder right after GetPurchaseQRCode in the same task, so it is only
        /// meaningful immediately after that call.
        /// </summary>
        private string OrderNo
        {
            get;
            set;
        }


        /// <summary>
        /// Pay-server token. The constructor seeds it from UserInfoConfig, SaveToken replaces it,
        /// logout clears it, and GetHistoricalOrders sends it.
        /// </summary>
        public string accessToken { get; set; }

        /// <summary>
        /// Starts as Wechat and is reset from GetLoginType on each ThirdPartLoginAsync. LoginURL,
        /// NavigationURLIsMatch, GetUserInfoByRedirectURL and the fallback in GetUserInfoByToken
        /// all branch on it.
        /// </summary>
        protected LoginType LoginType = LoginType.Wechat;

        public override UserAccountType AccountType => UserAccountType.Nation;

        /// <summary>
        /// One client with a 30000 ms timeout, shared by every request method in this class that
        /// uses restClient.
        /// </summary>
        protected RestClient restClient = new RestClient() { Timeout = 30000 };

        public NationUserAccount()
        {
            // A body that does not fit the target model is reported through ErrorException, and
            // IsResultOK then counts the response as failed.
            restClient.FailOnDeserializationError = true;
            accessToken = UserInfoConfig.Instance.token;

            // The delegates are kept in fields as well as passed to BRILEZO_LidInit, so they stay
            // reachable for as long as this account object is.
            LOGIN_CALLBACK = new LyHelper.BRILEZO_LOGIN_CALLBACK(LoginCallBack);
            LOGOUT_CALLBACK = new LyHelper.BRILEZO_LOGOUT_CALLBACK(LogoutCallBack);
        }

        /// <summary>
        /// Exchanges an OAuth code for a WeChat openid. AddParamToURL appends
        /// &amp;appid=…&amp;secret=…&amp;code=… after grant_type=authorization_code. The method
        /// returns true only when an openid came back, and that openid becomes UserKey.
        /// </summary>
        private bool GetWeChatUserKeyByCode(string code)
        {
            KeyValuePair<string, string> appIdParam = new KeyValuePair<string, string>("appid", AccountConfig.WeChatLogin_WebURL_Arg_APPID)
                , secretParam = new KeyValuePair<string, string>("secret", AccountConfig.WeChatLogin_AUTHURL_Arg_Secret)
                , codeParam = new KeyValuePair<string, string>("code", code);
            var request = new RestRequest(AddParamToURL(AccountConfig.WeChatApiUrl + "sns/oauth2/access_token?grant_type=authorization_code", appIdParam, secretParam, codeParam), Method.GET);
            // Forces the content type so RestSharp uses its JSON deserializer whatever content
            // type the response declares.
            request.OnBeforeDeserialization = resp => { resp.ContentType = "application/json"; };
            var response = restClient.Get<WechatLoginJsonModel>(request);
            // A failed exchange, or WeChat's error body, has no openid.
            UserKey = response.Data?.openid;
            return !string.IsNullOrEmpty(UserKey);
        }

        /// <summary>
        /// OpenLoginWeb runs synchronously and blocks in ShowDialog, so this method must be called
        /// on the UI thread. The returned task is created only after the dialog closes. The task
        /// then does the network work and sets CurrentLoginStatus to Suc or Fail.
        /// </summary>
        public override Task<bool> ThirdPartLoginAsync()
        {
            LoginType = GetLoginType();
            CurrentLoginStatus = LoginStatus.Loading;

            OpenLoginWeb(LoginURL);
            return Task.Run(new Func<bool>(delegate
            {
                if (redirectUrl == null)
                {
                    CurrentLoginStatus = LoginStatus.Fail;
                    return false;
                }

                // Turns the captured redirect into a user key and user details, which makes one or
                // two server calls depending on LoginType.
                var result = GetUserInfoByRedirectURL(redirectUrl);
                // Cleared so that a later login whose dialog is closed by hand does not reuse this
                // redirect.
                redirectUrl = null;
                if (result)
                {
                    CurrentLoginStatus = LoginStatus.Suc;
                    // On success, sends a "Login" message to another window found by the name in
                    // the call.
                    WindowsApiHelper.SendMessagetToOherWindow("PDFConverter", "Login");
                    return result;
                }
                CurrentLoginStatus = LoginStatus.Fail;
                return result;
            }));
        }

        /// <summary>
        /// Logs in with the stored token. The config is reloaded first, so a token saved to it
        /// since startup is used. With no token it returns false and sends nothing. If tokenLogin
        /// rejects the token, it falls back to threePartiesLogin keyed by the current UserKey,
        /// choosing the model by LoginType.
        /// </summary>
        public Task<bool> GetUserInfoByToken()
        {
            return Task.Run(() =>
            {
                UserInfoConfig.Reload();
                this.accessToken = UserInfoConfig.Instance.token;
                if (!string.IsNullOrEmpty(accessToken))
                {
                    var jsonModel = LantanexJsonModel.GetUserTokenLoginModel(accessToken);
                    var request = new RestRequest(AccountConfig.PayServerUrl + "user/info/tokenLogin", Method.POST);
                    request.AddJsonBody(jsonModel);
                    var response = restClient.Post<LantanexWrapUserInfoJsonModel>(request);
                    if (IsResultOK(response))
                    {
                        var user = response.Data;
                        string userID = user.data.userId;
                        bool isVIP = user.data.isR;
                        var dataTime = string.Empty;
                        // If timeExpire does not parse as a date, ExpiredDate stays an empty
                        // string. Otherwise only the date part is kept, in yyyy-MM-dd form.
                        if (DateTime.TryParse(user.data.timeExpire, out DateTime resultDate))
                        {
                            dataTime = resultDate.ToString("yyyy-MM-dd");
                        }
                        // In this route, ShowName comes from the stored falseName rather than from
                        // the server reply. GetUserInfo(model) is what saves that name.
                        UserKey = user.data.userId;
                        User = new UserInfo()
                        {
                            ExpiredDate = dataTime,
                            IsVIP = isVIP,
                            UserName = UserKey,
                            ShowName = GetFalseUserName()
                        };
                        #region 会员升级
                        // Functions are copied only when the server sends them, so a null list
                        // leaves UserInfo's own default.
                        if(user.data.functions!=null)
                        {
                            User.functions = user.data.functions;
                        }                                               
                        #endregion
                        // SaveToken ignores a blank value, so the current token stays in place
                        // when the reply carries none.
                        SaveToken(user.data.accessToken);
                        SetUserCache();
                        return true;
                    }
                    else
                    {

                        // UserKey may still be null here if no third-party login has run on this
                        // instance; the server's reply then decides the result.
                        if (LoginType == LoginType.Wechat)
                        {
                            jsonModel = LantanexJsonModel.GetWechatUserInfoModel(UserKey);
                        }
                        else
                        {
                            jsonModel = LantanexJsonModel.GetALIUserInfoModel(UserKey);
                        }
                        return GetUserInfo(jsonModel);
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Shows a fixed 480×560 modal window centred on the main window, with a WebBrowser inside.
        /// ShowDialog blocks until WebBrowser_Navigating sets DialogResult to true or the user
        /// closes the window. The method returns the dialog result.
        /// </summary>
        private bool? OpenLoginWeb(string url)
        {
            window = new Window()
            {
                Height = 560,
                Width = 480,
                ResizeMode = System.Windows.ResizeMode.NoResize
            };
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            webBrowser = new WebBrowser();
            webBrowser.Navigating += WebBrowser_Navigating;
            webBrowser.Navigated += WebBrowser_Navigated;
            window.Content = webBrowser;
            // Navigation is started before ShowDialog, and its events are handled inside the
            // dialog's message loop.
            webBrowser.Navigate(url);
            var result = window.ShowDialog();
            // Each login opens a new window and browser, so the closed one's are released.
            webBrowser.Navigating -= WebBrowser_Navigating;
            webBrowser.Navigated -= WebBrowser_Navigated;
            webBrowser.Dispose();
            return result;
        }

        /// <summary>
        /// Percent-encodes each UTF-8 byte with lowercase hex from Convert.ToString(byte, 16). For
        /// example, "a/" gives bytes 0x61 and 0x2F, which become "%61%2f". Unlike common encoders,
        /// it leaves no character unescaped.
        /// </summary>
        private string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append("%" + Convert.ToString(bytes[i], 16));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Decides whether a navigation is the login redirect. For WeChat, any URL containing
        /// WeChatRedirectUrl matches. For Alipay, the URL must contain the scheme and authority of
        /// PayServerUrl, and its path must be exactly "/". A callback path on the same host
        /// therefore does not match.
        /// </summary>
        private bool NavigationURLIsMatch(Uri url)
        {
            if (LoginType == LoginType.Wechat)
            {
                return url.OriginalString.Contains(AccountConfig.WeChatRedirectUrl);
            }
            else
            {
                var result = url.OriginalString.Contains(new Uri(AccountConfig.PayServerUrl).GetLeftPart(UriPartial.Authority));
                if (result && url.AbsolutePath == "/")
                {
                    // Runs only on a matching Alipay navigation, just before true is returned.
                    InternetSetOption(IntPtr.Zero, 42, IntPtr.Zero, 0);//清除cookies信息
                }
                return result && url.AbsolutePath == "/";
            }
        }

        /// <summary>
        /// Appends "&amp;key=value" for each pair with no encoding, so URL must already hold a '?'
        /// and at least one parameter. For example, "…?grant_type=authorization_code" plus
        /// ("code","abc") gives "…?grant_type=authorization_code&amp;code=abc". With no pairs, URL
        /// comes back unchanged.
        /// </summary>
        protected string AddParamToURL(string URL, params KeyValuePair<string, string>[] keyValues)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var keyPair in keyValues)
            {
                stringBuilder.Append($"&{keyPair.Key}={keyPair.Value}");
            }
            return URL + stringBuilder.ToString();
        }

        #region 登录持久化Web页面事件
        private void WebBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Reapplied after every navigation.
            SuppressScriptErrors(this.webBrowser, true);
        }

        /// <summary>
        /// Only the first matching navigation while DialogResult is still null closes the dialog.
        /// Setting DialogResult closes a modal WPF window. The handler is then removed, so later
        /// navigations cannot touch the closed window.
        /// </summary>
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (NavigationURLIsMatch(e.Uri))
            {
                redirectUrl = e.Uri;
                if (window.DialogResult==null)
                {
                    window.DialogResult = true;
                    webBrowser.Navigating -= WebBrowser_Navigating;
                }
            }
        }

        /// <summary>
        /// Uses reflection to read WebBrowser's non-public _axIWebBrowser2 field and, through a
        /// late-bound call, sets its Silent property. It returns without doing anything when the
        /// field does not exist or holds null.
        /// </summary>
        public static void SuppressScriptErrors(WebBrowser browser, bool silent)
        {
            FieldInfo fi = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null)
                return;
            Object obj = fi.GetValue(browser);
            if (obj == null)
                return;
            obj.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, obj, new object[] { silent });
        }
        #endregion

        #region 请求功能

        /// <summary>
        /// A response passes only with HTTP 200, no ErrorException and non-null Data. If T also has
        /// a public "succ" property, the text of its value must parse as true; bool.TryParse
        /// ignores case, so "True" passes and "1" fails. A model with no succ property passes on
        /// the first three checks alone.
        /// </summary>
        public bool IsResultOK<T>(IRestResponse<T> restResponse)
        {
            if ((restResponse.StatusCode == HttpStatusCode.OK) && (restResponse.ErrorException == null) && (restResponse.Data != null))
            {
                PropertyInfo propertyInfo = typeof(T).GetProperty("succ");
                if (propertyInfo != null)
                {
                    if (bool.TryParse(propertyInfo.GetValue(restResponse.Data).ToString(), out var result) && (result == true))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                }
                return true;
            }
            return false;
        }


        #endregion
        #region 权益实现

        /// <summary>
        /// Posts the price ids to pay/price/getPrice and maps each returned entry to a
        /// PrivilegeItem. buyCount becomes VIPType, and price fills both Price and DigitalPrice.
        /// The items are sorted with OrderBy(v =&gt; v), which uses PrivilegeItem's own default
        /// ordering. CurrentLPrivilegeStatus moves from Loading to Suc or Fail.
        /// </summary>
        public override Task<bool> GetAllPrivilegeItem(string[] priceIds)
        {
            return Task.Run(() =>
             {
                 CurrentLPrivilegeStatus = PrivilegeStatus.Loading;
                 var requestJsonModel = LantanexJsonModel.GetPriceItemModel(priceIds);
                 var request = new RestRequest(AccountConfig.PayServerUrl + "pay/price/getPrice", Method.POST);
                 request.AddJsonBody(requestJsonModel);
                 var resp = restClient.Post<LantanexWrapPrivilegeJsonModel>(request);
                 if (IsResultOK(resp))
                 {
                     var privileges = resp.Data;
                     Privileges = privileges.data.Select(v =>
                     {
                         return new PrivilegeItem()
                         {
                             Key = v.functionId,
                             Price = v.price.ToString(),
                             DigitalPrice = v.price,
                             Title = v.subject,
                             VIPType = v.buyCount
                         };
                     }).OrderBy(v => v).ToArray();
                     CurrentLPrivilegeStatus = PrivilegeStatus.Suc;
                     return true;
                 }
                 CurrentLPrivilegeStatus = PrivilegeStatus.Fail;
                 return false;
             });
        }

        public override Task<PayResult> Purchase(PrivilegeItem privilegeItem)
        {
            // The payment channel comes from GetPayType, separately from the LoginType used for
            // sign-in.
            var payType = GetPayType();
            return Purchase(privilegeItem, payType);


        }

        private Task<PayResult> Purchase(PrivilegeItem privilegeItem, LoginType payType)
        {
            // The worker task uses the object returned by DeepClone rather than the caller's item.
            var privilege = CommonLibrary.Tools.Utils.DeepClone(privilegeItem);
            return Task.Run(new Func<PayResult>(() =>
            {
                var value = GetPurchaseQRCode(privilege, payType);
                // A null or empty QR string means failure. Both results carry the amount; on
                // success, SuccessMessage holds the QR URL and PurchaseOrder holds the OrderNo
                // that GetPurchaseQRCode just set in this same task.
                if (string.IsNullOrEmpty(value))
                {
                    return new PayResult()
                    {

                        IsSuccess = false,
                        UserAccountType = this.AccountType,
                        PayAmount = privilege.DigitalPrice
                    };
                }
                else
                {
                    return new PayResult()
                    {

                        IsSuccess = true,
                        UserAccountType = this.AccountType,
                        SuccessMessage = value,
                        PurchaseOrder = OrderNo,
                        PayAmount = privilege.DigitalPrice
                    };
                }
            }));
        }

        /// <summary>
        /// Adds an order number to the locally stored order list, stamped with the current time,
        /// and updates UpLoadTime to the same time. Blank numbers are ignored. If JsonConfig cannot
        /// load the stored list, nothing is written. Duplicate numbers are not checked for.
        /// </summary>
        public void AddOrder(string purchaseOrder)
        {
            if (string.IsNullOrWhiteSpace(purchaseOrder))
                return;
            var config = new LocalStorageOrderModel();
            if (JsonConfig.LoadConfig(ref config).SuccessFlag == true)
            {
                var time = DateTime.Now;
                config.UpLoadTime = time;
                if (config.OrderInfo == null)
                {
                    config.OrderInfo = new List<OrderInfo>();
                }
                config.OrderInfo.Add(new OrderInfo()
                {
                    CreationTime = time,
                    OrderNo = purchaseOrder
                });
                JsonConfig.SaveConfig(config, null, true);
            }
        }

        /// <summary>
        /// Runs GetPurchaseQRCode on a worker thread and returns only the QR string, with no
        /// PayResult. As a side effect it still updates OrderNo and the local order list.
        /// </summary>
        public override Task<string> CreatCodeStr(PrivilegeItem privilegeItem, LoginType payType)
        {
            var privilege = CommonLibrary.Tools.Utils.DeepClone(privilegeItem);

            return Task.Run(new Func<string>(() =>
             {
                 return GetPurchaseQRCode(privilegeItem, payType);
             }));

        }
        #endregion

        #region 私有数据方法
        /// <summary>
        /// 保存Token
        /// </summary>
        /// <param name="value"></param>
        protected void SaveToken(string value)
        {
            // Writes the token to both the local data store and UserInfoConfig, so the next
            // startup and GetUserInfoByToken read the same value.
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value != accessToken)
                {
                    accessToken = value;
                }
                LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("token", value);

                UserInfoConfig.Instance.token = value;
                UserInfoConfig.SaveConfig();
            }
        }

        /// <summary>
        /// Posts a third-party login model to threePartiesLogin. The caller must set UserKey first,
        /// because it becomes UserName. ShowName is the server's userId, which is also saved as
        /// falseName so that later token logins can show the same name.
        /// </summary>
        protected bool GetUserInfo(LantanexJsonModel lantanexJsonModel)
        {
            var request = new RestRequest(AccountConfig.PayServerUrl + "user/info/threePartiesLogin", Method.POST);
            request.AddJsonBody(lantanexJsonModel);
            var response = restClient.Post<LantanexWrapUserInfoJsonModel>(request);
            if (IsResultOK(response))
            {
                var user = response.Data;
                string userID = user.data.userId;
                bool isVIP = user.data.isR;
                var dataTime = string.Empty;
                if (DateTime.TryParse(user.data.timeExpire, out DateTime resultDate))
                {
                    dataTime = resultDate.ToString("yyyy-MM-dd");
                }
                User = new UserInfo()
                {
                    ExpiredDate = dataTime,
                    IsVIP = isVIP,
                    UserName = UserKey,
                    ShowName = userID
                };
                SaveToken(user.data.accessToken);
                SaveFalseUserName(user.data.userId);
                SetUserCache();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads from the in-memory config without reloading it; GetUserInfoByToken reloads the
        /// config just before calling this.
        /// </summary>
        private string GetFalseUserName()
        {
            return UserInfoConfig.Instance.falseName;
        }

        /// <summary>
        /// Stored in both places, like SaveToken, and both are blanked again by
        /// UserInfoLogoutAsync's counterpart UserLogoutAsync.
        /// </summary>
        private void SaveFalseUserName(string falseUserName)
        {
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("falseName", falseUserName);

            UserInfoConfig.Instance.falseName = falseUserName;
            UserInfoConfig.SaveConfig();
        }

        #endregion

        #region URL模块
        /// <summary>
        /// Requests a payment order and returns its QR URL, an empty string on failure. traker
        /// joins FirstLaunchTime and the app directory's last write time, and is sent with the
        /// order. In LY mode the order goes to CreatePaymentUrl, keyed by the Evritra id and token.
        /// Otherwise it goes to the WeChat or Alipay getQrCode endpoint, chosen by payType.
        /// </summary>
        protected string GetPurchaseQRCode(PrivilegeItem privilegeItem, LoginType payType)
        {
            var directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var traker = UserAccountHelper.FirstLaunchTime + "-" + directoryInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
            string qrCodeUrl;

            if (UserAccountHelper.IsEvritraLYMode)
            {
                var restRequest = new RestRequest(AccountConfig.CreatePaymentUrl, Method.POST);
                var param = new CreatePaymentModel()
                {
                    userId = LyUserInfo.Instance.EvritraID,
                    token = LyUserInfo.Instance.Token,
                    functionId = privilegeItem.Key,
                    packageName = AccountConfig.Lantanex_AUTH_PackageName,
                    partnerOrder = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999),
                    productName = privilegeItem.Title + "-" + AccountConfig.Lantanex_ChannelName,
                    productDesc = privilegeItem.Title + "-" + AccountConfig.Lantanex_ChannelName,
                    vipLength = privilegeItem.VIPType ?? 0,
                    price = privilegeItem.DigitalPrice,
                    prices = privilegeItem.DigitalPrice.ToString(),
                    installDate = traker,
                    ver = AccountConfig.Lantanex_AUTH_PackageVersionCode

                };
                restRequest.AddJsonBody(param);
                var response = restClient.Post<HttpPurchaseMessageModel>(restRequest);
                // This branch checks only IsSuccessful and not IsResultOK. A failure while reading
                // the reply data inside the try leaves an empty QR string.
                if (response.IsSuccessful)
                {
                    try
                    {
                        OrderNo = response.Data.data?.tradeNo;

                        //上传存储订单号
                        AddOrder(OrderNo);
                        qrCodeUrl = response.Data.data?.tradeUrl;
                    }
                    catch (Exception)
                    {
                        qrCodeUrl = "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                // VIPType.Value requires VIPType to be set in this branch; the LY branch falls
                // back to 0 instead.
                var requestJsonModel = LantanexJsonModel.GetPayQRCodeModel(User.UserName, privilegeItem.DigitalPrice.ToString(), privilegeItem.Title + "-" + AccountConfig.Lantanex_ChannelName, privilegeItem.VIPType.Value);
                var url = string.Empty;
                if (payType == LoginType.Wechat)
                {
                    // traker travels in attach for WeChat and in body for Alipay.
                    requestJsonModel.attach = traker;
                    url = AccountConfig.PayServerUrl + "weixin/order/getQrCode";
                }
                else
                {
                    requestJsonModel.body = traker;
                    url = AccountConfig.PayServerUrl + "alipay/order/getQrCode";
                }
                var request = new RestRequest(url, Method.POST);

                request.AddJsonBody(requestJsonModel);
                var response = restClient.Post<LantanexWrapPurchaseJsonModel>(request);
                if (IsResultOK(response))
                {
                    if (payType == LoginType.Wechat)
                    {
                        OrderNo = response.Data.data.outTradeId;
                    }
                    else
                    {
                        // The Alipay trade number is read from the raw JSON at data.out_trade_no
                        // rather than from the typed model.
                        JObject rss = JObject.Parse(response.Content);
                        OrderNo = rss["data"]["out_trade_no"].ToString();
                    }
                    AddOrder(OrderNo);
                    // code_url is preferred, and qr_code is returned only when code_url is null.
                    if (response.Data.data.code_url == null)

                    {
                        return response.Data.data.qr_code;
                    }
                    return response.Data.data.code_url;
                }
                return string.Empty;
            }
            return qrCodeUrl;


        }

        /// <summary>
        /// Builds the same non-LY order as GetPurchaseQRCode but with the length fixed at 1. The
        /// model is turned into a dictionary so that a "functions" array can be added: one entry
        /// with functionId, purchasingType "times", buyCount and price. OrderNo is set, but
        /// AddOrder is not called. Any exception returns "".
        /// </summary>
        public string GetProudctFunctionCode(PrivilegeItem privilegeItem, LoginType payType)
        {
            try
            {
                var directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                var traker = UserAccountHelper.FirstLaunchTime + "-" + directoryInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
                var param = LantanexJsonModel.GetPayQRCodeModel(User.UserName, privilegeItem.DigitalPrice.ToString(), privilegeItem.Title + "-" + AccountConfig.Lantanex_ChannelName, 1);

                var url = string.Empty;
                if (payType == LoginType.Wechat)
                {
                    param.attach = traker;
                    url = AccountConfig.PayServerUrl + "weixin/order/getQrCode";
                }
                else
                {
                    param.body = traker;
                    url = AccountConfig.PayServerUrl + "alipay/order/getQrCode";
                }
                // If ObjectToMap returns null, the next Add throws, and the catch below turns that
                // into "".
                var dic = ObjectToMap(param);
                Dictionary<string, string>[] keyValues = new Dictionary<string, string>[1];
                Dictionary<string, string> value = new Dictionary<string, string>();
                value.Add("functionId", privilegeItem.Key);
                value.Add("purchasingType", "times");
                value.Add("buyCount", privilegeItem.VIPType.ToString());
                value.Add("price", privilegeItem.DigitalPrice.ToString());
                keyValues[0] = value;
                dic.Add("functions", keyValues);


                var request = new RestRequest(url, Method.POST);

                request.AddJsonBody(dic);
                var response = restClient.Post<LantanexWrapPurchaseJsonModel>(request);

                if (IsResultOK(response))
                {
                    if (payType == LoginType.Wechat)
                    {
                        OrderNo = response.Data.data.outTradeId;
                    }
                    else
                    {
                        JObject rss = JObject.Parse(response.Content);
                        OrderNo = rss["data"]["out_trade_no"].ToString();
                    }
                    if (response.Data.data.code_url == null)
                    {
                        return response.Data.data.qr_code;
                    }
                    return response.Data.data.code_url;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Maps each public instance property that has a public getter to its current value, keyed
        /// by property name. With isIgnoreNull set, null values are left out. Each getter is called
        /// twice when its value is kept. Any exception returns null instead of a partial map.
        /// </summary>
        public static Dictionary<string, object> ObjectToMap(object obj, bool isIgnoreNull = false)
        {
            try
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                Type t = obj.GetType();
                PropertyInfo[] pi = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo p in pi)
                {
                    MethodInfo mi = p.GetGetMethod();
                    if (mi != null && mi.IsPublic)
                    {
                        if (mi.Invoke(obj, new object[] { }) == null && isIgnoreNull)
                        {
                            continue;
                        }
                        map.Add(p.Name, mi.Invoke(obj, new object[] { }));
                    }
                }
                return map;
            }
            catch (Exception ex)
            {
                return null;
            }
        }




        /// <summary>
        /// WeChat: reads "code" from the query, exchanges it for an openid, then posts that openid.
        /// Alipay: the "userId" query value becomes UserKey directly. A missing parameter returns
        /// false before any threePartiesLogin call.
        /// </summary>
        protected bool GetUserInfoByRedirectURL(Uri URL)
        {
            if (LoginType == LoginType.Wechat)
            {
                var code = Get3rdUserPrimaryKeyValueByName(URL, "code");
                if (code == null)
                {
                    return false;
                }
                if (GetWeChatUserKeyByCode(code))
                {
                    var json = LantanexJsonModel.GetWechatUserInfoModel(UserKey);
                    return GetUserInfo(json);
                }
                return false;

            }
            else
            {
                UserKey = Get3rdUserPrimaryKeyValueByName(URL, "userId");
                if (UserKey != null)
                {
                    var lantanexJsonModel = LantanexJsonModel.GetALIUserInfoModel(UserKey);
                    return GetUserInfo(lantanexJsonModel);
                }
                return false;

            }

        }

        /// <summary>
        /// Strips "?" from the query, splits it on '&amp;', and takes the first segment that has
        /// exactly one '=' and a key matching keyName regardless of case. For example,
        /// "?code=abc&amp;state=STATE" with "code" gives "abc", while "code=a=b" is skipped. The
        /// value is not URL-decoded, and null means no match.
        /// </summary>
        protected string Get3rdUserPrimaryKeyValueByName(Uri URL, string keyName)
        {
            string pair = URL.Query.Replace("?", "").Split('&').FirstOrDefault(v =>
            {
                if (!string.IsNullOrWhiteSpace(v))
                {
                    var kv = v.Split('=');
                    if (kv.Length == 2)
                    {
                        if (kv[0].Equals(keyName, StringComparison.OrdinalIgnoreCase))
                        {
                            //get微信用户ID
                            return true;
                        }
                    }
                }
                return false;
            });
            if (pair == null)
            {
                return null;
            }
            return pair.Split('=')[1];
        }
        #endregion

        /// <summary>
        /// Blanks the token, falseName and UserInfo in the local data store, then reloads
        /// UserInfoConfig. Only if the config still held a token does it blank and save the config
        /// and send "LoginOut" to the other window, so that message goes out only when a session
        /// existed. It then clears in-memory state, sets Fail, and in LY mode logs out of the SDK.
        /// It always returns true.
        /// </summary>
        public override bool UserLogoutAsync()
        {
            this.accessToken = null;
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("token", "");
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("falseName", "");
            LocalDataFactory.GetLocalDataByCurrentEnv().SetValue("UserInfo", null);
            UserInfoConfig.Reload();
            if (!string.IsNullOrEmpty(UserInfoConfig.Instance.token))
            {
                UserInfoConfig.Instance.userInfo = "";
                UserInfoConfig.Instance.token = "";
                UserInfoConfig.Instance.falseName = "";
                UserInfoConfig.SaveConfig();
                WindowsApiHelper.SendMessagetToOherWindow("PDFConverter", "LoginOut");
            }
            accessToken = null;
            userKey = null;
            User = null;
            CurrentLoginStatus = LoginStatus.Fail;
            if (UserAccountHelper.IsEvritraLYMode)
            {
                LyHelper.BRILEZO_LidLogout();
                LyUserInfo.Instance.Clear();
            }
            return true;
        }

        public override async Task<bool> ThirdPartAutoLoginAsync(bool useCache = true)
        {
            var userInfo = GetUserCache();
            // The cache is used only when useCache is set and the cache is under 7 days old. For
            // example, a cache 6.5 days old is used, while one exactly 7.0 days old goes to the
            // server.
            if (userInfo != null && (DateTime.Now - userInfo.UpdateDate).TotalDays < 7 && useCache)
            {
                User = userInfo;
                // Loading is set just before Suc so that status listeners see a transition even
                // when login is served from the cache.
                CurrentLoginStatus = LoginStatus.Loading;
                CurrentLoginStatus = LoginStatus.Suc;
                return true;

            }
            CurrentLoginStatus = LoginStatus.Loading;
            var result = await GetUserInfoByToken();
            if (result)
            {
                CurrentLoginStatus = LoginStatus.Suc;
            }
            else
            {
                CurrentLoginStatus = LoginStatus.Fail;
            }
            return result;
        }

        /// <summary>
        /// Initialises the LY SDK on every call. The first cache check needs the cache to be at
        /// most 7 days old and the user to be both VIP and IsForeverVIP; then it awaits a token
        /// refresh and returns true whatever that refresh gives. Online with init result 0, it
        /// reads the SDK login state and, for an interactive call, shows the SDK login. A usable
        /// token leads to an Evritra id lookup and GetUserInfo(true). Any exception returns false.
        /// </summary>
        public override async Task<bool> LYAutoLoginAsync(bool isAutoLogin, bool useCache = false)
        {
            try
            {
                #region 过程初始化
                var result = LyHelper.BRILEZO_LidInit(JsonConvert.SerializeObject(new LoginParamJsonModel()), LOGIN_CALLBACK, LOGOUT_CALLBACK);
                UserInfo userInfo = null;
                if (useCache)
                {
                    userInfo = GetUserCache();
                }
                //断网状态下缓存！
                if (userInfo != null)
                {
                    if ((DateTime.Now - userInfo.UpdateDate).TotalDays <= 7 && userInfo.IsVIP && userInfo.IsForeverVIP)
                    {
                        CurrentLoginStatus = LoginStatus.Loading;
                        User = userInfo;
                        LyUserInfo.Instance.EvritraID = userInfo.UserName;
                        CurrentLoginStatus = LoginStatus.Suc;
                        await GetUserInfo();
                        return true;
                    }
                }
                if (NetWorkHelp.IsConnectInternet())//联网状态下获取登录状态
                {
                    // Only result 0 continues to the SDK status read. The one other code handled
                    // is 7005, which leads to a message box.
                    if (result == 0)
                    {
                        // The SDK writes its login status JSON into this 1024-character buffer.
                        StringBuilder stringBuilder = new StringBuilder(1024);
                        LyHelper.BRILEZO_LidGetLoginStatus(stringBuilder, 1024);
                        var json = JsonConvert.DeserializeObject<LoginContentJsonModel>(stringBuilder.ToString());
                        LyUserInfo.Instance.Token = json.LoginInfo.Token;
                        if (!json.LoginInfo.LoginStatus)
                        {
                            if (isAutoLogin == false)
                            {
                                var handle = new System.Windows.Interop.WindowInteropHelper(Application.Current?.MainWindow).Handle;
                                LyHelper.BRILEZO_LidLogin(handle);
                            }

                        }
                        // The token must be non-empty and not the literal text "null".
                        if (!string.IsNullOrEmpty(LyUserInfo.Instance.Token) && LyUserInfo.Instance.Token != "null")
                        {
                            // This local client hides the shared field. It has the same timeout
                            // but not FailOnDeserializationError.
                            RestClient restClient = new RestClient();
                            restClient.Timeout = 30000;
                            var restRequest = new RestRequest(LyHelper.GetEvritraIDUrl, Method.POST);
                            restRequest.AddHeader("token", LyUserInfo.Instance.Token);
                            restRequest.AddHeader("realm", LyHelper.EvritraRealm);
                            var baseModel = new BaseModel();
                            // The model's fields are serialized into a SortedDictionary, so the
                            // signature is computed over key-ordered parameters. sign is assigned
                            // only afterwards, so the signed set holds whatever sign held before.
                            var sortedParameters = JsonConvert.DeserializeObject<SortedDictionary<string, string>>(JsonConvert.SerializeObject(baseModel));
                            baseModel.sign = SignGenereate.CreateRequestMySign(sortedParameters);
                            restRequest.AddJsonBody(baseModel);
                            var response = restClient.Post<HttpMessageModel>(restRequest);
                            if (response.IsSuccessful)
                            {
                                LyUserInfo.Instance.EvritraID = response.Data.data;
                                return await GetUserInfo(true);
                            }
                        }
                        else
                        {

                            if (useCache)
                            {
                                userInfo = GetUserCache();
                            }
                            // This fallback accepts any VIP cache at most 7 days old, without the
                            // IsForeverVIP condition used by the first check. With useCache false,
                            // userInfo is still null and the fallback is skipped.
                            if (userInfo != null && ((DateTime.Now - userInfo.UpdateDate).TotalDays <= 7 && userInfo.IsVIP))
                            {
                                CurrentLoginStatus = LoginStatus.Loading;
                                User = userInfo;
                                LyUserInfo.Instance.EvritraID = userInfo.UserName;
                                CurrentLoginStatus = LoginStatus.Suc;
                                await GetUserInfo();
                                return true;
                            }
                        }
                    }
                    else if (result == 7005)
                    {
                        // Automatic starts fail silently with 7005; only interactive calls show
                        // the message.
                        if (isAutoLogin == false)
                        {
                            MessageBox.Show("后台认证失败,请检查系统日期是否准确");
                        }
                    }
                }
                return false;
                #endregion
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Goes straight to the token route and leaves CurrentLoginStatus unchanged.
        /// </summary>
        public override async Task<bool> GetUserInfo()
        {
            return await GetUserInfoByToken();
        }

        /// <summary>
        /// When an Evritra id is known, posts it to threePartiesLogin with loginPlatform "LX";
        /// otherwise it falls back to the token route. Status changes only when ChangeLoginStatus
        /// is set, with Loading immediately followed by Suc on success. The task is passed to
        /// LogException before it is returned.
        /// </summary>
        public override Task<bool> GetUserInfo(bool ChangeLoginStatus)
        {
            var task = Task<bool>.Run(async () =>
            {
                var result = false;
                if (!string.IsNullOrEmpty(LyUserInfo.Instance.EvritraID))
                {
                    // GetUserInfo names the user after UserKey, which a later LY start reads back
                    // as the LY id.
                    UserKey = LyUserInfo.Instance.EvritraID;
                    var lantanex = new LantanexJsonModel()
                    {

                        openId = LyUserInfo.Instance.EvritraID,
                        loginPlatform = "LX"
                    };
                    result = GetUserInfo(lantanex);
                }
                else
                {
                    result = await GetUserInfoByToken();
                }



                if (ChangeLoginStatus)
                {
                    if (result)
                    {
                        CurrentLoginStatus = LoginStatus.Loading;
                        CurrentLoginStatus = LoginStatus.Suc;
                    }
                    else
                    {
                        CurrentLoginStatus = LoginStatus.Fail;
                    }
                }
                return result;
            });
            CommonLibrary.Categories.CommonCategory.LogException(task);
            return task;
        }

        #region SDK回调
        /// <summary>
        /// Passed to BRILEZO_LidInit in LYAutoLoginAsync.
        /// </summary>
        public LyHelper.BRILEZO_LOGIN_CALLBACK LOGIN_CALLBACK;
        public LyHelper.BRILEZO_LOGOUT_CALLBACK LOGOUT_CALLBACK;

        /// <summary>
        /// The SDK passes login JSON here. Only the token is kept, and LYAutoLoginAsync reads it
        /// back from LyUserInfo.
        /// </summary>
        private void LoginCallBack(StringBuilder stringBuilder)
        {
            LoginContentJsonModel loginContent = JsonConvert.DeserializeObject<LoginContentJsonModel>(stringBuilder.ToString());
            LyUserInfo.Instance.Token = loginContent.LoginInfo.Token;
        }
        /// <summary>
        /// Logout notices from the SDK are received but not acted on.
        /// </summary>
        private void LogoutCallBack(int errorCode)
        {

        }
        #endregion

        /// <summary>
        /// Posts the current accessToken to getUserOrders. The method returns (true, list) only
        /// when the list has at least one order. A failed call, a null list and an empty list all
        /// give (false, null).
        /// </summary>
        public async Task<(bool,List<OrderModel>)> GetHistoricalOrders()
        {
            return await Task.Run(()=> {

                var requestJsonModel = LantanexJsonModel.GetUserTokenLoginModel(accessToken);
                var request = new RestRequest(AccountConfig.PayServerUrl + "user/info/getUserOrders", Method.POST);
                request.AddJsonBody(requestJsonModel);
                var response = restClient.Post<UserOrdersModel>(request);
                if (IsResultOK(response))
                {
                    if (response.Data.data?.Count>0)
                    {
                        return (true, response.Data.data);
                    }
                }
                return (false, null);
            });
        }
    }



}
