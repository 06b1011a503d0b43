/*
 * Signs in with WeChat through the OAuth page. The base class captures the redirect, and this
 * class reads its code parameter and exchanges it with WeChat for an openid and access token. It
 * then looks the openid up on the account server through ServerCommunicateManager. WeChat's
 * profile endpoint supplies a nickname and a head image, which is downloaded and stored as base64.
 * GetAccountById skips WeChat entirely and maps the server account the same way.
 */
using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.ServerCommunicate;
using RestSharp;
using System;
using System.Linq;

namespace TorlaVex.Account.Login
{
    internal class WechatLogin : TorlavexLogin
    {
        private readonly ServerCommunicateManager scm;

        public override string Login_WebURL => StaticConfig.StaticConfig.WeChatLogin_WebURL;
        /// <summary>
        /// Must equal the host of the base class's redirect address, because NavigationURLIsMatch
        /// compares only this host.
        /// </summary>
        private string RedirectHost = @"www.login-redirect.example";

        public WechatLogin(ServerCommunicateManager scm)
        {
            this.scm = scm;
        }

        public override AccountInfo GetAccountByRedirectUrl(string url)
        {
            // code is null when the redirect carries none.
            string code = Get3rdUserPrimaryKeyValueByName(new Uri(url), "code");

            if (code != null)
            {
                var keyres = GetWeChatUserKeyByCode(code);
                // Both a null result and an empty openid count as a failed exchange.
                if (keyres != null && !string.IsNullOrEmpty(keyres.openid))
                {
                    string openId = keyres.openid;
                    var account = scm.GetTorlavexAccountById(openId, Common.Enums.AccountCategory.Wechat);
                    // The profile is fetched before the account check, so this request is made
                    // even when the server has no account.
                    var user=GetUserInfoByOpenId (keyres.access_token, openId);
                    // No server account means no login, whatever WeChat returned.
                    if (account == null)
                    {
                        return null;
                    }

                    // Id takes the server's LoginId and UserName takes the server's Id;
                    // GetAccountById and WxOfficialLogin.LoginById use the same mapping.
                    AccountInfo info = new AccountInfo
                    {
                        CacheTime = DateTime.Now,
                        Id = account.LoginId,
                        IsVip = account.IsVip,
                        LoginType = Common.Enums.AccountCategory.Wechat,
                        UserName = account.Id,
                        VipExpired = account.Expired,
                        Token = account.Token,
                    };

                    // Functions stays unset when the server sends none.
                    if (account.Functions != null)
                    {
                        info.Functions = account.Functions.Select(c => new Model.Function()
                        {
                            DateExpired = c.DateExpired,
                            FunctionId = c.FunctionId,
                            PurchaseType = c.PurchaseType,
                            TimeStart = c.TimeStart,
                            UseNumber = c.UseNumber
                        }).ToArray();
                    }
                    // Without a profile the account is still returned, just without nickname and
                    // head image.
                    if (user != null)
                    {
                        info.HeadImage = DownloadHeadImg(user.headimgurl);
                        info.NickName = user.nickname;
                    }

                    return info;
                }
            }

            return null;
        }

        private WechatUserInfoResponseModel GetUserInfoByOpenId(string accessToken,string openId)
        {
            var restclient = new RestClient();
            string uri = StaticConfig.StaticConfig.WeChatApi_Host + "/sns/userinfo?access_token=" + accessToken + "&openid=" + openId + "&lang=zh_CN";
            var request = new RestRequest(uri, Method.GET);
            // Forces JSON handling so RestSharp deserializes the body whatever content type the
            // server reports.
            request.OnBeforeDeserialization = resp =>
            {
                resp.ContentType = "application/json";
            };
            var response = restclient.Get<WechatUserInfoResponseModel>(request);
            return response.Data;
        }

        public override AccountInfo GetAccountById(string userId)
        {
            var account = scm.GetTorlavexAccountById(userId, Common.Enums.AccountCategory.Wechat);
            if (account == null)
            {
                return null;
            }

            AccountInfo info = new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = account.LoginId,
                IsVip = account.IsVip,
                LoginType = Common.Enums.AccountCategory.Wechat,
                UserName = account.Id,
                VipExpired = account.Expired,
                Token = account.Token,
            };

            if (account.Functions != null)
            {
                info.Functions = account.Functions.Select(c => new Model.Function()
                {
                    DateExpired = c.DateExpired,
                    FunctionId = c.FunctionId,
                    PurchaseType = c.PurchaseType,
                    TimeStart = c.TimeStart,
                    UseNumber = c.UseNumber
                }).ToArray();
            }

            return info;
        }

        /// <summary>
        /// Exchanges the authorization code for an access token and openid at WeChat's oauth2
        /// access_token endpoint.
        /// </summary>
        private WechatLoginResponseModel GetWeChatUserKeyByCode(string code)
        {
            var restclient = new RestClient();
            var url = $"{StaticConfig.StaticConfig.WeChatApi_Host}/sns/oauth2/access_token?grant_type=authorization_code&appid=YOUR_WECHAT_APP_ID&secret=YOUR_WECHAT_APP_SECRET&code="+code;
            var request=new RestRequest(url,Method.GET);
            // Same JSON override as in GetUserInfoByOpenId.
            request.OnBeforeDeserialization = resp => { 
                resp.ContentType = "application/json"; 
            };
            var response = restclient.Get <WechatLoginResponseModel>(request);

            // Data holds whatever deserialized, possibly an object with empty fields, so the
            // caller checks openid rather than only null.
            return response.Data;
        }



        public override bool NavigationURLIsMatch(Uri url)
        {
            // Host-only comparison: path and query are ignored, so any page on the redirect host
            // ends the login.
            return url.Host.Equals(RedirectHost);
        }

        /// <summary>
        /// Returns the value of the named query parameter, matched case-insensitively, or null.
        /// Example: "?code=abc&amp;state=1" with name "code" becomes "code=abc&amp;state=1", splits
        /// into "code=abc" and "state=1", and yields "abc". Pairs that do not split into exactly
        /// two parts, such as "code" or "code=a=b", are skipped. The value is not URL-decoded.
        /// </summary>
        protected string Get3rdUserPrimaryKeyValueByName(Uri url, string keyName)
        {
            // Removing every '?' drops the leading one that Uri.Query includes.
            var query = url.Query.Replace("?", "");

            var pairs = query.Split('&');

            //找出关键参数 key
            var pair = pairs.FirstOrDefault(v =>
            {
                if (!string.IsNullOrWhiteSpace(v))
                {
                    var parts = v.Split('=');
                    if (parts.Length == 2 && parts[0].Equals(keyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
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

        private string DownloadHeadImg(string url)
        {
            // A profile without a head image has an empty address, and the account keeps no
            // image, as when the download fails.
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            var restclient = new RestClient();
            var request = new RestRequest(url,Method.GET);
            // The raw image bytes become a base64 string so the picture can be kept in
            // AccountInfo.HeadImage as text.
            byte[] result = restclient.DownloadData(request);
            return result == null ? null : BytesToBase64(result);
        }

        private string BytesToBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }
    }
}
