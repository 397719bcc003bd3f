/*
 * Lets the user pick one of four print layouts and stores the choice in settings as a 1-based
 * number. The combo index is always the stored value minus one, and a preview image is shown for
 * the index selected. Saving writes the value and returns to the settings page.
 */
namespace TeldeNix
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for PrintTypeSettingPage.xaml
    /// </summary>
    public partial class PrintTypeSettingPage : Page
    {
        private MainWindow mWindow;
        public PrintTypeSettingPage()
        {
            InitializeComponent();
            mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
            this.resize();

            PrintTypeCombo.Items.Add("분리형 - 일반");
            PrintTypeCombo.Items.Add("분리형 - 큰글씨");
            PrintTypeCombo.Items.Add("통합형 - 일반");
            PrintTypeCombo.Items.Add("통합형 - 큰글씨");
            // Example: a stored PrintType of 3 selects index 2, "통합형 - 일반"; a stored 0 gives -1,
            // which leaves nothing selected.
            PrintTypeCombo.SelectedIndex = Properties.Settings.Default.PrintType - 1;
        }

        private void SavePrint_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, SelectedIndex is -1, so 0 is stored.
            Properties.Settings.Default.PrintType = this.PrintTypeCombo.SelectedIndex + 1;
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

        private void PrintTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 to 3 chooses the preview resource in the same order as the items; any other
            // index leaves the current preview in place.
            if(PrintTypeCombo.SelectedIndex == 0)
            {
                typeScrollViewer.Content = (Image)FindResource("type0");
            }else if (PrintTypeCombo.SelectedIndex == 1)
            {
                typeScrollViewer.Content = (Image)FindResource("type0_2");
            }
            else if (PrintTypeCombo.SelectedIndex == 2)
            {
                typeScrollViewer.Content = (Image)FindResource("type1");
            }
            else if (PrintTypeCombo.SelectedIndex == 3)
            {
                typeScrollViewer.Content = (Image)FindResource("type1_2");
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            mWindow.movePage("setting");
        }
    }
}
