/*
 * Builds the printer-setup screen, where the user pairs an output port with a transmission speed,
 * keeps a list of such printers, sends a test page and saves the list. The constructor fills the
 * port combo from serial port names and from WMI Plug and Play entries whose names carry an LPT
 * port, adds fixed speed values and loads the saved list from application settings. Each add or
 * delete changes printList and then rebuilds the rows through refreshPrintDevice. Saving writes
 * the list to MainWindow.savedPrintList and to settings, returns to the settings page and then
 * posts the printer count.
 */
namespace TeldeNix
{
    using Newtonsoft.Json;
    using RestSharp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32.SafeHandles;
    using System.Management;
    using System.IO;
    using System.IO.Ports;

    /// <summary>
    /// Interaction logic for PrintSettingPage.xaml
    /// </summary>
    public partial class PrintSettingPage : Page
    {
        /// <summary>
        /// First MainWindow among the application's open windows; resize reads its size and Close
        /// asks it to change pages.
        /// </summary>
        private MainWindow mWindow;
        /// <summary>
        /// Stream over the parallel port handle opened by TestPrint_Click; closeLPT later closes it
        /// on a separate thread.
        /// </summary>
        private FileStream lpt1;
        private Thread lptCloseThread;
        private static readonly ushort SPPIOLength = 8;
        private static readonly ushort ECPIOLength = 4;
        /// <summary>
        /// Win32 CreateFile, used to open a device name such as "LPT1:" for writing; SetLastError
        /// keeps the Win32 error code readable after the call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern SafeFileHandle CreateFile(
          String lpFileName,
          FileAccess dwDesiredAccess,
          uint dwShareMode,
          IntPtr lpSecurityAttributes,
          FileMode dwCreationDisposition,
          uint dwFlagsAndAttributes,
          IntPtr hTemplateFile);
        /// <summary>
        /// Printers shown on the page, in display order; delete buttons refer to entries by their
        /// index in this list.
        /// </summary>
        private List<Response.PrintDevice> printList = new List<Response.PrintDevice>();
        public PrintSettingPage()
        {
            InitializeComponent();
            // Any exception here is swallowed, so filling stops at the failing step and the page
            // still opens with whatever was added up to that point; a failing LPT port query only
            // leaves out the LPT ports, so the saved printers are still loaded.
            try
            {
                mWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                this.resize();
                String[] ArrayComPortsNames = SerialPort.GetPortNames();

                // V1.2.3 출력설정 출력포트 설정 COM 과 LPT 를 함께 지원. Start
                for (int x = 0; x < ArrayComPortsNames.Length; x++)
                {
                    this.portCombo.Items.Add(ArrayComPortsNames[x]);
                }

                MainWindow.Delay(100); // wait 0.1 sec.

                try
                {
                    // Queries Plug and Play entities whose ClassGUID equals this value; only
                    // entries whose Name contains "(LPT" are used below.
                    SelectQuery query = new SelectQuery("Win32_PnPEntity", "ClassGUID=\"{4D36E978-E325-11CE-BFC1-08002BE10318}\"");

                    MainWindow.Delay(100); // wait 0.1 sec.

                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                    foreach (ManagementObject place in searcher.Get())
                    {
                        string Name = (String)place.Properties["Name"].Value;
                        if (Name.Contains("(LPT"))
                        {
                            // Example: Name "Printer Port (LPT1)" gives Start at the 'L', Last at
                            // ')', and Port "LPT1", which is added after all COM names.
                            int Start = Name.IndexOf("(LPT") + 1;
                            int Last = Name.IndexOf(')', Start);
                            string Port = Name.Substring(Start, Last - Start);
                            this.portCombo.Items.Add(Port);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // V1.2.3 출력설정 출력포트 설정 COM 과 LPT 를 함께 지원. End

                // V1.1.9 프린터가 출력설정 COM 포트 통신속도 설정 지원
                rateCombo.Items.Add(300);
                // Items are added as boxed ints, so TestPrint_Click and AddPrint_Click can cast
                // the selected item straight back to int.
                rateCombo.Items.Add(600);
                rateCombo.Items.Add(1200);
                rateCombo.Items.Add(2400);
                rateCombo.Items.Add(4800);
                rateCombo.Items.Add(9600);
                rateCombo.Items.Add(14400);
                rateCombo.Items.Add(19200);
                rateCombo.Items.Add(28800);
                rateCombo.Items.Add(38400);
                rateCombo.Items.Add(57600);
                rateCombo.Items.Add(115200);


                String printlist = Properties.Settings.Default.PrintList;
                // A null or empty setting leaves printList as the empty list created by its
                // initializer.
                if (printlist != null && !printlist.Equals(""))
                {
                    this.printList = JsonConvert.DeserializeObject<List<Response.PrintDevice>>(printlist);
                }
                refreshPrintDevice();

            }
            catch (Exception)
            {
            }
        }

        private void refreshPrintDevice()
        {
            // Counts down to index 1, so the first child of stackPanel stays and only the printer
            // rows added by earlier calls are removed.
            for(int i = stackPanel.Children.Count-1; i > 0; i--)
            {
                stackPanel.Children.RemoveAt(i);
            }

            // Each printer becomes one bordered row holding its 1-based number, its port, its
            // speed and a delete button.
            for(int i = 0; i < printList.Count; i++)
            {
                Border printDeviceBorder = new Border();
                printDeviceBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#efefef"));
                Thickness printDeviceBorderThick = printDeviceBorder.BorderThickness;
                printDeviceBorderThick.Bottom = 1;
                printDeviceBorder.BorderThickness = printDeviceBorderThick;
                printDeviceBorder.VerticalAlignment = System.Windows.VerticalAlignment.Top;

                WrapPanel printDevicePanel = new WrapPanel();
                printDevicePanel.Height = 60;
                printDevicePanel.Margin = new System.Windows.Thickness(0);

                Label printDeviceLbl = new Label();
                printDeviceLbl.Style = (Style)this.FindResource("defaultLabel");
                Thickness devicelblThick = printDeviceLbl.Margin;
                devicelblThick.Left = 21;
                devicelblThick.Top = 23;
                printDeviceLbl.Margin = devicelblThick;
                printDeviceLbl.Content = (i + 1);
                printDeviceLbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                printDeviceLbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                printDeviceLbl.Height = 18;
                printDeviceLbl.Width = 34;
                printDeviceLbl.FontSize = 16;
                printDeviceLbl.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
                Panel.SetZIndex(printDeviceLbl, 1);

                Label portLbl = new Label();
                portLbl.Style = (Style)this.FindResource("defaultLabel");
                Thickness portlblThick = portLbl.Margin;
                portlblThick.Left = 28;
                portlblThick.Top = 24;
                portLbl.Margin = portlblThick;
                portLbl.Content = printList.ElementAt(i).port;
                portLbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                portLbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                portLbl.Height = 18;
                portLbl.Width = 55;
                portLbl.FontSize = 14;
                portLbl.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
                Panel.SetZIndex(portLbl, 1);

                Label baudRateLbl = new Label();
                baudRateLbl.Style = (Style)this.FindResource("defaultLabel");
                Thickness baudRatelblThick = baudRateLbl.Margin;
                baudRatelblThick.Left = 173;
                baudRatelblThick.Top = 24;
                baudRateLbl.Margin = baudRatelblThick;
                baudRateLbl.Content = printList.ElementAt(i).brauRate;
                baudRateLbl.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                baudRateLbl.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                baudRateLbl.Height = 18;
                baudRateLbl.Width = 55;
                baudRateLbl.FontSize = 14;
                baudRateLbl.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
                Panel.SetZIndex(baudRateLbl, 1);


                Button PrintDel = new Button();
                PrintDel.Style = (Style)this.FindResource("settingButtonGraySmall");
                Thickness PrintDelThick = PrintDel.Margin;
                PrintDelThick.Left = 98;
                PrintDelThick.Top = 12;
                PrintDel.Margin = PrintDelThick;
                PrintDel.Content = "삭제";
                PrintDel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                PrintDel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                PrintDel.Height = 40;
                PrintDel.Width = 54;
                PrintDel.FontSize = 12;
                PrintDel.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#b1bac6"));
                PrintDel.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                PrintDel.Click += PrintDel_Click;
                // The row index is stored in Tag so PrintDel_Click knows which list entry to
                // remove; it stays valid because every change rebuilds all rows.
                PrintDel.Tag = i;
                Panel.SetZIndex(PrintDel, 1);

                printDevicePanel.Children.Add(printDeviceLbl);
                printDevicePanel.Children.Add(portLbl);
                printDevicePanel.Children.Add(baudRateLbl);
                printDevicePanel.Children.Add(PrintDel);
                printDeviceBorder.Child = printDevicePanel;
                stackPanel.Children.Add(printDeviceBorder);

            }
            // More than one child means at least one printer row beside the kept first child, so
            // the scroll bar is shown only when rows exist.
            if(stackPanel.Children.Count> 1)
            {
                PrintScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                PrintScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

        }

        private void PrintDel_Click(object sender, RoutedEventArgs e)
        {
            Button clickedButton = (Button)sender;
            // Removing shifts later entries down one place, and the rebuild right after gives
            // every button a fresh Tag that matches.
            printList.RemoveAt((int)clickedButton.Tag);
            this.refreshPrintDevice();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public void resize()
        {
            // Centers the body in the window; for example a window 1000 wide gives (1000 - 2 -
            // 798) / 2 = 100 on the left and the right.
            double nav_margin_x = (mWindow.Width - 2 - 798) / 2;
            double nav_margin_y = (mWindow.Height - 51 - 549) / 2;

            this.topNav.Width = mWindow.Width;
            this.gridBody.Margin = new Thickness(nav_margin_x, nav_margin_y, nav_margin_x, nav_margin_y);
        }

        /// <summary>
        /// Sends a short text followed by blank lines and PrintCommand.Cut to the selected port,
        /// using a serial port for names containing "COM" and a device handle for names containing
        /// "LPT"; a port name with neither does nothing, and any exception is shown in a message
        /// box.
        /// </summary>
        private void TestPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.portCombo.SelectedIndex == -1 || this.rateCombo.SelectedIndex == -1)
                {
                    System.Windows.MessageBox.Show("포트와 속도를 선택해 주십시오.", "위메프오 주문접수");
                    return;
                }

                String port = this.portCombo.Items.GetItemAt(portCombo.SelectedIndex).ToString();
                int baudRate = (int)this.rateCombo.Items.GetItemAt(rateCombo.SelectedIndex);
                String printText = "테스트입니다\n\n\n\n\n\n\n\n" + PrintCommand.Cut;
                if (port.IndexOf("COM") != -1)
                {
                    // The serial port is set to 8 data bits, no parity, one stop bit, no handshake
                    // and the chosen speed, then opened; the finally block closes it even if Write
                    // throws.
                    SerialPort mySerialPort = new SerialPort(port);
                    mySerialPort.Encoding = System.Text.Encoding.GetEncoding("ks_c_5601-1987");
                    mySerialPort.PortName = port;
                    mySerialPort.BaudRate = baudRate;
                    if (mySerialPort.IsOpen)
                        mySerialPort.Close();
                    mySerialPort.DataBits = 8;
                    mySerialPort.Parity = Parity.None;
                    mySerialPort.StopBits = StopBits.One;
                    mySerialPort.Handshake = Handshake.None;
                    mySerialPort.DtrEnable = true;

                    mySerialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);

                    mySerialPort.Open();
                    try
                    {
                        mySerialPort.Write(printText);
                    }
                    finally
                    {
                        mySerialPort.Close();
                    }

                    
                }
                else if (port.IndexOf("LPT") != -1)
                {
                    // The LPT path writes raw bytes, so the text is encoded with the same code
                    // page the serial path uses.
                    byte[] bytes = Encoding.GetEncoding("ks_c_5601-1987").GetBytes(printText);

                    // The speed chosen in rateCombo is not used on this path; only the port name,
                    // such as "LPT1", plus ":" is opened.
                    var handle = CreateFile(port + ":", FileAccess.Write, 0, IntPtr.Zero, FileMode.OpenOrCreate, 0, IntPtr.Zero);
                    if (!handle.IsInvalid)
                    {
                        lpt1 = new FileStream(handle, FileAccess.ReadWrite);
                        lpt1.Write(bytes, 0, bytes.Length);

                        // Closing runs on a new thread, so the click handler returns as soon as
                        // the bytes are written, without waiting for the close.
                        ThreadStart lptThread = new ThreadStart(closeLPT);
                        lptCloseThread = new Thread(lptThread);
                        lptCloseThread.Start();
                    }
                }
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on the thread started by TestPrint_Click; an exception from Close is swallowed,
        /// since no UI can be shown from that thread.
        /// </summary>
        public void closeLPT()
        {
            try
            {
                lpt1.Close();
            }catch (Exception)
            {

            }
        }

        /// <summary>
        /// Raised on a serial port thread for data the printer sends back; it only echoes that data
        /// to the console.
        /// </summary>
        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            Console.Write(((SerialPort)sender).ReadExisting());
        }

        

        private void SavePrint_Click(object sender, RoutedEventArgs e)
        {
            // Assigns the same list object rather than a copy, so later changes to printList on
            // this page also show in MainWindow.savedPrintList.
            MainWindow.savedPrintList = this.printList;
            String jsonData = JsonConvert.SerializeObject(this.printList);
            Properties.Settings.Default.PrintList = jsonData;
            Properties.Settings.Default.Save();

            this.Close();

            // Runs after the page has already moved back to settings; with two printers the body
            // is {"count":2}.
            MainWindow.sendRequest("printers", Method.POST, "{ \"count\":" + this.printList.Count + "}", true);
        }

        /// <summary>
        /// Proposes a port not yet used by any saved printer, and always sets the speed to 9600.
        /// </summary>
        private void AutoSetting_Click(object sender, RoutedEventArgs e)
        {

            List<String> portList = new List<string>();
            // Items are read from last to first, so portList[0] is the last combo entry; with LPT
            // ports added after COM ports, an unused LPT port is preferred.
            for(int i = this.portCombo.Items.Count-1; i >= 0; i--)
            {
                portList.Add(this.portCombo.Items.GetItemAt(i).ToString());
            }

            // Example: combo [COM1, COM3, LPT1] with LPT1 in printList gives portList [LPT1, COM3,
            // COM1], which becomes [COM3, COM1], so COM3 is selected.
            for (int i = portList.Count -1 ; i >= 0 ; i--)
            {
                for (int j = 0; j < printList.Count; j++)
                {
                    if(portList[i].ToString().Equals(printList.ElementAt(j).port.ToString()))
                    {
                        portList.RemoveAt(i);
                        break;
                    }
                }
            }
            // When every port is already in use, the port selection is left unchanged.
            if(portList.Count > 0)
            {
                this.portCombo.SelectedValue = portList.ElementAt(0).ToString();
            }

            // Matches the boxed int item 9600 added in the constructor.
            this.rateCombo.SelectedValue = 9600;
        }

        private void portCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void rateCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void AddPrint_Click(object sender, RoutedEventArgs e)
        {
            if (this.portCombo.SelectedIndex == -1 || this.rateCombo.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("포트와 속도를 선택해 주십시오.", "위메프오 주문접수");
                return;
            }

            // Ports are compared as strings, so each port can appear at most once in the list;
            // speeds may repeat.
            for (int i = 0; i < printList.Count; i++)
            {
                if (this.portCombo.SelectedValue.ToString().Equals(printList.ElementAt(i).port.ToString()))
                {
                    System.Windows.MessageBox.Show("동일한 포트가 설정되어 있습니다.", "위메프오 주문접수");
                    return;
                }
            }

            Response.PrintDevice newPrint = new Response.PrintDevice();
            newPrint.port = this.portCombo.SelectedValue.ToString();
            newPrint.brauRate = (int)this.rateCombo.Items.GetItemAt(rateCombo.SelectedIndex);

            printList.Add(newPrint);
            refreshPrintDevice();
        }

        /// <summary>
        /// Returns to the settings page without saving, so any changes made to printList on this
        /// page are not written to settings.
        /// </summary>
        private void Close()
        {
            mWindow.movePage("setting");
        }
    }
}
