/*
 * Shows a Chromium browser page at the address stored in the application property "menu1_url",
 * with the same cookie and navigation handling as ArrivalTimePage. The constructor finds the main
 * window, creates the BoundObject for page script, sizes the grid and builds the browser. Before
 * navigation, InitBrowser copies the "posAl" entry of this class's static cookieMap into the
 * global Chromium cookie store, if that entry has not expired. After each frame load it passes
 * every cookie to _cookieVisitor. Both the close button and script calls to boundObject.close send
 * the main window to its "setting" page.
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
    /// HoursHolidaysPage.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HoursHolidaysPage : Page
    {

        /// <summary>
        /// Static map that every instance of this page shares, kept apart from
        /// ArrivalTimePage.cookieMap; only the "posAl" key is read.
        /// </summary>
        public static Dictionary<string, Cookie> cookieMap = new Dictionary<string, Cookie>();

        CookieVisitor _cookieVisitor = new CookieVisitor();

        public ChromiumWebBrowser browser;

        private MainWindow mWindow = null;

        public BoundObject boundObject = null;

        public HoursHolidaysPage()
        {
            InitializeComponent();

            // FirstOrDefault gives null when no MainWindow is open, and resize then throws.
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();

            boundObject = new BoundObject(mWindow);

            resize();

            var settings = new CefSettings();
            settings.RemoteDebuggingPort = 8088;
            settings.CefCommandLineArgs.Add("disable-usb-keyboard-detect", "1");

            settings.CefCommandLineArgs.Add("persist_session_cookies", "1");
            settings.CefCommandLineArgs.Add("disable-gpu-vsync", "1");
            settings.CefCommandLineArgs.Add("disable-gpu", "1");

            // Navigation can start only after mWindow and boundObject exist, because InitBrowser
            // registers boundObject with the browser.
            InitBrowser(Application.Current.Properties["menu1_url"].ToString());
        }

        public void resize()
        {
            // The grid is 2 pixels narrower and 51 pixels shorter than the main window; for
            // example, 1024 by 768 gives 1022 by 717.
            gridBody.Width = mWindow.Width - 2;
            gridBody.Height = mWindow.Height - 51;
        }

        public void InitBrowser(String url)
        {
            browser = new ChromiumWebBrowser()
            {
                RequestHandler = new RequestHandlerCustom(),
                MenuHandler = new CustomMenuHandler()
            };


            browser.LoadingStateChanged += OnLoadingStateChanged;
            
            // Page script reaches the nested BoundObject through the global name "boundObject".
            browser.RegisterJsObject("boundObject", boundObject, true);

            RenderOptions.SetBitmapScalingMode(browser, BitmapScalingMode.HighQuality);

            ICookieManager manager = Cef.GetGlobalCookieManager();
            // This loop reads HoursHolidaysPage.cookieMap, not the map on ArrivalTimePage.
            foreach (KeyValuePair<string, Cookie> entry in HoursHolidaysPage.cookieMap)
            {
                if (entry.Key.Equals("posAl"))
                {
                    // Cookies without an expiry are skipped.
                    if (entry.Value.Expires.HasValue)
                    {
                        // A positive comparison means the expiry is still in the future; equal or
                        // earlier times are skipped.
                        if (DateTime.Compare(entry.Value.Expires.Value, DateTime.Now) > 0)
                        {
                            // A new Cookie is built field by field, so the browser gets its own
                            // instance and not the stored one.
                            Cookie cookie = new Cookie();
                            cookie.HttpOnly = entry.Value.HttpOnly;
                            cookie.Name = entry.Value.Name;
                            cookie.Value = entry.Value.Value;
                            cookie.LastAccess = entry.Value.LastAccess;
                            cookie.Expires = entry.Value.Expires;
                            cookie.Domain = entry.Value.Domain;
                            cookie.Path = entry.Value.Path;
                            cookie.Secure = entry.Value.Secure;

                            // The cookie is set for this page's url through the global manager,
                            // and the call is not awaited.
                            manager.SetCookieAsync(url, cookie);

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

            // The address is set only after the cookie calls have been issued, and then the
            // browser fills row 0 of the grid.
            browser.Address = url;
            Grid.SetRow(browser, 0);
            gridBody.Children.Add(browser);

            browser.FrameLoadEnd += (sender, e) =>
            {
                // Runs after every frame load and passes each cookie in the global store to
                // _cookieVisitor.
                Cef.GetGlobalCookieManager().VisitAllCookies(_cookieVisitor);
            };
            
        }


        private void OnLoadingStateChanged(object sender, LoadingStateChangedEventArgs args)
        {
            if (!args.IsLoading)
            {

            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Calls the private Close below, which asks the main window to show its "setting"
            // page.
            this.Close();
        }

        void Close()
        {
            this.mWindow.movePage("setting");
        }

        public class BoundObject
        {
            private MainWindow mWindow = null;

            public BoundObject(MainWindow mw)
            {
                mWindow = mw;
            }

            /// <summary>
            /// Script entry point; an exception here is shown in two message boxes, first the
            /// message and then the stack trace.
            /// </summary>
            public void close()
            {
                try
                {
                    mWindow.movePage("setting");
                }catch(Exception e1)
                {
                    MessageBox.Show(e1.Message);
                    MessageBox.Show(e1.StackTrace);
                }
            }
        }
    }
}
