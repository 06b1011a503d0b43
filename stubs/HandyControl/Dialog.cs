/*
 * Stand-in for HandyControl (not served on NuGet), written from its callers in EasyPay and
 * TorlaVex.AccountPay: Dialog.Show / Show<T> put content over the dialog host registered under
 * a token, Close takes it away again.
 *
 * A host registers itself in XAML with the attached property Token, e.g.
 *   xmlns:hc="clr-namespace:HandyControl.Controls;assembly=HandyControl"  ...  hc:Dialog.Token="Main"
 * Show with an empty or unregistered token uses the active window (else the application's
 * MainWindow). The dialog lies in the host's adorner layer, dims the host and centres the content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace HandyControl.Controls
{
    public class Dialog : ContentControl
    {
        private static readonly Dictionary<string, FrameworkElement> Hosts = new Dictionary<string, FrameworkElement>();

        private AdornerLayer _layer;
        private Adorner _adorner;

        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached(
            "Token", typeof(string), typeof(Dialog), new PropertyMetadata(null, OnTokenChanged));

        public static void SetToken(DependencyObject element, string value) => element.SetValue(TokenProperty, value);

        public static string GetToken(DependencyObject element) => (string)element.GetValue(TokenProperty);

        private static void OnTokenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is FrameworkElement host))
            {
                return;
            }
            if (e.OldValue is string oldToken && Hosts.TryGetValue(oldToken, out var old) && old == host)
            {
                Hosts.Remove(oldToken);
            }
            host.Loaded -= Host_Loaded;
            host.Unloaded -= Host_Unloaded;
            if (!(e.NewValue is string token) || token.Length == 0)
            {
                return;
            }
            Hosts[token] = host;
            host.Loaded += Host_Loaded;
            host.Unloaded += Host_Unloaded;
        }

        private static void Host_Loaded(object sender, RoutedEventArgs e)
        {
            var host = (FrameworkElement)sender;
            Hosts[GetToken(host)] = host;
        }

        private static void Host_Unloaded(object sender, RoutedEventArgs e)
        {
            var host = (FrameworkElement)sender;
            var token = GetToken(host);
            if (Hosts.TryGetValue(token, out var current) && current == host)
            {
                Hosts.Remove(token);
            }
        }

        public Dialog()
        {
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            presenter.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            border.AppendChild(presenter);
            Template = new ControlTemplate(typeof(Dialog)) { VisualTree = border };
        }

        /// <summary>Creates a T and shows it in the host registered under token.</summary>
        public static Dialog Show<T>(string token = "") where T : new() => Show(new T(), token);

        /// <summary>Shows content in the host registered under token and returns the open dialog.</summary>
        public static Dialog Show(object content, string token = "")
        {
            UIElement target = FindHost(token);
            if (target is Window window)
            {
                target = window.Content as UIElement;
            }
            var layer = target == null ? null : AdornerLayer.GetAdornerLayer(target);
            if (layer == null)
            {
                throw new InvalidOperationException($"No dialog host for token '{token}'.");
            }

            var dialog = new Dialog { Content = content };
            dialog._layer = layer;
            dialog._adorner = new DialogAdorner(target, dialog);
            layer.Add(dialog._adorner);
            return dialog;
        }

        /// <summary>Removes the dialog from its host.</summary>
        public void Close()
        {
            if (_adorner == null)
            {
                return;
            }
            _layer.Remove(_adorner);
            _adorner = null;
        }

        private static FrameworkElement FindHost(string token)
        {
            if (!string.IsNullOrEmpty(token) && Hosts.TryGetValue(token, out var host))
            {
                return host;
            }
            var app = Application.Current;
            if (app == null)
            {
                return null;
            }
            return app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
        }

        /// <summary>Lays the dialog over the whole of the host element.</summary>
        private sealed class DialogAdorner : Adorner
        {
            private readonly Dialog _dialog;

            public DialogAdorner(UIElement host, Dialog dialog) : base(host)
            {
                _dialog = dialog;
                AddVisualChild(dialog);
            }

            protected override int VisualChildrenCount => 1;

            protected override Visual GetVisualChild(int index) => _dialog;

            protected override Size MeasureOverride(Size constraint)
            {
                _dialog.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _dialog.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
