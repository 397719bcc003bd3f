/*
 * Downloads the installer from SettingPage.updateUrl to TeldeNixToUpdate.exe in the local
 * application data TeldeNix folder, showing a spinning storyboard and a progress bar meanwhile. A
 * short-lived thread starts WebClient's async download, and the progress and completion handlers
 * marshal onto the UI thread through Dispatcher.Invoke. On success bridge.bat in the application
 * directory is started and the current process is killed; an error or cancellation shows a notice
 * and closes the window. An empty URL shows a notice and hides the window instead.
 */
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using System;
using System.Diagnostics;

namespace TeldeNix
{
    public partial class UpdateWindow : Window
    {
        string update_url;
        /// <summary>
        /// Whether the sbSpin storyboard is running; SpinAndDisappear_Click flips it.
        /// </summary>
        bool spinStatus;

        public UpdateWindow()
        {
            InitializeComponent();
            update_url = SettingPage.updateUrl;
            // A non-empty URL must be absolute, since new Uri throws on a relative string.
            if (!update_url.Equals("")) {
                Uri file_url = new Uri(update_url);
                updateProgressBar.Value = 0;
                Storyboard story = (Storyboard)this.FindResource("sbSpin");
                story.Begin(this);
                spinStatus = true;

                // The thread only starts the async download and then ends; the WebClient lives
                // until its completion handler disposes it.
                Thread updateThread = new Thread(() =>
                {
                    WebClient client = new WebClient();

                    client.DownloadProgressChanged += client_DownloadProgressChanged;
                    client.DownloadFileCompleted += client_DownloadFileCompleted;
                    client.DownloadFileAsync(file_url, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TeldeNix\\TeldeNixToUpdate.exe");
                });
                updateThread.Start();
            } else
            {
                MessageBox.Show("최신버전입니다.", "cynobex 주문접수");
                Visibility = Visibility.Hidden;
            }

        }

        void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                  delegate ()
                  {
                      double bytesIn = e.BytesReceived;
                      double totalBytes = e.TotalBytesToReceive;
                      // Percent is truncated, e.g. 3,500 of 10,000 bytes gives 35; an unknown
                      // length gives -1 total bytes, which leaves the bar unchanged.
                      double percent = (bytesIn / totalBytes) * 100;
                      if (totalBytes > 0)
                          updateProgressBar.Value = Math.Truncate(percent);
                  }));

        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            try
            {
                Dispatcher.Invoke(DispatcherPriority.Normal,
                  new Action(
                  delegate ()
                  {
                      if (e.Error != null || e.Cancelled)
                      {
                          MessageBox.Show("다운로드 하지 못했습니다.", "cynobex 주문접수");
                          Close();
                          return;
                      }
                      // The process is killed right after the batch file starts, without waiting
                      // for it.
                      Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\bridge.bat");
                      Process.GetCurrentProcess().Kill();
                  }));
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "cynobex 주문접수");
                Close();
            }
        }

        /// <summary>
        /// Each click starts or stops the sbSpin storyboard, depending on spinStatus.
        /// </summary>
        private void SpinAndDisappear_Click(object sender, RoutedEventArgs e)
        {
            if (!spinStatus)
            {
                Storyboard story = (Storyboard)this.FindResource("sbSpin");
                story.Begin(this);
                spinStatus = true;
            }
            else
            {
                Storyboard story = (Storyboard)this.FindResource("sbSpin");
                story.Stop(this);
                spinStatus = false;
            }
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {

            Close();

        }

    }
}
