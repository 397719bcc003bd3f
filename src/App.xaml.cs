using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;

namespace TeldeNix
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private Mutex _mutex = null;

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled stays false, so the exception still ends the program after the box closes.
            MessageBox.Show(e.Exception.ToString(), "매장 포스");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            const string _appName = "Project_CodeName";
            bool createdNew;

            try
            {
                // The first instance creates and owns the named mutex; a second start gets
                // createdNew false. The field keeps the mutex alive for the whole run.
                _mutex = new Mutex(true, _appName, out createdNew);
                if (createdNew)
                {
                    base.OnStartup(e);
                }
                else 
                {
                    MessageBox.Show("프로그램이 실행중입니다.", "매장 포스", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Process.GetCurrentProcess().Kill();
                }
            }
            catch(Exception)
            {
                // Any failure creating the mutex ends the process without a message.
                Process.GetCurrentProcess().Kill();
            }
        }

        private void Application_Activated(object sender, EventArgs e)
        {
            // 다른 윈도 작업 후 돌아왔을 대..
            MainWindow mainWindow = Current.Windows.OfType<MainWindow>().FirstOrDefault();
            if (mainWindow != null)
            {
                mainWindow.screenActive = true;
            }
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
            // 다른 윈도로 넘어 왔을 때
            MainWindow mainWindow = Current.Windows.OfType<MainWindow>().FirstOrDefault();
            // The button appears only while screenActive is false; Activated sets it true.
            if(mainWindow != null && !mainWindow.screenActive)
            {
                mainWindow.showAlarmButton();
            }
        }
    }
}
