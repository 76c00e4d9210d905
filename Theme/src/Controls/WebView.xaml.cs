/*
 * Hosts a WebView2 browser inside the grid and points it at the Address property. Changing
 * Address, or loading the control while Address is set, calls ReLoad. ReLoad builds the browser on
 * first use, binds it to the shared environment and navigates, while a blank address removes and
 * disposes it. Init must finish before the first browser is built for the shared environment to
 * apply.
 */
using CommonUtility;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Theme.Controls
{
    public partial class WebView : UserControl
    {
        /// <summary>
        /// Only string values reach ReLoad, so setting Address to null leaves the current page in
        /// place.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register("Address", typeof(string), typeof(WebView), new PropertyMetadata(new PropertyChangedCallback((d, e) =>
        {
            if (d is WebView web)
            {
                if (e.NewValue is string address)
                {
                    web.ReLoad(address);
                }
            }
        })));

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        WebView2 WebView2;

        async void ReLoad(string address)
        {
            // Changes made before loading are dropped here, and the Loaded handler replays the
            // current Address.
            if (!IsLoaded)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(address))
            {
                if (WebView2 != null)
                {
                    if (grid.Children.Contains(WebView2))
                    {
                        grid.Children.Remove(WebView2);
                    }
                    WebView2.Dispose();
                    WebView2 = null;
                }
            }
            else
            {
                try
                {
                    // The browser is built once and reused, so later address changes only navigate
                    // it.
                    if (WebView2 == null)
                    {
                        WebView2 = new WebView2();
                        grid.Children.Add(WebView2);
                        if (WebView2Environment != null)
                        {
                            await WebView2.EnsureCoreWebView2Async(WebView2Environment);
                        }
                    }
                    await WebView2.EnsureCoreWebView2Async();
                    WebView2.CoreWebView2.Navigate(address);
                }
                catch (Exception ex)
                {
                    LogUtility.Error("WebView2浏览器加载失败", ex);
                }
            }
        }

        public WebView()
        {
            InitializeComponent();
            Loaded += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(Address))
                {
                    ReLoad(Address);
                }
            };
            // Clearing the field means the next Loaded with a non-empty Address builds a new
            // browser.
            Unloaded += (sender, e) =>
            {
                if (WebView2 != null)
                {
                    WebView2.Dispose();
                    WebView2 = null;
                }
            };
        }

        public WebView(string webpath) : this()
        {
            Address = webpath;
        }

        static CoreWebView2Environment WebView2Environment;

        public static string GetWebView2VersionInfo()
        {
            return CoreWebView2Environment.GetAvailableBrowserVersionString();
        }

        /// <summary>
        /// Keeps the environment in a static field, so every WebView instance shares one
        /// environment and user-data folder. Because the method is async void, callers cannot await
        /// its completion.
        /// </summary>
        public static async void Init(string userdatapath)
        {
            WebView2Environment = await CoreWebView2Environment.CreateAsync(null, userdatapath);
        }
    }
}
