/*
 * Builds the browser authorization address for the payment provider's sign-in and recognizes the
 * redirect that comes back from it. A web view loads Login_WebURL and passes each navigation to
 * NavigationURLIsMatch; once a navigation carries a userId query pair, GetAccountByRedirectUrl
 * pulls that value out and asks the server manager for the account. Accounts found this way are
 * recorded with the Torlavex category, not as a separate channel. GetAccountById repeats the
 * lookup for a stored id and also carries the token.
 */
using TorlaVex.Account.Interface;
using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using System;
using System.Linq;
using System.Text;

namespace TorlaVex.Account.Login
{
    internal class AlipayLogin : TorlavexLogin
    {
        /// <summary>
        /// The redirect is embedded in Login_WebURL only in percent-encoded form. Its host must
        /// stay equal to RedirectHost, or NavigationURLIsMatch will never fire.
        /// </summary>
        public const string ALILogin_WebURL_Arg_Redirect = "https://pay.payportal.example/appPay/api/authorize/callback/alipay";

        private ServerCommunicateManager scm;
        private string RedirectHost = "pay.payportal.example";

        private string appId = null;

        public AlipayLogin(string appId, ServerCommunicateManager scm)
        {
            this.scm = scm;
            this.appId = appId;
        }

        /// <summary>
        /// Fills the configured template with appId as argument 0 and the encoded redirect as
        /// argument 1, so the template's placeholders must follow that order.
        /// </summary>
        public override string Login_WebURL
        {
            get => String.Format(StaticConfig.StaticConfig.ALILogin_WebURL, appId, UrlEncode(ALILogin_WebURL_Arg_Redirect));
        }

        /// <summary>
        /// Escapes every UTF-8 byte, letters included, as "%" plus lowercase hex; for example "a/"
        /// becomes "%61%2f". The result is longer than with selective escaping, but it still
        /// decodes to the same text.
        /// </summary>
        private string UrlEncode(string str)
        {
            StringBuilder builder = new StringBuilder();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append("%" + Convert.ToString(bytes[i], 16));
            }
            return builder.ToString();
        }

        /// <summary>
        /// The userId value is passed to the server exactly as it appears in the query. As in
        /// GetAccountById, Id takes the server's LoginId while UserName takes its Id.
        /// </summary>
        public override AccountInfo GetAccountByRedirectUrl(string url)
        {
            var userId = Get3rdUserPrimaryKeyValueByName(new Uri(url), "userId");
            var model = scm.GetTorlavexAccountById(userId, AccountCategory.Torlavex);
            if (model == null) return null;
            return new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = model.LoginId,
                IsVip = model.IsVip,
                LoginType = AccountCategory.Torlavex,
                UserName = model.Id,
                VipExpired = model.Expired,
                Token = model.Token,
            };
        }

        /// <summary>
        /// A null result from the server manager becomes a null AccountInfo, the same signal
        /// GetAccountByRedirectUrl uses for "no account".
        /// </summary>
        public override AccountInfo GetAccountById(string userId)
        {
            var model = scm.GetTorlavexAccountById(userId, AccountCategory.Torlavex);
            if (model == null) return null;
            return new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = model.LoginId,
                IsVip = model.IsVip,
                LoginType = AccountCategory.Torlavex,
                UserName = model.Id,
                VipExpired = model.Expired,
                Token = model.Token,
            };
        }

        /// <summary>
        /// Only a pair whose key is exactly "userId" counts, with case respected, and it must split
        /// into exactly two parts. So "?userId=42&amp;x=1" matches, but "?UserId=42" and
        /// "?userId=a=b" do not.
        /// </summary>
        public override bool NavigationURLIsMatch(Uri url)
        {
            var isRedirectHost = url.Host.Equals(RedirectHost);
            if (isRedirectHost)
            {
                var queryStr = url.Query.Replace("?", "");
                var pairs = queryStr.Split('&');
                foreach (var pair in pairs)
                {
                    var parts = pair.Split('=');
                    if (parts.Count() == 2)
                        if (parts[0] == "userId")
                            return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike NavigationURLIsMatch, the key compares without regard to case, and blank segments
        /// such as those left by "&amp;&amp;" are skipped. Returns null when no matching pair
        /// exists.
        /// </summary>
        protected string Get3rdUserPrimaryKeyValueByName(Uri url,string keyName)
        {
            string queryStr = url.Query.Replace("?", "");
            string[] pairs = queryStr.Split('&');
            var pair = pairs.FirstOrDefault(v => {
                if (!String.IsNullOrWhiteSpace(v))
                {                    
                    var parts = v.Split('=');
                    if (parts.Length == 2 && parts[0].Equals(keyName, StringComparison.OrdinalIgnoreCase))                    
                        return true;
                }
                return false;
            });
            if (pair == null) return null;
            return pair.Split('=')[1];
        }
    }
}
