using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

namespace TeldeNix
{
    /// <summary>
    /// A message box that closes itself after the timeout.
    /// </summary>
    public static class AutoClosingMessageBox
    {
        private const uint WM_CLOSE = 0x0010;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        public static void Show(string text, string caption, int timeout)
        {
            // The message box runs a nested message loop, so the timer ticks while it is open.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(timeout) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                // "#32770" is the window class of a message box.
                IntPtr messageBox = FindWindow("#32770", caption);
                if (messageBox != IntPtr.Zero)
                {
                    SendMessage(messageBox, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                }
            };
            timer.Start();
            MessageBox.Show(text, caption);
            timer.Stop();
        }
    }
}
