/*
 * Runs the interactive web sign-in shared by the concrete login types. Login picks one of three
 * browser windows and shows the login page on the UI thread. It then waits for a navigation whose
 * URL the subclass recognises as the redirect. The captured URL goes to the subclass's
 * GetAccountByRedirectUrl, so subclasses supply only the page address, the redirect test and the
 * account lookups. Each window routine stores its result in a local that the navigation handler
 * writes, and returns it once the dispatcher call completes. The class also reads a machine UUID
 * through WMI for use as a device id.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using TorlaVex.Account.Interface;
using TorlaVex.Account.Model;
using TorlaVex.Account.StaticConfig;
using TorlaVex.ServerCommunicate.CommonModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Navigation;
using Application = System.Windows.Application;
using System.Windows.Controls;
using System.Reflection;
using Window = System.Windows.Window;
using TorlaVex.ServerCommunicate;
using RestSharp;
using TorlaVex.Common.Enums;

namespace TorlaVex.Account.Login
{
    /// <summary>
    /// 登录基类
    /// </summary>
    internal abstract class TorlavexLogin : ILoginout
    {
        /// <summary>
        /// 登录重定向地址
        /// </summary>
        public const string WeChatLogin_WebURL_Arg_Redirect = @"https://www.login-redirect.example";

        /// <summary>
        /// 登录URL
        /// </summary>
        public abstract string Login_WebURL { get; }

        /// <summary>
        /// Turns the captured redirect URL into an account; Login passes the result straight to its
        /// caller, so null means no login.
        /// </summary>
        public abstract AccountInfo GetAccountByRedirectUrl(string url);

        /// <summary>
        /// Looks an account up directly from a stored id; LoginById forwards to it unchanged.
        /// </summary>
        public abstract AccountInfo GetAccountById(string Id);

        /// <summary>
        /// Decides whether a navigation is the login redirect; each window routine calls it as
        /// navigations start and acts on the first match.
        /// </summary>
        public abstract bool NavigationURLIsMatch(Uri url);

        /// <summary>
        /// windows API InternetSetOption
        /// </summary>
        /// <param name="hInternet"></param>
        /// <param name="dwOption"></param>
        /// <param name="lpBuffer"></param>
        /// <param name="dwBufferLength"></param>
        /// <returns></returns>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int dwBufferLength);

        /// <summary>
        /// 是否Debug模式
        /// </summary>
        public bool IsDebug { get; set; }

        #region ILoginout
        public AccountInfo Login()
        {
            string loginurl = Login_WebURL;
            string url=null;
            //优先使用新版登录
            if (WebView2Popup.RuntimeIsInstalled())
            {
                // With the WebView2 runtime present, this flag chooses between the owned modal
                // WebView2Window and the WebView2Popup routine.
                if (AccountManager.Instance.LoginUseNewWindow)
                {
                    url = OpenLoginWebView2Window(loginurl);
                }
                else
                {
                    url = OpenLoginWebView2Popup(loginurl);
                }
            }
            else
            {
                // Fallback for machines without the WebView2 runtime, using the WPF WebBrowser
                // control.
                url = OpenLoginWebBrowser(loginurl);
            }

            // An empty result means the window closed without reaching the redirect, and Login
            // then returns null.
            if (!string.IsNullOrEmpty(url))
            {
                return GetAccountByRedirectUrl(url);
            }
            return null;
        }

        /// <summary>
        /// Shows the login page in a modal WebView2Window owned by the main window and returns the
        /// first redirect URL seen, or an empty string. Dispatcher.Invoke runs the body on the UI
        /// thread, and ShowDialog blocks until the window closes, so ret is read only after the
        /// dialog ends.
        /// </summary>
        private string OpenLoginWebView2Window(string url)
        {
            string ret = string.Empty;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = new WebView2Window()
                {
                    Height = 560,
                    Width = 480,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                window.Owner = System.Windows.Application.Current.MainWindow;
                WebView2 webBrowser = new WebView2();
                webBrowser.Loaded += async (sender, e) =>
                {
                    try
                    {
                        // The browser profile lives under the temp folder, so cookies stay between
                        // runs until the redirect handler clears them.
                        var env = await CoreWebView2Environment.CreateAsync(null, Path.GetTempPath());
                        await webBrowser.EnsureCoreWebView2Async(env);
                        var settings = webBrowser.CoreWebView2.Settings;
                        // Turns off the built-in alert, confirm and prompt dialogs the page could
                        // raise.
                        settings.AreDefaultScriptDialogsEnabled = false;
                    }
                    catch (Exception e1)
                    {
                    }
                    finally
                    {
                        // Set in finally so the page still loads if environment setup throws;
                        // assigning Source lets the control initialise itself if it has not
                        // already.
                        webBrowser.Source = new Uri(url);
                    }

                };


                webBrowser.NavigationStarting += (sender, e) =>
                {
                    // e.Uri is a string here, so it is parsed before the host test.
                    var uri = new Uri(e.Uri);
                    if (NavigationURLIsMatch(uri))
                    {
                        ret = uri.ToString();
                        // Setting DialogResult closes the dialog; the check keeps a second
                        // matching navigation from setting it again while the window is already
                        // closing.
                        if (!window.DialogResult.HasValue)
                        {
                            // Cookies are cleared without awaiting, so the next login does not
                            // reuse this session.
                            webBrowser.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.Cookies);
                            window.DialogResult = true;
                        }

                    }
                };
                webBrowser.NavigationCompleted += (sender, e) =>
                {
                    Console.WriteLine(e);
                    if (!e.IsSuccess)
                    {
                        // Any failed page load hands control to the window's CloseNavigation.
                        window.CloseNavigation();
                    }
                };

                window.Closing += (o, a) =>
                {
                    // Disposes the browser together with the window so the browser instance does
                    // not outlive the dialog.
                    webBrowser?.Dispose();
                };
                window.SetContent(webBrowser);
                window.ShowDialog();
            }));

            return ret;
        }

        /// <summary>
        /// Variant using WebView2Popup: it closes the popup itself on the redirect instead of
        /// setting a DialogResult.
        /// </summary>
        private string OpenLoginWebView2Popup(string url)
        {
            string ret = string.Empty;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = new WebView2Popup();
                WebView2 webBrowser = new WebView2();
                webBrowser.Loaded += async (sender, e) =>
                {
                    try
                    {
                        CoreWebView2Environment env;

                        // In debug mode the browser runs with the Chromium --no-sandbox switch;
                        // otherwise default options are used.
                        if(IsDebug)
                        {
                            var options = new CoreWebView2EnvironmentOptions
                            {
                                AdditionalBrowserArguments = "--no-sandbox"
                            };
                            env = await CoreWebView2Environment.CreateAsync(null, Path.GetTempPath(), options);
                        }
                        else
                        {
                            env = await CoreWebView2Environment.CreateAsync(null, Path.GetTempPath());
                        }
                        
                        await webBrowser.EnsureCoreWebView2Async(env);
                        var settings = webBrowser.CoreWebView2.Settings;
                        settings.AreDefaultScriptDialogsEnabled = false;
                    }
                    catch (Exception e1)
                    {
                    }
                    finally
                    {
                        webBrowser.Source = new Uri(url);
                    }

                };


                webBrowser.NavigationStarting += (sender, e) =>
                {
                    var uri = new Uri(e.Uri);
                    if (NavigationURLIsMatch(uri))
                    {
                        ret = uri.ToString();
                        webBrowser.CoreWebView2.Profile.ClearBrowsingDataAsync(CoreWebView2BrowsingDataKinds.Cookies);
                        // Close is called directly because the popup is shown with Show, not as a
                        // dialog.
                        window.Close();
                    }
                };
                webBrowser.NavigationCompleted += (sender, e) =>
                {
                    if (!e.IsSuccess)
                    {
                        window.CloseNavigation();
                    }
                };

                window.SetContent(webBrowser);
                window.Show();
            }));

            return ret;
        }

        /// <summary>
        /// Fallback on the WPF WebBrowser control, modal and centred over the main window.
        /// </summary>
        private string OpenLoginWebBrowser(string url)
        {
            string ret = string.Empty;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var window = new Window()
                {
                    Height = 560,
                    Width = 480,
                    ResizeMode = ResizeMode.NoResize
                };
                window.Owner = System.Windows.Application.Current.MainWindow;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                WebBrowser webBrowser = new WebBrowser();



                // Declared first and assigned next so the handler can refer to itself and
                // unsubscribe.
                NavigatingCancelEventHandler naviCallback = null;
                naviCallback = new NavigatingCancelEventHandler((s, e) =>
                {
                    if (NavigationURLIsMatch(e.Uri))
                    {
                        ret = e.Uri.ToString();
                        // After the first match the handler detaches, so later navigations neither
                        // set DialogResult again nor overwrite ret.
                        if (!window.DialogResult.HasValue)
                        {
                            window.DialogResult = true;
                            webBrowser.Navigating -= naviCallback;
                        }

                    }
                });
                webBrowser.Navigating += naviCallback;
                webBrowser.Navigated += (s, a) =>
                {
                    // Re-applied on each load: the COM browser behind the control is reachable
                    // only once it has navigated, and SuppressScriptErrors returns quietly before
                    // that.
                    SuppressScriptErrors(webBrowser, true);
                };

                window.Closing += (o, a) =>
                {
                    webBrowser.Dispose();
                };
                window.Content = webBrowser;
                // Navigation starts before ShowDialog, so the page loads as the window appears.
                webBrowser.Navigate(url);
                window.ShowDialog();
            }));

            return ret;
        }


        /// <summary>
        /// Sets the Silent property of the COM browser behind a WPF WebBrowser, which suppresses
        /// script error dialogs. It reads the private _axIWebBrowser2 field by reflection and sets
        /// Silent by late binding. If the field is absent or not yet created, it does nothing.
        /// </summary>
        public static void SuppressScriptErrors(WebBrowser browser, bool silent)
        {
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField(
                "_axIWebBrowser2",
                BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(browser);
            if (objComWebBrowser == null) return;
            objComWebBrowser.GetType().InvokeMember(
                "Silent",
                BindingFlags.SetProperty,
                null,
                objComWebBrowser,
                new object[] { silent });
        }

        public AccountInfo LoginById(string id)
        {
            return GetAccountById(id);
        }

        public void Logout()
        {
        }

        /// <summary>
        /// Returns the UUID of the first Win32_ComputerSystemProduct instance from WMI. An empty
        /// result set gives an empty string, and so does any exception, including one from a
        /// missing UUID value.
        /// </summary>
        public string GetDeviceId()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct"))
                using (ManagementObjectCollection collection = searcher.Get())
                {
                    foreach (ManagementObject obj in collection)
                    {
                        using (obj)
                        {
                            return obj["UUID"].ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }
        #endregion
    }
}
