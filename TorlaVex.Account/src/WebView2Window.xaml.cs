/*
 * Window that hosts a WebView2 browser: SetContent adds it to the content grid, and
 * CloseNavigation hides every browser in that grid and shows the tips element while the window
 * stays open.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TorlaVex.Account
{
    /// <summary>
    /// The logic for WebView2Window.xaml
    /// </summary>
    internal partial class WebView2Window : Window
    {
        public WebView2Window()
        {
            InitializeComponent();
        }

        public void SetContent(WebView2 webView2)
        {
            dgContent.Children.Add(webView2);
        }

        public void CloseNavigation()
        {
            foreach (var item in dgContent.Children)
            {
                Console.WriteLine(item.GetType().ToString());
                if (item is WebView2)
                {
                    var webView2 = item as WebView2;
                    webView2.Visibility = Visibility.Collapsed;
                }
            }
            Tips.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Static check for an installed WebView2 runtime: when none is found the lookup throws
        /// WebView2RuntimeNotFoundException, so the version is null and the result is false; an
        /// empty version string gives false too.
        /// </summary>
        public static bool RuntimeIsInstalled()
        {
            string version;

            try
            {
                //Call GetAvailableBrowserVersionString as a static method 
                version = CoreWebView2Environment.GetAvailableBrowserVersionString();
            }
            catch (WebView2RuntimeNotFoundException)
            {
                version = null;
            }

            return !String.IsNullOrEmpty(version);
        }
    }
}
