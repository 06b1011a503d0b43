/*
 * Lays a WebView2 browser over the main window as an adorner and blocks the caller in a nested
 * dispatcher loop until the browser session ends. A caller adds the browser with SetContent. Show
 * then finds the main window's AdornerDecorator, puts the popup in an AdornerContainer on its
 * layer, and pushes a DispatcherFrame, which a thread-pool loop ends once is_done is set.
 * CloseNavigation hides the browser and shows the tips element, while Close removes the overlay
 * and disposes the browser; both set is_done and so let Show return.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace TorlaVex.Account
{
    /// <summary>
    /// The logic for WebView2Popup.xaml
    /// </summary>
    internal partial class WebView2Popup : Border
    {

        [DllImport("user32.dll")]
        internal static extern IntPtr GetActiveWindow();
        AdornerLayer _layer;
        AdornerContainer _container;
        /// <summary>
        /// Written on the UI thread by CloseNavigation or Close, and polled every 200 ms from a
        /// thread-pool loop started by Show.
        /// </summary>
        private bool is_done = false;

        public WebView2Popup()
        {
            InitializeComponent();
        }

        public void SetContent(WebView2 webView2)
        {
            gdWebView2.Children.Add(webView2);
        }

        /// <summary>
        /// Ends Show's wait but leaves the overlay attached; only Close removes it.
        /// </summary>
        public void CloseNavigation()
        {
            foreach (var item in gdWebView2.Children)
            {
                Console.WriteLine(item.GetType().ToString());
                if (item is WebView2)
                {
                    var webView2 = item as WebView2;
                    webView2.Visibility = Visibility.Collapsed;
                }
            }
            Tips.Visibility = Visibility.Visible;

            is_done = true;
        }

        /// <summary>
        /// GetAvailableBrowserVersionString throws WebView2RuntimeNotFoundException when no runtime
        /// is installed; that case and a null or empty version both return false.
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

        /// <summary>
        /// If the main window has no AdornerDecorator or layer, nothing is shown, yet the call
        /// still waits for is_done.
        /// </summary>
        public void Show()
        {
            Window root = ActiveWindow();

            AdornerDecorator decorator = GetChild<AdornerDecorator>(root);
            if (decorator != null)
            {
                _layer = decorator.AdornerLayer;
                if (_layer != null)
                {
                    _container = new AdornerContainer(_layer);
                    _container.Child = this;
                    _layer.Add(_container);
                }
            }

            DispatcherFrame frame = new DispatcherFrame();
            ThreadPool.QueueUserWorkItem(delegate (Object state)
            {
                while (true)
                {
                    Thread.Sleep(200);
                    if (is_done)
                    {
                        frame.Continue = false;
                        break;
                    }
                }
            });
            // Blocks here while the dispatcher keeps pumping, so the browser stays interactive;
            // the call returns up to about 200 ms after is_done is set.
            Dispatcher.PushFrame(frame);
        }

        public static Window ActiveWindow()
        {
            return Application.Current.MainWindow;
        }

        //hide self
        public  void Close()
        {
            // Expects a Show that found an adorner layer; otherwise _layer is null at this point.
            _layer.Remove(_container);
            _layer = null;
            _container = null;

            foreach (var item in gdWebView2.Children)
            {
                if (item is WebView2)
                {
                    var webView2 = item as WebView2;
                    webView2.Dispose();
                }
            }

            is_done = true;
        }

        /// <summary>
        /// Depth-first search that returns d itself when it matches, otherwise the first match
        /// among its children, in order; it returns null when none is found.
        /// </summary>
        public static T GetChild<T>(DependencyObject d) where T : DependencyObject
        {
            if (d == null)
                return null;

            T t = d as T;
            if (t != null)
                return t;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(d, i);

                T childT = GetChild<T>(child);
                if (childT != null)
                    return childT;
            }

            return null;
        }

        /// <summary>
        /// Mouse-down on the XAML element wired to this handler closes the popup and ends Show's
        /// wait.
        /// </summary>
        private void Path_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }

    /// <summary>
    /// Single-child adorner placed over the adorner layer; the child is arranged to the full final
    /// size, so it covers the whole layer.
    /// </summary>
    internal class AdornerContainer : Adorner
    {
        System.Windows.UIElement _child;

        public AdornerContainer(System.Windows.UIElement adornedElement) : base(adornedElement) { }

        public System.Windows.UIElement Child
        {
            get
            {
                return _child;
            }
            set
            {
                if (value == null)
                {
                    // Setting null detaches the current child from the visual tree.
                    this.RemoveVisualChild(_child);
                    _child = value;
                }
                else
                {
                    this.AddVisualChild(value);
                    _child = value;
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Must agree with GetVisualChild: one child at index 0, or none.
                return _child == null ? 0 : 1;
            }
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            _child?.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if (index == 0 && _child != null)
                return _child;
            return base.GetVisualChild(index);
        }
    }
}
