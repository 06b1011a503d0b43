/*
 * Keeps one account session for the whole process: the signed-in user, their VIP and function
 * data, and the login status. Each login, refresh and logout goes to a per-category ILoginout
 * provider, and the result is stored through AccountCacheDataHelper. Initialize must run before
 * Instance is read, because it builds the server client, the cache helper and the provider map
 * that every method shares. The device-id, manual and refresh logins run on the thread pool,
 * replace or patch CurrentAccount, write the cache except for the None category, and report
 * progress through SetLoginStatus. LoginByAuto restores a session from the cache at startup. The
 * last members choose and build the window used for QR-code login.
 */
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using TorlaVex.Account.Interface;
using TorlaVex.Account.Login;
using TorlaVex.Account.Model;
using TorlaVex.Account.Utility;
using TorlaVex.Common.Args;
using TorlaVex.Common.Enums;
using TorlaVex.Common.Utility;
using TorlaVex.ServerCommunicate;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TorlaVex.Account
{
    /// <summary>
    /// Built only by Initialize through the private constructor, so every caller shares the object
    /// returned by Instance.
    /// </summary>
    public class AccountManager
    {
        /// <summary>
        /// 每一次登录后都会刷新过期日期，超过此时间则需要重新登录
        /// </summary>
        public const int AccountCacheValidPeriod = 14;
        private string alipayAppID;
        private string appPackageName;
        /// <summary>
        /// One server client, shared by the providers that take it and by the device-id and
        /// use-count calls below.
        /// </summary>
        private ServerCommunicateManager scm;
        /// <summary>
        /// Cache helper tied to the package name, so apps with different package names keep
        /// separate cached accounts.
        /// </summary>
        private AccountCacheDataHelper acdh;
        /// <summary>
        /// 登录验证方式字典
        /// </summary>
        private Dictionary<AccountCategory, ILoginout> LoginoutDic;
        private static AccountManager instance;
        /// <summary>
        /// Guards cache file writes and deletes made from concurrent thread-pool tasks; the cache
        /// read in LoginByCache does not take it.
        /// </summary>
        private object lockObj = new object();

        /// <summary>
        /// 使用新窗口登录
        /// </summary>
        public bool LoginUseNewWindow { get; set; } = true;

        /// <summary>
        /// 构造账户管理类
        /// </summary>
        /// <param name="alipayId"></param>
        /// <param name="appPackageName"></param>
        /// <param name="authSalt"></param>
        /// <param name="mhcId"></param>
        /// <param name="appId"></param>
        /// <param name="privateKey"></param>
        private AccountManager(string alipayId, string appPackageName, string authSalt, string mhcId, string appId, string privateKey, string versionCode)
        {
            this.alipayAppID = alipayId;
            this.appPackageName = appPackageName;
            scm = new ServerCommunicateManager(alipayId, appPackageName, authSalt, mhcId, appId, privateKey, versionCode);
            acdh = new AccountCacheDataHelper(appPackageName);
            // Every category a caller may pass must be a key here, or the dictionary indexer
            // throws KeyNotFoundException; the store login is filed under None.
            LoginoutDic = new Dictionary<AccountCategory, ILoginout>()
            {
                {AccountCategory.Alipay, new AlipayLogin(alipayId,scm)},
                {AccountCategory.Wechat, new WechatLogin(scm)},
                {AccountCategory.None, new MicrosoftStoreLogin() },
                {AccountCategory.Evritra, new EvritraLogin(scm) },
                {AccountCategory.WxOfficialOpenId, new WxOfficialLogin(scm)}
            };
            // Placeholder account, so CurrentAccount is not null before any login; Logout restores
            // the same values.
            CurrentAccount = new AccountInfo()
            {
                IsVip = false,
                Id = "0",
                UserName = "Unknow"
            };
        }

        public static AccountManager Instance
        {
            get
            {
                // Reading Instance before Initialize throws instead of handing back null.
                if (instance == null)
                {
                    throw new NullReferenceException("Must initialize account manager befor you use");
                }
                return instance;
            }
        }

        /// <summary>
        /// 初始化（调用此方法后才可以使用账户管理类）
        /// </summary>
        /// <param name="alipayId"></param>
        /// <param name="appPackageName"></param>
        /// <param name="authSalt"></param>
        public static void Initialize(string alipayId, string appPackageName, string authSalt, string evritraMch, string evritraApp, string evritraPrivateKey, string versionCode)
        {
            // Each call replaces the instance, which drops the previous account state and every
            // LoginStatusChanged subscriber.
            instance = new AccountManager(alipayId, appPackageName, authSalt, evritraMch, evritraApp, evritraPrivateKey, versionCode);
        }

        /// <summary>
        /// 当前用户
        /// </summary>
        public AccountInfo CurrentAccount { get; private set; }

        /// <summary>
        /// 当前账户登录状态
        /// </summary>
        public LoginStatus LoginStatus { get; private set; }

        /// <summary>
        /// 当登录状态发生改变时
        /// </summary>
        public event EventHandler<LoginStatusArgs> LoginStatusChanged;

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLogin => LoginStatus == LoginStatus.LoginSuccess;

        /// <summary>
        /// 联想登录的返回值Token（如果未登录返回空）
        /// </summary>
        public string EvritraToken => (LoginoutDic[AccountCategory.Evritra] as EvritraLogin)?.EvritraToken ?? "";

        /// <summary>
        /// 联想登录返回的Id（如果未登录返回空）
        /// </summary>
        public string EvritraId => (LoginoutDic[AccountCategory.Evritra] as EvritraLogin)?.EvritraId ?? "";

        /// <summary>
        /// 从缓存中登录
        /// </summary>
        private bool LoginByCache()
        {
            // The helper returns null when the cache file is missing or its entry is rejected; on
            // success only CurrentAccount changes, and the caller sets the status.
            var is_success = acdh.GetAccountFromCache(this.appPackageName);
            if (is_success != null)
            {
                this.CurrentAccount = is_success;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// DeviceId登录（使用默认的登录类型）
        /// </summary>
        /// <param name="accountCategory"></param>
        /// <returns></returns>
        public Task<bool> LoginByDeviceId(AccountCategory accountCategory)
        {
            return Task.Run(() =>
            {
                SetLoginStatus(LoginStatus.LogingIn);

                // The device id comes from the provider of the given category, and the server
                // looks up the account bound to it.
                var acInfo = scm.GetTorlavexAccountByDeviceId(GetDeviceId(accountCategory));
                //登录成功
                if (acInfo != null)
                {
                    // The server's LoginId becomes Id and its Id becomes UserName; CacheTime is
                    // set to now, which starts the age that LoginByAuto checks.
                    CurrentAccount = new AccountInfo()
                    {
                        CacheTime = DateTime.Now,
                        Id = acInfo.LoginId,
                        IsVip = acInfo.IsVip,
                        UserName = acInfo.Id,
                        VipExpired = acInfo.Expired,
                        Token = acInfo.Token
                    };
                    // The cache is written before LoginSuccess is raised, so a status handler that
                    // reads the cache already sees this account.
                    SaveOrUpdateAccountCache();
                    SetLoginStatus(LoginStatus.LoginSuccess);
                    return true;
                }
                SetLoginStatus(LoginStatus.LoginError);
                return false;
            });
        }

        /// <summary>
        /// 手动登录
        /// </summary>
        /// <param name="accountCategory"></param>
        /// <returns></returns>
        public Task<bool> LoginByManual(AccountCategory accountCategory)
        {
            return Task.Run(() =>
            {
                SetLoginStatus(LoginStatus.LogingIn);
                // The provider returns a complete AccountInfo, or null on failure, which leads to
                // LoginError.
                var result = LoginoutDic[accountCategory].Login();
                if (result != null)
                {
                    CurrentAccount = result;
                    SaveOrUpdateAccountCache();
                    SetLoginStatus(LoginStatus.LoginSuccess);
                    return true;
                }
                SetLoginStatus(LoginStatus.LoginError);
                return false;
            });
        }

        /// <summary>
        /// Same re-query as RefreshCurrentAccount, but it never changes LoginStatus or raises
        /// events; it returns false when not logged in or when the provider returns null.
        /// </summary>
        public Task<bool> RefreshCurrentAccountWithoutNotify()
        {
            return Task.Run(() =>
            {
                if (LoginStatus == LoginStatus.LoginSuccess)
                {
                    var id = CurrentAccount.Id;
                    //联想登陆的Token是动态的，因此要特殊处理
                    if (CurrentAccount.LoginType == AccountCategory.Evritra)
                    {
                        id = EvritraId;
                    }
                    // The account is queried again by id, and the result only patches the existing
                    // account.
                    var newAccount = LoginoutDic[CurrentAccount.LoginType].LoginById(id);
                    if (newAccount != null)
                    {
                        // Only the VIP flag, expiry, functions and token are copied; Id, UserName,
                        // LoginType and CacheTime are kept, so the cached entry keeps its original
                        // age.
                        CurrentAccount.IsVip = newAccount.IsVip;
                        CurrentAccount.VipExpired = newAccount.VipExpired;
                        CurrentAccount.Functions = newAccount.Functions;
                        CurrentAccount.Token = newAccount.Token;
                        //UWP商店登陆除外
                        if (CurrentAccount.LoginType != AccountCategory.None)
                        {
                            SaveOrUpdateAccountCache();
                        }
                        return true;
                    }
                }
                return false;
            });
        }

        /// <summary>
        /// Raises LogingIn and then LoginSuccess or LoginError; when the status is not
        /// LoginSuccess, it returns false without raising any event.
        /// </summary>
        public Task<bool> RefreshCurrentAccount()
        {
            return Task.Run(() =>
            {
                if (LoginStatus == LoginStatus.LoginSuccess)
                {
                    SetLoginStatus(LoginStatus.LogingIn);

                    var id = CurrentAccount.Id;
                    //联想登陆的Token是动态的，因此要特殊处理
                    if (CurrentAccount.LoginType == AccountCategory.Evritra)
                    {
                        id = EvritraId;
                    }
                    var newAccount = LoginoutDic[CurrentAccount.LoginType].LoginById(id);
                    if (newAccount != null)
                    {
                        CurrentAccount.IsVip = newAccount.IsVip;
                        CurrentAccount.VipExpired = newAccount.VipExpired;
                        CurrentAccount.Functions = newAccount.Functions;
                        CurrentAccount.Token = newAccount.Token;
                        //UWP商店登陆除外
                        if (CurrentAccount.LoginType != AccountCategory.None)
                        {
                            SaveOrUpdateAccountCache();
                        }
                        SetLoginStatus(LoginStatus.LoginSuccess);
                        return true;
                    }
                    // On failure the old account data stay in CurrentAccount, and only the status
                    // changes.
                    SetLoginStatus(LoginStatus.LoginError);
                }
                return false;
            });
        }
        
        public void DeleteCurrentAccount()
        {

        }

        /// <summary>
        /// 自动登录（先从缓存登录，若有账户登录则刷新到最新的账户信息）
        /// </summary>
        public bool LoginByAuto()
        {
            // The store login is started without being awaited, so this returns true before it
            // finishes; the outcome arrives through LoginStatusChanged.
            if (UWPPlatformCheckTool.IsRunningAsUwp)
            {
                LoginByManual(AccountCategory.None);
                return true;
            }
            var is_cache_login = LoginByCache();
            if (is_cache_login)
            {
                // The age is checked only when the cached date is not today; an entry cached
                // earlier today is accepted as it is.
                if (CurrentAccount.CacheTime.Date != DateTime.Now.Date)
                {
                    //可能使用另一台查询并续期了VIP
                    if ((DateTime.Now - CurrentAccount.CacheTime.Date).Days > AccountCacheValidPeriod)
                    {
                        // Whole days are counted from midnight of the cached date: cached on the
                        // 1st, a check at any hour on the 16th gives 15 days, which is over 14,
                        // while the 15th gives 14 and is kept.
                        DeleteAccountCache();
                        SetLoginStatus(LoginStatus.LoginError);
                        return false;
                    }
                    else
                    {
                        //联想登录时为了使联想SDK后台静默登陆而必须再次初始化
                        if (CurrentAccount.LoginType == AccountCategory.Evritra)
                        {
                            LoginoutDic[AccountCategory.Evritra].Login();
                        }
                        // LoginSuccess must be set first, because
                        // RefreshCurrentAccountWithoutNotify does nothing unless the status is
                        // LoginSuccess; the refresh is not awaited, so the latest VIP data arrive
                        // after this returns.
                        SetLoginStatus(LoginStatus.LoginSuccess);
                        RefreshCurrentAccountWithoutNotify();
                        return true;
                    }
                }
                else
                {
                    //联想登录时为了使联想SDK后台静默登陆而必须再次初始化
                    if (CurrentAccount.LoginType == AccountCategory.Evritra)
                    {
                        LoginoutDic[AccountCategory.Evritra].Login();
                    }
                    // Same order as above: success first so the background refresh passes its
                    // status check.
                    SetLoginStatus(LoginStatus.LoginSuccess);
                    RefreshCurrentAccountWithoutNotify();
                    return true;
                }
            }
            else
            {
                SetLoginStatus(LoginStatus.LoginError);
                return false;
            }
        }

        /// <summary>
        /// 手动登出
        /// </summary>
        public void Logout()
        {
            if (CurrentAccount != null)
            {
                if(UWPPlatformCheckTool.IsRunningAsUwp)
                {
                    // Under UWP this throws, and nothing is logged out or deleted.
                    throw new InvalidOperationException("UWP Program can't use logout by manually");
                }
                // The provider logs out first, then the cache is removed and the placeholder
                // account is restored; LoginError also serves as the logged-out status.
                LoginoutDic[CurrentAccount.LoginType].Logout();
                DeleteAccountCache();
                this.CurrentAccount = new AccountInfo()
                {
                    IsVip = false,
                    Id = "0",
                    UserName = "Unknow"
                };
                SetLoginStatus(LoginStatus.LoginError);
            }
        }

        /// <summary>
        /// 开启调试模式（不使用发行版的登陆服务器）
        /// </summary>
        public void DebugModel()
        {
            // Points the server client away from the release server and puts every provider into
            // debug mode; it affects only calls made afterwards.
            scm.SetPublishStatus(false);
            LoginoutDic.Values.ToList().ForEach(v => v.IsDebug = true);
        }

        private void DeleteAccountCache()
        {
            lock (lockObj)
            {
                acdh.DeleteAccountInfo();
            }
        }

        private void SaveOrUpdateAccountCache()
        {
            lock (lockObj)
            {
                // The None category, the store login, is never written to disk.
                if (CurrentAccount != null)
                {
                    //微软商店不支持
                    if (CurrentAccount.LoginType != AccountCategory.None)
                    {
                        acdh.SaveOrUpdateAccountInfo(CurrentAccount);
                    }
                }
            }
        }

        /// <summary>
        /// The event runs on the calling thread, which is a thread-pool thread for the Task.Run
        /// methods, so WPF subscribers must marshal to the Dispatcher.
        /// </summary>
        private void SetLoginStatus(LoginStatus loginStatus)
        {
            this.LoginStatus = loginStatus;
            LoginStatusChanged?.Invoke(this, new LoginStatusArgs(loginStatus));
        }

        /// <summary>
        /// 消耗一次试用
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="accountToken"></param>
        /// <returns></returns>
        public async Task<bool> ReduceFunctionUseNumber(string functionId, string accountToken)
        {
            // The server call runs off the calling thread; the code after the await resumes on the
            // captured context if there is one.
            var result = await Task.Run(() =>
            {
                return scm.ReduceUseCount(functionId, accountToken);
            });

            // A null server reply returns false and leaves the account unchanged.
            if (result != null)
            {
                CurrentAccount.IsVip = result.IsVip;
                CurrentAccount.VipExpired = result.Expired;
                if (result.Functions != null)
                {
                    // Server function entries are copied into Model.Function; when the reply has
                    // no functions, the old array is kept.
                    CurrentAccount.Functions = result.Functions.Select(v => new Model.Function()
                    {
                        UseNumber = v.UseNumber,
                        DateExpired = v.DateExpired,
                        FunctionId = v.FunctionId,
                        PurchaseType = v.PurchaseType,
                        TimeStart = v.TimeStart
                    }).ToArray();
                }
                CurrentAccount.Token = result.Token;
                SaveOrUpdateAccountCache();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取当前登录的设备Id
        /// </summary>
        /// <param name="accountCategory">&lt枚举类型&gt;</param>
        /// <returns></returns>
        public string GetDeviceId(AccountCategory accountCategory)
        {
            // The device id comes from the provider registered for the category.
            return LoginoutDic[accountCategory].GetDeviceId();
        }

        /// <summary>
        /// While these are null, CreateQrcodeWindow uses the built-in QrcodeWindow and
        /// QrcodeWindowVm and the main window as owner.
        /// </summary>
        private Type _qrcodeWindowType;
        private Type _qrcodeWindowVmType;
        private Window _qrcodeWindowOwner;
        /// <summary>
        /// 设置扫码登录界面，Vm
        /// </summary>
        /// <typeparam name="TWindow"></typeparam>
        /// <typeparam name="TVm"></typeparam>
        /// <param name="owner"></param>
        public void RegQrcodeWindow<TWindow, TVm>(Window owner = null)
            where TWindow : Window, new()
            where TVm : IQrcodeWindowVm, new()
        {
            // The new() constraints guarantee the parameterless constructors that
            // Activator.CreateInstance needs later.
            _qrcodeWindowType = typeof(TWindow);
            _qrcodeWindowVmType = typeof(TVm);
            _qrcodeWindowOwner = owner;
        }

        /// <summary>
        /// 设置为默认窗口
        /// </summary>
        public void SetQrcodeWindowToDefault()
        {
            _qrcodeWindowType = null;
            _qrcodeWindowVmType = null;
            _qrcodeWindowOwner = null;
        }

        /// <summary>
        /// Creates a WPF window, so it must be called on the UI thread; the view model is returned
        /// through vm and also set as DataContext.
        /// </summary>
        public Window CreateQrcodeWindow(out IQrcodeWindowVm vm)
        {
            Window window = null;
            if (_qrcodeWindowType == null)
            {
                window = new QrcodeWindow();
            }
            else
            {
                window = Activator.CreateInstance(_qrcodeWindowType) as Window;
            }

            if (_qrcodeWindowVmType == null)
            {
                vm = new QrcodeWindowVm();
            }
            else
            {
                vm = Activator.CreateInstance(_qrcodeWindowVmType) as IQrcodeWindowVm;
            }

            // With no registered owner, the application's main window becomes owner, and the
            // window is centred on it.
            window.Owner = _qrcodeWindowOwner ?? Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.DataContext = vm;
            return window;
        }
    }
}
