/*
 * Hosts the start screen and the static values the rest of the app shares: the API address, the
 * assembly version and this PC's id used to build requests, the saved printer list, and fields for
 * audio playback. The constructor copies the bundled alert sounds into the user's local app-data
 * folder once and registers their display names in Application.Current.Properties. sendRequest
 * builds a fresh RestClient for each call and sends a JSON body, adding the saved token on
 * request. movePage replaces the frame's content and hides the settings button while a page is
 * shown, and every navigation empties the frame's journal.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace TeldeNix
{
    /// <summary>
    /// The start screen: it holds the page area, where movePage shows the settings pages.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The number of bundled files, alert0.wav to alert2.wav; both the copy loop and the
        /// "sound_cound" property use it.
        /// </summary>
        private const int soundCount = 3;

        public static string apiAddress = Properties.Settings.Default.ApiAddress;
        public static Version version = Assembly.GetExecutingAssembly().GetName().Version;
        // This PC's id: the MAC address of its first network adapter.
        public static string device = NetworkInterface.GetAllNetworkInterfaces()
            .Where(adapter => adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(adapter => adapter.GetPhysicalAddress().ToString())
            .FirstOrDefault(address => address != "") ?? "";
        public static string deviceName = Properties.Settings.Default.DeviceName;
        /// <summary>
        /// A PrintList holding JSON null deserializes to null, so the fallback starts an empty
        /// list; text that is not valid JSON throws here, during type initialization.
        /// </summary>
        public static List<Response.PrintDevice> savedPrintList =
            JsonConvert.DeserializeObject<List<Response.PrintDevice>>(Properties.Settings.Default.PrintList) ?? new List<Response.PrintDevice>();
        public static WaveFileReader reader;
        public static IWavePlayer wavePlayer;
        public static VolumeSampleProvider volumeSampleProvider;

        public bool screenActive = true;
        private PopupButtonWindow popupButtonWindow;
        /// <summary>
        /// Incremented by every movePage call, so each call holds its own number and can tell that
        /// a nested call ran after it.
        /// </summary>
        private int pageRequest;

        public MainWindow()
        {
            InitializeComponent();

            // The alert sounds SoundPage lists and plays, copied where it reads them.
            string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeldeNix");
            Directory.CreateDirectory(dataFolder);
            Application.Current.Properties["sound_cound"] = soundCount;
            for (int i = 0; i < soundCount; i++)
            {
                Application.Current.Properties["sound" + i] = "알림음 " + (i + 1);
                string soundPath = Path.Combine(dataFolder, "alert" + i + ".wav");
                // An existing copy is never overwritten, so changes made to it in the data folder
                // persist; File.Copy throws if the bundled file is missing.
                if (!File.Exists(soundPath))
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sounds", "alert" + i + ".wav"), soundPath);
                }
            }
        }

        public static string osVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        public static IRestResponse sendRequest(string resource, Method method, string jsonBody, bool withToken)
        {
            // The address comes from the static field, read from settings once when the class
            // loads, so a later change to the setting takes effect only if apiAddress is
            // reassigned.
            RestClient restClient = new RestClient(apiAddress);
            restClient.UserAgent = "TeldeNix/" + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + " (com.ixdarix.teldenix; build:" + version.Revision.ToString() + "; " + osVersion() + ") RestSharp/106.3.1.0";
            RestRequest request = new RestRequest(resource, method);
            if (withToken)
            {
                request.AddHeader("token", Properties.Settings.Default.Token);
            }
            // The body is attached for every method, GET and DELETE included, and the string goes
            // out as given, so the caller must build valid JSON.
            request.AddParameter("application/json", jsonBody, ParameterType.RequestBody);
            // Execute reports network and HTTP failures in the returned response instead of
            // throwing, so callers must check its status and content.
            return restClient.Execute(request);
        }

        /// <summary>
        /// Waits for the given time while the window goes on processing its messages.
        /// </summary>
        public static void Delay(int ms)
        {
            DispatcherFrame frame = new DispatcherFrame();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(ms) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                frame.Continue = false;
            };
            timer.Start();
            // PushFrame runs a nested message loop that returns once the tick clears Continue, so
            // the caller waits while input and rendering go on; it must be called on the
            // dispatcher's thread.
            Dispatcher.PushFrame(frame);
        }

        public void showAlarmButton()
        {
            if (popupButtonWindow == null)
            {
                popupButtonWindow = new PopupButtonWindow();
                // Clearing the field on close makes the next call build a new window, because a
                // closed WPF window cannot be shown again.
                popupButtonWindow.Closed += (sender, e) => popupButtonWindow = null;
            }
            // The position is read from the saved settings on every call, so a moved widget
            // reopens where it was saved.
            popupButtonWindow.Left = Properties.Settings.Default.WidgetLeft;
            popupButtonWindow.Top = Properties.Settings.Default.WidgetTop;
            popupButtonWindow.Show();
        }

        public void movePage(string pageName)
        {
            // A page's constructor may move to another page itself (SettingPage on a server
            // error); the last move wins.
            int request = ++pageRequest;
            Page page = null;
            switch (pageName)
            {
                case "setting":
                case "setting_reload":
                    page = new SettingPage();
                    break;
                case "sound":
                    page = new SoundPage();
                    break;
                case "print":
                    page = new PrintSettingPage();
                    break;
                case "printType":
                    page = new PrintTypeSettingPage();
                    break;
                case "name":
                    page = new RenamePage();
                    break;
                case "hours":
                    page = new HoursHolidaysPage();
                    break;
                case "arrivalTime":
                    page = new ArrivalTimePage();
                    break;
            }
            // Example: movePage("setting") takes number 1; the SettingPage constructor calls
            // movePage itself, which takes 2 and shows its page; back in the first call 1 differs
            // from 2, so the SettingPage is dropped.
            if (request != pageRequest)
            {
                return;
            }
            pageFrame.Content = page;
            // An unknown name leaves page null, which clears the frame and shows the settings
            // button again.
            settingButton.Visibility = page == null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void PageFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Pages are not gone back to, so the journal keeps none of them.
            while (pageFrame.CanGoBack)
            {
                pageFrame.RemoveBackEntry();
            }
        }

        private void SettingButton_Click(object sender, RoutedEventArgs e)
        {
            movePage("setting");
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // This handler only clears the flag; restoring the window does not set it back here.
            if (WindowState == WindowState.Minimized)
            {
                screenActive = false;
            }
        }
    }
}
