/*
 * Manages sign-in through the native BRILEZO library and turns the resulting token into an account
 * fetched from the back end. Init must succeed before any other SDK call, so each public method
 * first calls Init if needed. The token lives in evritraToken; the SDK's login callback sets it,
 * the logout callback clears it, and TryGetToken can read it back from the SDK status. Login
 * exchanges the token for an account, LoginById requires a token but looks the account up by id
 * and maps its purchased functions, and GetDeviceId asks the SDK for the device identifier.
 */
using TorlaVex.Account.Interface;
using TorlaVex.Account.EvritraChannel;
using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;

namespace TorlaVex.Account.Login
{
    internal class EvritraLogin : ILoginout
    {
        ServerCommunicateManager scm;
        private string evritraToken = null;
        private string evritraId = null;
        private bool isInit = false;

        public bool IsDebug { get; set; }

        public string EvritraToken { get => evritraToken;  }
        public string EvritraId { get => evritraId;  }


        /// <summary>
        /// These delegates are held in fields for the object's lifetime because native code keeps
        /// only their function pointers. If they were created inline, the garbage collector could
        /// reclaim them while the SDK still calls back.
        /// </summary>
        BRILEZO_LOGIN_CALLBACK LOGIN_CALLBACK;
        BRILEZO_LOGOUT_CALLBACK LOGOUT_CALLBACK;

        public EvritraLogin(ServerCommunicateManager scm)
        {
            this.scm = scm;
            LOGIN_CALLBACK = new BRILEZO_LOGIN_CALLBACK(LoginCallback);
            LOGOUT_CALLBACK = new BRILEZO_LOGOUT_CALLBACK(LogoutCallback);
        }

        /// <summary>
        /// Success is a return of exactly 0. Any other code leaves isInit false, and the next
        /// public call retries.
        /// </summary>
        internal bool Init()
        {
            int ret = EvritraSDK.BRILEZO_LidInit(new StringBuilder(string.Format(appInfoFormat,ServerCommunicateManager.MchId, ServerCommunicateManager.AppId, ServerCommunicateManager.EvritraKey)), LOGIN_CALLBACK, LOGOUT_CALLBACK);
            isInit = 0 == ret;
            return isInit;
        }
        /// <summary>
        /// The doubled braces are escapes in string.Format, so the result is a JSON object with
        /// mchId, appid and key fields. The key order is fixed by this template.
        /// </summary>
        static string appInfoFormat = "{{\"mchId\":\"{0}\",\"appid\":\"{1}\",\"key\":\"{2}\"}}";

        /// <summary>
        /// Receives the token from the SDK. If it arrives blank, the token is read again from the
        /// login status, so evritraToken may still end up null.
        /// </summary>
        public void LoginCallback(StringBuilder loginInfo)
        {            
            evritraToken = loginInfo.ToString();
            if (string.IsNullOrWhiteSpace(evritraToken))
            {
                evritraToken = TryGetToken();
            }            
        }

        /// <summary>
        /// Any logout notification, whatever the error code, drops the cached token, so the next
        /// Login starts over.
        /// </summary>
        public void LogoutCallback(int error)
        {
            evritraToken = null;
        }

        /// <summary>
        /// The order is: cached token, then the SDK's stored status, and only then the interactive
        /// window. A returning user therefore sees no prompt.
        /// </summary>
        public AccountInfo Login()
        {
            if (!isInit)
            {
                Init();
            }
            if (isInit)
            {
                if (string.IsNullOrWhiteSpace(evritraToken))
                {
                    evritraToken = TryGetToken();
                }
                if (!string.IsNullOrWhiteSpace(evritraToken))
                {
                    return GetAccountByToken(evritraToken);
                }
                else
                {
                    // The native window runs on the UI thread with the main window as its parent,
                    // and Dispatcher.Invoke blocks until it returns. The check below finds a token
                    // only if LoginCallback has already run by then.
                    IntPtr handle = IntPtr.Zero;
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 获取当前活动窗口的句柄
                        handle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                        // 调用 BRILEZO_LidLogin 方法
                        EvritraSDK.BRILEZO_LidLogin(handle);
                    });
                    if (!string.IsNullOrWhiteSpace(evritraToken))
                    {
                        return GetAccountByToken(evritraToken);
                    }
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// evritraId is refreshed from the server manager after every lookup, even when no account
        /// comes back.
        /// </summary>
        private AccountInfo GetAccountByToken(string evritraToken)
        {
            var model = scm.GetEvritraAccountByToken(evritraToken);
            evritraId = scm.EvritraID;
            if (model == null) return null;
            return new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = model.Id,
                IsVip = model.IsVip,
                LoginType = AccountCategory.Evritra,
                UserName = model.Id,
                VipExpired = model.Expired,
                Token = model.Token,
            };
        }

        /// <summary>
        /// Reserves a 10 KiB character buffer for the status text. Empty text yields null;
        /// otherwise the token is returned only when loginInfo.loginstatus is true.
        /// </summary>
        private string TryGetToken()
        {
            var sb = new StringBuilder(1024 * 10);
            var ret = EvritraSDK.BRILEZO_LidGetLoginStatus(sb, sb.Capacity);
            string status = sb.ToString();
            if (!string.IsNullOrEmpty(status))
            {
                JToken loginInfo = JObject.Parse(sb.ToString())["loginInfo"];
                if ((bool)loginInfo["loginstatus"])
                {
                    return (string)loginInfo["token"];
                }
            }
            return null;
        }

        /// <summary>
        /// The token serves only as proof that a session exists. The account itself is fetched by
        /// the given id, and null is returned whenever no token can be found.
        /// </summary>
        public AccountInfo LoginById(string id)
        {
            if (!isInit)
            {
                Init();
            }
            if (isInit)
            {
                if (string.IsNullOrWhiteSpace(evritraToken))
                {
                    evritraToken = TryGetToken();
                }
                if (string.IsNullOrWhiteSpace(evritraToken))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            var model = scm.GetEvritraAccountById(id);
            if (model == null) return null;
            var info = new AccountInfo
            {
                CacheTime = DateTime.Now,
                Id = model.Id,
                IsVip = model.IsVip,
                LoginType = AccountCategory.Evritra,
                UserName = model.Id,
                VipExpired = model.Expired,
                Token = model.Token,
            };
            // Functions stays null when the server sends none. Otherwise each entry is copied
            // field by field into this assembly's own Function type.
            if (model.Functions != null)
            {
                info.Functions = model.Functions.Select(c => new Model.Function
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
        /// Runs on the UI thread, like BRILEZO_LidLogin. The token itself is cleared only through
        /// LogoutCallback.
        /// </summary>
        public void Logout()
        {
            if (!isInit)
            {
                Init();
            }
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                EvritraSDK.BRILEZO_LidLogout();
            });
        }

        public string GetDeviceId()
        {
            try
            {
                if (!isInit)
                {
                    Init();
                }
                // Builds the same JSON app description as Init. Any exception, including a missing
                // DLL, produces an empty string instead of an error.
                StringBuilder appInfo = new StringBuilder(string.Format(appInfoFormat, ServerCommunicateManager.MchId, ServerCommunicateManager.AppId, ServerCommunicateManager.EvritraKey));
                StringBuilder buf = new StringBuilder(1024 * 10);
                EvritraSDK.BRILEZO_GetDeviceID(appInfo,buf,buf.Capacity);
                return buf.ToString();
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
