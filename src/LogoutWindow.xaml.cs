/*
 * Confirming deletes this PC from the server's device list, empties and saves the token, then sets
 * SettingPage.doLogout; cancelling only closes.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Windows;

namespace TeldeNix
{
    /// <summary>
    /// Asks to confirm the log out; SettingPage reads the answer from SettingPage.doLogout.
    /// </summary>
    public partial class LogoutWindow : Window
    {
        public LogoutWindow()
        {
            InitializeComponent();
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // JsonConvert.ToString quotes and escapes the name as a JSON string; the response is
            // not checked, so the local logout goes ahead even if this call fails.
            MainWindow.sendRequest("devices/" + MainWindow.device, Method.DELETE, "{\"name\":" + JsonConvert.ToString(MainWindow.deviceName) + "}", true);

            Properties.Settings.Default.Token = "";
            Properties.Settings.Default.Save();
            SettingPage.doLogout = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
