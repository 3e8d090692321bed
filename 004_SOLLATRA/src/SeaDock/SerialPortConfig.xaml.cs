/*
 * Lists the machine's serial ports as radio buttons, after a "Closed" entry, and switches the
 * shared dock connection when one is picked. RefreshList joins the system port names with WMI Plug
 * and Play device names. It then disables ports that fail Port.Check, checks the configured dock
 * port, and disconnects the dock if that port is missing. Picking a button asks IOConnections to
 * open that port and raises PortChanged. SetPort records the single Port object that is later used
 * by both port switching and the raw comms window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Management;
using System.IO.Ports;
using System.Text.RegularExpressions;
using SOLLATRA.Communication.Serial;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Docks.UI;

namespace SeaDock
{
    /// <summary>
    /// Interaction logic for SerialPortConfig.xaml
    /// </summary>
    public partial class SerialPortConfig : UserControl
    {
        /// <summary>
        /// Ticks every five seconds, and each tick queues RefreshList.
        /// </summary>
        DispatcherTimer checkPorts = new DispatcherTimer();
        /// <summary>
        /// Set once by SetPort, then passed to UpdatePort and to the raw window.
        /// </summary>
        private Port port;
        /// <summary>
        /// Non-null only while the raw window is open; rawDisplay_Closed resets it.
        /// </summary>
        public RawCommsDisplay rawDisplay;
        public Brush _ColorDesignator; 

        public SerialPortConfig()
        {
            InitializeComponent();
            checkPorts.Tick += new EventHandler(Refresh);
            checkPorts.Interval = new TimeSpan(0, 0, 5);
            RefreshList();
        }

        public void Refresh(object sender, EventArgs e)
        {
            // ApplicationIdle priority delays the rebuild until the UI has no other pending work.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new refreshDelegate(RefreshList));
        }


        public delegate void refreshDelegate();

        public void RefreshList()
        {
            // The list is rebuilt from scratch each time, with the "Closed" entry always first.
            Ports.Children.Clear();
            RadioButton notShown = new RadioButton();
            notShown.FontFamily = new FontFamily("Arial");
            notShown.FontWeight = FontWeights.Bold;
            notShown.ToolTip = "Closed";
            notShown.Content = "Closed";
            notShown.Click += PortSelection_click;
            Ports.Children.Add(notShown);

            //lsit the com ports based on simple com and desktop port enumeration.
            string[] simpleComPorts = SerialPort.GetPortNames();

            //enumerate the device by category
            List<NameData> devicenames = new List<NameData>();
            // WMI query on a fixed device class GUID. Only names that contain "COM" are kept.
            string query = "SELECT Name FROM Win32_PnPEntity WHERE ClassGUID = '{4D36E978-E325-11CE-BFC1-08002BE10318}'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            foreach (ManagementObject device in searcher.Get())
            {
                NameData data = new NameData();
                data.friendlyName = device["Name"].ToString();
                if (data.friendlyName.Contains("COM"))
                {
                    //this is not gauranteed to be the same port order.
                    devicenames.Add(data);
                }
            }

            // Each system port name is linked to every device whose friendly name contains it as a
            // whole word. For example, COM3 matches a device named "USB Serial Port (COM3)".
            foreach (string str in simpleComPorts)
            {
                if (str.Contains("COM"))
                {
                    bool hasLinkedDevice = false;
                    foreach (NameData nd in devicenames)
                    {
                        // The port name must stand as a whole word, so COM1 does not match a
                        // device named with COM10.
                        if (Regex.IsMatch(nd.friendlyName, @"\b" + Regex.Escape(str) + @"\b"))
                        {
                            nd.simpleName = str;
                            hasLinkedDevice = true;
                        }
                    }
                    // A system port that matched no device still gets a button, with "Not
                    // Available" as its tooltip.
                    if (!hasLinkedDevice)
                    {
                        NameData data = new NameData();
                        data.simpleName = str;
                        data.friendlyName = "Not Available";
                        devicenames.Add(data);
                    }
                }
            }

            // Devices that no system port matched keep a null simpleName, so their button has no
            // label.
            foreach (NameData device in devicenames)
            {
                RadioButton button = new RadioButton();
                button.FontFamily = new FontFamily("Arial");
                button.FontWeight = FontWeights.Bold;
                button.ToolTip = device.friendlyName;
                button.Content = device.simpleName;
                button.Click += PortSelection_click;
                Ports.Children.Add(button);

                // The configured dock port and unlabelled buttons are not probed. Any other port
                // that fails Port.Check is shown disabled.
                if ((device.simpleName != null) && (device.simpleName != DockConfig.data.DockCommPort))
                {
                    if (!Port.Check(IOConnections.PortnameToID(device.simpleName)))
                        button.IsEnabled = false;
                }
            }

            bool match = false;
            foreach (RadioButton button in Ports.Children)
            {
                if (button.Content != null && button.Content.ToString() == DockConfig.data.DockCommPort)
                {
                    button.IsChecked = true;
                    match = true;
                }
            }

            // If the configured port is not listed, the dock is marked Disconnected and closing
            // the port is tried, ignoring any failure.
            if (!match)
            {
                IOConnections.dockController.opState = DockControl.OperationState.Disconnected;
                try { IOConnections.dockPort.Close(); }
                catch { }
            }
        }

        private void PortSelection_click(object sender, RoutedEventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            // A device that no system port name matched has no port to open.
            if (button.Content == null) return;
            var openResult = IOConnections.UpdatePort(port, button.Content.ToString(), 0);   //uses much simpler dockport

            // An unknown result leaves the controller's state unchanged.
            if (openResult != DockControl.OperationState.unknown) IOConnections.dockController.opState = openResult;
            // Subscribers receive the port name string as the sender, not this control.
            if (PortChanged != null)
                PortChanged(button.Content.ToString(), new EventArgs());
        }

        /// <summary>
        /// Sets the port to be selected in this serial menu.
        /// Enables the port
        /// </summary>
        /// <param name="p">Port to be assigned.</param>
        public void SetPort(Port p)
        {
            if (port != null)
                return;
            port = p;

            // Button labels take the form "COM" + id, so id 4 selects the button "COM4".
            string currentPort = "COM" + p.id;
            foreach (RadioButton Child in Ports.Children)
            {
                // Because && short-circuits, p.Open() runs only for the matching button, and that
                // button is enabled and checked only if the open succeeds.
                if (Child.Content != null &&
                  Child.Content.ToString() == currentPort &&
                  p.Open())
                {
                    Child.IsEnabled = true;
                    Child.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Disables the named button and enables every other one. "Closed" is ignored and changes
        /// nothing.
        /// </summary>
        public void DisablePortSelector(string PortName)
        {
            if (PortName == "Closed") return;
            foreach (RadioButton Child in Ports.Children)
            {
                if (Child.Content != null && Child.Content.ToString() == PortName)
                {
                    if (PortName != "Closed")
                        Child.IsEnabled = false;
                }
                else
                {
                    Child.IsEnabled = true;
                }
            }
        }

        public event EventHandler PortChanged;

        private void ShowRaw_Click(object sender, RoutedEventArgs e)
        {
            // One raw window is reused while it is open. Its title comes from the PortName label,
            // and its background is reset on every show.
            if (rawDisplay == null)
            {
                rawDisplay = new RawCommsDisplay();
                rawDisplay.Title = PortName.Content.ToString() + " Raw";
                rawDisplay.Closed += new EventHandler(rawDisplay_Closed);
                //old port
                rawDisplay.AttachPort(port);
            }
            rawDisplay.Background = ColorDesignator;
            rawDisplay.Show();
        }

        void rawDisplay_Closed(object sender, EventArgs e)
        {
            rawDisplay = null;
        }


        /// <summary>
        /// Pairs a system port name with the device's friendly name, and either part may be absent.
        /// </summary>
        private class NameData
        {
            public string simpleName;
            public string friendlyName;
        }

        public string PortNameStr
        {
            get
            {
                return PortName.Content.ToString();
            }
            set
            {
                PortName.Content = value;
            }
        }

        /// <summary>
        /// Brush applied as the raw window's background each time it is shown.
        /// </summary>
        public Brush ColorDesignator
        {
            get { return _ColorDesignator; }
            set { _ColorDesignator = value; }
        }
    }
}
