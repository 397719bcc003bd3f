// Stand-in for CefSharp.Wpf's browser control: it renders nothing and shows the address it was given,
// raising the loading events once that address is set.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CefSharp
{
    public interface IRequestHandler
    {
    }

    public interface IContextMenuHandler
    {
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
    }
}

namespace CefSharp.Wpf
{
    public class CefSettings
    {
        public CefSettings()
        {
            CefCommandLineArgs = new Dictionary<string, string>();
        }

        public int RemoteDebuggingPort { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; private set; }
    }

    public class ChromiumWebBrowser : ContentControl
    {
        private string address;

        public IRequestHandler RequestHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                Content = new TextBlock { Text = value, Margin = new System.Windows.Thickness(10) };
                // Loading finishes after the caller returns, as it does in a real browser.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
                    LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
                    FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs());
                }));
            }
        }

        /// <summary>No page script runs in this stand-in, so there is nothing to bind the object to.</summary>
        public void RegisterJsObject(string name, object objectToBind, bool camelCaseJavascriptNames = true)
        {
        }
    }
}
