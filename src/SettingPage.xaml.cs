/*
 * Builds the settings page from one GET of the preference endpoint. It fills labels and buttons
 * from the returned login, store, device, web-view menu and update data, and sends every other
 * settings screen through MainWindow.movePage with a page key. A failed response shows the server
 * or transport message and moves to the error page. Auto-start is kept in two places, the
 * AutoStart user setting and a value under the current user's Run registry key, and the toggle
 * state on load is read from the registry only. The static updateUrl is read by UpdateWindow, and
 * the static doLogout flag is checked after the logout dialog closes.
 */
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using TeldeNix.Response;
using System.Linq;
using Microsoft.Win32;

namespace TeldeNix
{

    public partial class SettingPage : Page
    {

        /// <summary>
        /// First MainWindow among the application's open windows; resize dereferences it during
        /// construction, so building this page fails if none is open.
        /// </summary>
        MainWindow mWindow;
        /// <summary>
        /// ID of the last listed device that is not this machine; stays empty when no other device
        /// is listed, and forms the path of the other-device DELETE.
        /// </summary>
        string otherDeviceId = "";
        int code;
        string message;
        string name;
        List<SettingResponse.Device> devices;
        string help;
        /// <summary>
        /// Read by UpdateWindow when it is constructed; null or empty greys out the update button
        /// here.
        /// </summary>
        public static string updateUrl;
        string guideUrl;
        string helpPdfPath;
        /// <summary>
        /// Never set to true in this page; LogOutButton_Click reads it after the logout dialog
        /// closes and resets it before leaving.
        /// </summary>
        public static bool doLogout = false;
        string storeName;
        List<string> salesDate;
        string holiday;
        List<SettingResponse.WebView> webviews;

        public SettingPage()
        {
            InitializeComponent();
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            resize();

            // The request runs synchronously on the UI thread inside the constructor, so the page
            // blocks until the server answers or RestSharp gives up.
            RestClient restClient = new RestClient(MainWindow.apiAddress);
            // Version parts Major.Minor.Build form the visible version, Revision is sent as the
            // build number, and MainWindow.osVersion supplies the OS text.
            restClient.UserAgent = "TeldeNix/" + MainWindow.version.Major.ToString() + "." + MainWindow.version.Minor.ToString() + "." + MainWindow.version.Build.ToString() + " (com.ixdarix.teldenix; build:" + MainWindow.version.Revision.ToString() + "; " + MainWindow.osVersion() + ") RestSharp/106.3.1.0";
            RestRequest request = new RestRequest("preference ", Method.GET);
            string token = Properties.Settings.Default.Token;
            // Session token from user settings goes in a custom "token" header, not an
            // Authorization header.
            request.AddHeader("token", token);
            
            IRestResponse<SettingResponse> response = restClient.Execute<SettingResponse>(request);

            // Only result code 1 counts as success; a missing Data or result also lands here
            // through the null-conditional chain, and the shown text falls back to RestSharp's
            // ErrorMessage when the body had no message.
            if (response == null || response.Data?.result?.code != 1)
            {

                MessageBox.Show(response.Data?.result?.message ?? response.ErrorMessage, "cynobex 주문접수");
                mWindow.movePage("error");

            }
            else
            {
                // Response values are kept in fields because the update and help-download handlers
                // use them after the constructor has returned.
                code = response.Data.result.code;
                message = response.Data.result.message;
                name = response.Data.data.loginId;
                devices = response.Data.data.devices;
                help = response.Data.data.help;
                updateUrl = response.Data.data.updateUrl;
                guideUrl = response.Data.data.guideUrl;
                storeName = response.Data.data.storeName;
                salesDate = response.Data.data.salesDate;
                holiday = response.Data.data.holiday;
                webviews = response.Data.data.webviews;

                VersionInfoLabel.Content = "v" + MainWindow.version.Major.ToString() + "." + MainWindow.version.Minor.ToString() + "." + MainWindow.version.Build.ToString();
                LabelLoginName.Content = name;

                // Keeps login name plus store name within 30 characters: a 12-character name with
                // a 25-character store gives differ 18, so the store's first 18 characters plus an
                // ellipsis are shown; a name of 30 or more characters blanks the store name.
                if (name.Length + storeName.Length > 30)
                {
                    int differ = 30 - name.Length;
                    if (differ > 0)
                    {
                        storeName = storeName.Substring(0, differ) + "...";
                    } else
                    {
                        storeName = "";
                    }
                }

                LabelStoreName.Content = storeName;

                // One device means only this machine is listed, so the other-device logout is
                // hidden; zero or several devices show it.
                if (devices.Count == 1)
                {
                    otherDeviceLogoutButton.Visibility = Visibility.Hidden;
                } else
                {
                    otherDeviceLogoutButton.Visibility = Visibility.Visible;
                }

                // A device whose ID matches MainWindow.device refreshes and saves this machine's
                // stored name; every non-matching device overwrites the other-device labels and
                // otherDeviceId, so with three or more devices only the last non-matching one is
                // shown and targeted.
                foreach (SettingResponse.Device device in devices)
                {
                    if (MainWindow.device.Equals(device.ID))
                    {
                        Properties.Settings.Default.DeviceName = device.name;
                        Properties.Settings.Default.Save();
                        myDeviceNameLabel.Content = Properties.Settings.Default.DeviceName;
                    } else
                    {
                        otherDeviceNameLabel.Content = device.name;
                        otherDeviceId = device.ID;
                        otherDeviceLoginDateLabel.Content = "최종로그인 " + device.lastLoginDate;
                    }
                }

                // Indexes 0 and 1 are read without a count check, so the response must carry at
                // least two web views; their labels and URLs are also stored app-wide in
                // Application.Current.Properties under the menu1 and menu2 keys.
                labelLeft0.Content = webviews[0].description;
                labelLeft1.Content = webviews[1].description;
                Application.Current.Properties["menu1_label"] = webviews[0].description;
                Application.Current.Properties["menu1_url"] = webviews[0].url;
                Application.Current.Properties["menu2_label"] = webviews[1].description;
                Application.Current.Properties["menu2_url"] = webviews[1].url;

                // An empty URL turns the matching menu button into a disabled placeholder in the
                // same greys used for the disabled update button.
                if (webviews[0].url.Equals(""))
                {
                    buttonLeft0.Content = "준비중";
                    buttonLeft0.IsEnabled = false;
                    buttonLeft0.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9f9f9"));
                    buttonLeft0.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                }

                if (webviews[1].url.Equals(""))
                {
                    buttonLeft1.Content = "준비중";
                    buttonLeft1.IsEnabled = false;
                    buttonLeft1.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9f9f9"));
                    buttonLeft1.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                }

                // A non-empty updateUrl enables the update button; otherwise it is disabled and
                // greyed.
                if (updateUrl != null && !updateUrl.Equals(""))
                {
                    updateButton.Content = "업데이트";
                } else
                {
                    updateButton.Content = "최신버전";
                    updateButton.IsEnabled = false;
                    updateButton.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#f9f9f9"));
                    updateButton.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"));
                }

                labelHelp.Content = help;

                // Sales-date entries are joined one per line and the holiday text follows on its
                // own last line.
                labelStoreInfo.Content = String.Join("\n", salesDate) + "\n" + holiday;

                // Toggle state comes from the Run registry value, not from the saved AutoStart
                // setting.
                if (isRegistrySet())
                {
                    this.AutoAcceptOnButton.IsChecked = true;
                    this.AutoAcceptOffButton.IsChecked = false;
                }
                else
                {
                    this.AutoAcceptOnButton.IsChecked = false;
                    this.AutoAcceptOffButton.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Centres the fixed 798x549 body after subtracting 2 from the width and 51 from the
        /// height: a 1024x768 window gives 112 left and right and 84 top and bottom; a smaller
        /// window gives negative margins.
        /// </summary>
        public void resize()
        {

            double leftRight = (mWindow.Width - 2 - 798) / 2;
            double topBottom = (mWindow.Height - 51 - 549) / 2;

            gridBody.Margin = new Thickness(leftRight, topBottom, leftRight, topBottom);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {

            Close();

        }

        private void SoundSetting_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("sound");

        }

        /// <summary>
        /// Opens the update dialog modally, 75 and 51 pixels right of and below the page's top-left
        /// screen point; the dialog reads the static updateUrl itself.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {

            if (updateUrl != null && !updateUrl.Equals(""))
            {
                UpdateWindow updateWindow = new UpdateWindow();
                Point buttonPoint = this.PointToScreen(new Point(0d, 0d));
                updateWindow.Left = buttonPoint.X + 75d;
                updateWindow.Top = buttonPoint.Y + 51d;
                updateWindow.ShowInTaskbar = false;
                updateWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show("최신 버전입니다.", "cynobex 주문접수");
            }
        }

        /// <summary>
        /// True only when the Run key holds a non-empty TeldeNix value; a missing key or a
        /// non-string value throws inside the try and ends as false.
        /// </summary>
        private bool isRegistrySet()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                string val = (string)rk.GetValue("TeldeNix");
                rk.Close();
                if (val != null && !val.Equals(""))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Stores the running executable's full path, so Windows starts this exact file at logon;
        /// failures here propagate to AutoAcceptOnButton_Click.
        /// </summary>
        private void registrySet()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            rk.SetValue("TeldeNix", System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            rk.Close();
        }

        /// <summary>
        /// Deleting a value that does not exist throws, and the empty catch absorbs it, so
        /// switching auto-start off twice has no further effect.
        /// </summary>
        private void registryDel()
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                rk.DeleteValue("TeldeNix");
                rk.Close();
            }
            catch (Exception ex)
            {

            }
        }

        private void WindowActivated(object sender, EventArgs e)
        {
        }

        private void WindowDeactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Saves the guide to the user's Desktop under the URL's last path segment, replacing any
        /// file of that name (a path ending in /docs/guide.pdf saves guide.pdf);
        /// HelpDownloadFileCompleted handles the result.
        /// </summary>
        private void HelpDownload_Click(object sender, RoutedEventArgs e)
        {

            System.Net.WebClient client = new System.Net.WebClient();

            client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(HelpDownloadFileCompleted);

            if (guideUrl != null && !guideUrl.Equals(""))
            {
                Uri url = new Uri(guideUrl);

                string filename = Path.GetFileName(url.LocalPath);

                helpPdfPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + filename;

                client.DownloadFileAsync(url, helpPdfPath);
            }
            else
            {
                MessageBox.Show("다운로드 하지 못했습니다.", "cynobex 주문접수");
            }
        }

        /// <summary>
        /// Disposes the client that raised the event, then opens the saved file with its default
        /// handler; a failed or cancelled download, or a failure to open the file, hands the guide
        /// URL to explorer.exe instead.
        /// </summary>
        private void HelpDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {

            ((System.Net.WebClient)sender).Dispose();
            if (e.Error != null || e.Cancelled)
            {
                System.Diagnostics.Process.Start("explorer.exe", guideUrl);
                return;
            }
            try
            {
                System.Diagnostics.Process.Start(helpPdfPath);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Process.Start("explorer.exe", guideUrl);
            }
        }

        private void PrintSetting_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("print");

        }

        /// <summary>
        /// Sets both toggles, saves AutoStart, then writes the Run value before showing a notice
        /// through AutoClosingMessageBox.
        /// </summary>
        private void AutoAcceptOnButton_Click(object sender, RoutedEventArgs e)
        {

            this.AutoAcceptOnButton.IsChecked = true;
            this.AutoAcceptOffButton.IsChecked = false;
            Properties.Settings.Default.AutoStart = true;
            Properties.Settings.Default.Save();
            this.registrySet();
            AutoClosingMessageBox.Show("기기 부팅 시 프로그램이 자동으로 실행됩니다", "cynobex 주문접수", 2000);

        }

        /// <summary>
        /// Reverse of the on handler: clears and saves AutoStart and removes the Run value, with no
        /// notice.
        /// </summary>
        private void AutoAcceptOffButton_Click(object sender, RoutedEventArgs e)
        {

            this.AutoAcceptOffButton.IsChecked = true;
            this.AutoAcceptOnButton.IsChecked = false;
            Properties.Settings.Default.AutoStart = false;
            Properties.Settings.Default.Save();
            this.registryDel();

        }

        private void PrintPageSetting_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("printType");

        }

        private void myDeviceNameChangeButton_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("name");

        }

        /// <summary>
        /// Sends a DELETE for the other device with its shown name as a JSON body, escaped by
        /// JsonConvert.ToString, then clears its labels and moves to the setting_reload page.
        /// </summary>
        private void otherDeviceLogoutButton_Click(object sender, RoutedEventArgs e)
        {

            MainWindow.sendRequest("devices/" + otherDeviceId, Method.DELETE, "{\"name\":" + Newtonsoft.Json.JsonConvert.ToString(otherDeviceNameLabel.Content.ToString()) + "}", true);

            otherDeviceLogoutButton.Visibility = Visibility.Hidden;
            otherDeviceNameLabel.Content = "";
            otherDeviceLoginDateLabel.Content = "";

            mWindow.movePage("setting_reload");

        }


        /// <summary>
        /// Modal logout dialog owned by the main window, placed 129 and 71 pixels from the page's
        /// top-left; after it closes, a true doLogout is reset and the page closes.
        /// </summary>
        private void LogOutButton_Click(object sender, RoutedEventArgs e)
        {

            LogoutWindow logoutWindow = new LogoutWindow();
            Point buttonPoint = this.PointToScreen(new Point(0d, 0d));
            logoutWindow.Left = buttonPoint.X + 129d;
            logoutWindow.Top = buttonPoint.Y + 71d;
            logoutWindow.Owner = mWindow;
            logoutWindow.ShowInTaskbar = false;
            logoutWindow.ShowDialog();

            if (doLogout)
            {
                doLogout = false;
                Close();
            }

        }

        private void HoursHolidaysSetting_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("hours");

        }

        private void ArrivalTimeSetting_Click(object sender, RoutedEventArgs e)
        {

            mWindow.movePage("arrivalTime");

        }


        /// <summary>
        /// Page has no Close of its own; closing here means asking MainWindow to move to the close
        /// page.
        /// </summary>
        private void Close()
        {

            mWindow.movePage("close");

        }
    }
}
