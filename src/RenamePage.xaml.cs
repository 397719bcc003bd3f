/*
 * Edits the device name, starting from the name saved in settings. Saving updates
 * MainWindow.deviceName, sends the new name to the server for MainWindow.device, stores it in
 * settings and goes back to a reloaded settings page.
 */
namespace TeldeNix
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Newtonsoft.Json;
    using RestSharp;

    /// <summary>
    /// Interaction logic for RenamePage.xaml
    /// </summary>
    public partial class RenamePage : Page
    {
        private MainWindow mWindow;
        public RenamePage()
        {
            InitializeComponent();
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            this.resize();
            DeviceName.Text = Properties.Settings.Default.DeviceName;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void NameSaveButton_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.deviceName = DeviceName.Text;
            // JsonConvert.ToString quotes and escapes the text, so a name with quotes or
            // backslashes still makes valid JSON, for example {"name":"A\"B"}.
            MainWindow.sendRequest("devices/" + MainWindow.device, Method.PUT, "{\"name\":" + JsonConvert.ToString(DeviceName.Text) + "}", true);

            Properties.Settings.Default.DeviceName = DeviceName.Text;
            Properties.Settings.Default.Save();

            Close();
        }

        public void resize()
        {
            double nav_margin_x = (mWindow.Width - 2 - 798) / 2;
            double nav_margin_y = (mWindow.Height - 51 - 549) / 2;

            this.topNav.Width = mWindow.Width;
            this.gridBody.Margin = new Thickness(nav_margin_x, nav_margin_y, nav_margin_x, nav_margin_y);
        }

        private void Close()
        {
            // Uses "setting_reload" rather than "setting", unlike the other settings pages.
            mWindow.movePage("setting_reload");
        }
    }
}
