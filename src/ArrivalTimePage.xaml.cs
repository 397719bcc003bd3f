/*
 * Hosts a Chromium browser page that opens the address stored in the application property
 * "menu2_url" and lets both a WPF button and page script send the main window back to its
 * "setting" page. The constructor finds the main window, builds the script-facing BoundObject,
 * sizes the grid and then calls InitBrowser. InitBrowser copies the saved cookie from the static
 * cookieMap into the global Chromium cookie store before it sets the address. After each frame
 * load it passes every stored cookie to _cookieVisitor. The cookie map is static, so every
 * instance of this page shares it, but it is a separate dictionary from the one on
 * HoursHolidaysPage.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using System.Linq;
using System.Windows.Media;
using TeldeNix.data_access_object;
using TeldeNix.data_transfer_object;
using Newtonsoft.Json;
using System.IO;


namespace TeldeNix
{
    /// <summary>
    /// ArrivalTimePage.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ArrivalTimePage : Page
    {

        /// <summary>
        /// Static cookie store that InitBrowser reads; only an entry under the key "posAl" is ever
        /// copied into the browser.
        /// </summary>
        public static Dictionary<string, Cookie> cookieMap = new Dictionary<string, Cookie>();

        CookieVisitor _cookieVisitor = new CookieVisitor();

        public ChromiumWebBrowser browser;

        private MainWindow mWindow = null;

        public BoundObject boundObject = null;

        public ArrivalTimePage()
        {
            InitializeComponent();

            // Takes the first open MainWindow; if none is open this is null and the resize call
            // below throws.
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();

            boundObject = new BoundObject(mWindow);

            // Must run after mWindow is set, because the grid size comes from the main window's
            // size.
            resize();

            var settings = new CefSettings();
            settings.RemoteDebuggingPort = 8088;
            settings.CefCommandLineArgs.Add("disable-usb-keyboard-detect", "1");
            settings.CefCommandLineArgs.Add("persist_session_cookies", "1");
            settings.CefCommandLineArgs.Add("disable-gpu-vsync", "1");
            settings.CefCommandLineArgs.Add("disable-gpu", "1");

            // If the "menu2_url" property is missing, the lookup returns null and ToString throws
            // before any browser is created.
            InitBrowser(Application.Current.Properties["menu2_url"].ToString());
        }

        public void resize()
        {
            // Fits the grid inside the main window: a 1280 by 800 window gives a 1278 by 749 grid.
            gridBody.Width = mWindow.Width - 2;
            gridBody.Height = mWindow.Height - 51;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Calls the page's own Close method below, which moves the main window to another page
            // instead of closing a window.
            this.Close();
        }




        public void InitBrowser(String url)
        {
            browser = new ChromiumWebBrowser()
            {
                RequestHandler = new RequestHandlerCustom(),
                MenuHandler = new CustomMenuHandler()
            };

            browser.LoadingStateChanged += OnLoadingStateChanged;

            // Exposes boundObject to page script under the name "boundObject", so script can call
            // its close method.
            browser.RegisterJsObject("boundObject", boundObject, true);

            RenderOptions.SetBitmapScalingMode(browser, BitmapScalingMode.HighQuality);

            // The cookie manager is global, so cookies set here are visible to every browser in
            // the process.
            ICookieManager manager = Cef.GetGlobalCookieManager();
            foreach (KeyValuePair<string, Cookie> entry in ArrivalTimePage.cookieMap)
            {
                // Dictionary keys are unique, so each call copies at most one cookie.
                if (entry.Key.Equals("posAl"))
                {
                    // Cookies without an expiry are skipped.
                    if (entry.Value.Expires.HasValue)
                    {
                        // Only unexpired cookies are copied: one that expires an hour from now
                        // gives a positive comparison and is set, while one that expired yesterday
                        // is dropped.
                        if (DateTime.Compare(entry.Value.Expires.Value, DateTime.Now) > 0)
                        {
                            Cookie cookie = new Cookie();
                            cookie.HttpOnly = entry.Value.HttpOnly;
                            cookie.Name = entry.Value.Name;
                            cookie.Value = entry.Value.Value;
                            cookie.LastAccess = entry.Value.LastAccess;
                            cookie.Expires = entry.Value.Expires;
                            cookie.Domain = entry.Value.Domain;
                            cookie.Path = entry.Value.Path;
                            cookie.Secure = entry.Value.Secure;

                            // The cookie is set for the page url; the call is asynchronous and its
                            // result is not checked.
                            manager.SetCookieAsync(url, cookie);

                            // Writes each field of the copied cookie to the console.
                            System.Console.WriteLine("entry.Value.Name : " + entry.Value.Name);
                            System.Console.WriteLine("entry.Value.Domain : " + entry.Value.Domain);
                            System.Console.WriteLine("entry.Value.Expires : " + entry.Value.Expires);
                            System.Console.WriteLine("entry.Value.LastAccess : " + entry.Value.LastAccess);
                            System.Console.WriteLine("entry.Value.Path : " + entry.Value.Path);
                            System.Console.WriteLine("entry.Value.Secure : " + entry.Value.Secure);
                        }
                    }
                }
            }

            // The address is set after the cookie loop, so the cookie call is issued before
            // navigation begins.
            browser.Address = url;
            Grid.SetRow(browser, 0);
            gridBody.Children.Add(browser);

            // FrameLoadEnd fires once for each frame that finishes loading, so a page with frames
            // hands the whole cookie store to _cookieVisitor several times.
            browser.FrameLoadEnd += (sender, e) =>
            {
                Cef.GetGlobalCookieManager().VisitAllCookies(_cookieVisitor);
            };

        }

        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs args)
        {
            if (!args.IsLoading)
            {

            }
        }

        void Close()
        {
            this.mWindow.movePage("setting");
        }

        /// <summary>
        /// Script-facing object that keeps only the main window reference it was built with.
        /// </summary>
        public class BoundObject
        {
            private MainWindow mWindow = null;

            public BoundObject(MainWindow mw)
            {
                mWindow = mw;
            }

            /// <summary>
            /// Called from page script; if the navigation throws, the error appears as two message
            /// boxes, first the message and then the stack trace, and does not reach the script.
            /// </summary>
            public void close()
            {
                try
                {
                    mWindow.movePage("setting");
                }
                catch (Exception e1)
                {
                    MessageBox.Show(e1.Message);
                    MessageBox.Show(e1.StackTrace);
                }
            }
        }
    }
}
