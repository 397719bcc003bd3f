/*
 * Shows a small widget window that can be dragged and that brings the main window back. The
 * constructor puts an image from the TeldeNix folder under local application data on the button.
 * Dragging with the left mouse button moves the window, and releasing the button saves its
 * position to the user settings. A double-click restores a minimized main window, hides the widget
 * and activates the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Media.Imaging;

namespace TeldeNix
{
    /// <summary>
    /// PopupButtonWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PopupButtonWindow : Window
    {
        private MainWindow mainWindow;

        public PopupButtonWindow()
        {
            // Stores the first open MainWindow; if none is open this is null, and the double-click
            // handler's catch absorbs the resulting error.
            mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();

            InitializeComponent();

            string logoPath = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\TeldeNix\widget.png";

            // If the image fails to load, the exception is swallowed and the button keeps the
            // content set in its XAML.
            try
            {
                WidgetButton.Content = new Image
                {
                    Source = new BitmapImage(new Uri(logoPath)),
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 113,
                    Height = 113
                };
            }
            catch(Exception ex1)
            {

            }
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Console.WriteLine("Call Logo_MouseDown ");

            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove moves the window with the mouse until the left button is released.
                this.DragMove();
            }
        }

        private void Button_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Saves the current position, so a later session can place the widget where it was
            // dropped.
            Properties.Settings.Default.WidgetLeft = this.Left;
            Properties.Settings.Default.WidgetTop = this.Top;
            Properties.Settings.Default.Save();
        }

        private void WidgetButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Invoke runs synchronously on this window's dispatcher, so the main window is
                // restored before the widget hides.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (mainWindow.WindowState == WindowState.Minimized)
                    {
                        mainWindow.WindowState = WindowState.Normal;
                    }
                }));

                // The widget is hidden, not closed, so it can be shown again later.
                this.Hide();
                mainWindow.Activate();
            }
            catch (Exception ex1)
            {

            }
        }
    }
}
