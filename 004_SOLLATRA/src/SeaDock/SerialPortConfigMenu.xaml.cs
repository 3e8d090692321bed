using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.Remoting.Contexts;
using System.Management;
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Docks.UI;
using SOLLATRA.SeaTag.SeaLib.Tags;
using SOLLATRA.Communication.Serial;
using System.Windows.Threading;

namespace SeaDock
{
    /// <summary>
    /// Interaction logic for SerialPortConfigMenu.xaml
    /// </summary>
    public partial class SerialPortConfigMenu : MenuItem
    {
        /// <summary>
        /// Stays null until SetPort assigns it; PortSelection_click and the raw data window both
        /// use whatever value it holds at that moment.
        /// </summary>
        Port port = null;
        /// <summary>
        /// Starts as one empty name so the first RefreshList never matches the system list and
        /// always builds the menu.
        /// </summary>
        private string[] ports = new string[] { "" };
        public RawCommsDisplay rawDisplay;
        public System.Windows.Media.Brush _ColorDesignator;
        DispatcherTimer checkPorts = new DispatcherTimer();

        public SerialPortConfigMenu()
        {
            InitializeComponent();
            // Every 5 seconds the tick queues a rebuild of the port list, so ports plugged in or
            // removed show up without opening the menu.
            checkPorts.Tick +=new EventHandler(Refresh);
            checkPorts.Interval = new TimeSpan(0, 0, 5);
            checkPorts.Start();

            RefreshList();
            
        }

        public void Refresh(object sender, EventArgs e)
        {
            // Queued at ApplicationIdle so the WMI query and menu rebuild run only after pending
            // UI work, on the UI thread that owns Ports.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new refreshDelegate(RefreshList));
        }


        public delegate void refreshDelegate();
        public void RefreshList()
        {
            
            // Get all port names 
            string[] portNames = SerialPort.GetPortNames();

            try
            {
                // Check to see if anything has changed
                bool isSame = true;
                // Compares names position by position, so the same ports returned in a different
                // order still count as a change and rebuild the menu.
                if (ports.Length == portNames.Length)
                {
                    for (int i = 0; i < ports.Length; i++)
                    {
                        if (ports[i] != portNames[i])
                            isSame = false;
                    }
                    if (isSame)
                        return;
                }
            }
            catch { }

            // Check to see if anything has changed
            if (ports.Equals(portNames))
                return;
            // Saved before the menu is rebuilt, so if the WMI query below throws, the next tick
            // sees no change and leaves the partial menu in place.
            ports = portNames;

            // Clear menu
            Ports.Items.Clear();

            // Add 'Closed' option by default
            RadioButton newButton = new RadioButton();
            newButton.FontFamily = new FontFamily("Arial");
            newButton.FontWeight = FontWeights.Bold;
            newButton.ToolTip = "Closed";
            newButton.Content = "Closed";
            newButton.Click += PortSelection_click;
            Ports.Items.Add(newButton);

            // Get all communication port names available in the system.  This includes USB-to-serial devices like our dock
            // Also note, dock USB-to-serial drivers *must* be installed prior to running SeaTag
            List<NameData> ptNames = new List<NameData>();
            // The GUID is the Windows device class for ports; the Name of such a device holds its
            // COM name in its text, which is what the matching below relies on.
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher("SELECT Name FROM Win32_PnPEntity WHERE ClassGUID = '{4D36E978-E325-11CE-BFC1-08002BE10318}'");

            foreach (ManagementObject item in searcher.Get())
            {
                NameData newData = new NameData();
                newData.friendlyName = item["Name"].ToString();
                // Devices whose name has no "COM" are dropped, so they never get a menu entry.
                if (newData.friendlyName.Contains("COM"))
                    ptNames.Add(newData);
            }

            // Add available COM port names to the list
            foreach (string name in portNames)
            {
                // Each system port is attached to every friendly name that contains it as a whole
                // word, so "COM1" does not match a device named "...(COM10)".
                if (name.Contains("COM"))
                {
                    bool newPort = false;
                    foreach (NameData nameData in ptNames)
                        if (Regex.IsMatch(nameData.friendlyName, @"\b" + Regex.Escape(name) + @"\b"))
                        {
                            nameData.simpleName = name;
                            newPort = true;
                        }

                    // A port with no matching device still gets a menu entry, with the tooltip
                    // "Not Available".
                    if (!newPort)
                    {
                        NameData newData = new NameData();
                        newData.simpleName = name;
                        newData.friendlyName = "Not Available";
                        ptNames.Add(newData);
                    }
                }
            }

            // For each communication port details create a menu item to select the port
            foreach (NameData name in ptNames)
            {
                RadioButton newButton1 = new RadioButton();
                newButton1.FontFamily = new FontFamily("Arial");
                newButton1.FontWeight = FontWeights.Bold;
                newButton1.ToolTip = name.friendlyName;
                newButton1.Content = name.simpleName;
                newButton1.Click += PortSelection_click;
                Ports.Items.Add(newButton1);

                // Disable option if port is currently being used by another application
                try
                {
                    // The configured dock port is never disabled here even though this program
                    // holds it open; other ports are disabled when Port.Check returns false, and a
                    // device entry with no simple name stays enabled.
                    if (name.simpleName != null && name.simpleName != DockConfig.data.DockCommPort && !Port.Check(IOConnections.PortnameToID(name.simpleName)))
                        newButton1.IsEnabled = false;
                }
                catch
                {
                    // If the check throws, the entry is disabled as well.
                    newButton1.IsEnabled = false;
                }
            }

            // Select current port based on DockConfig data (no dock yet attached)
            bool found = false;
            // Every item in Ports is a RadioButton because RefreshList only ever adds
            // RadioButtons; any other item type would make this cast throw.
            foreach (RadioButton name in Ports.Items)
            {
                try
                {
                    if (name.Content.ToString() == DockConfig.data.DockCommPort)
                    {
                        name.IsChecked = true;
                        found = true;
                    }
                }
                catch { }
            }

            // If we couldn't find the port that was in the application configuration it has been removed
            // So we'll close the serial port to make sure no other writes go out since they ill not succeed
            if (!found)
            {
                // The configured port has gone, so the state is set to Disconnected and the port
                // is closed, and later writes do not go to a missing device.
                IOConnections.dockController.opState = DockControl.OperationState.Disconnected;
                try { IOConnections.dockPort.Close(); }
                catch { }
            }
        }

        private void PortSelection_click(object sender, RoutedEventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // A device that no system port name matched has no port to open.
            if (rb.Content == null) return;

            // The "Closed" entry passes the text "Closed" on as the port name.
            // OperationState.unknown means the state did not change, so the current state is kept.
            DockControl.OperationState newState = IOConnections.UpdatePort(port, rb.Content.ToString(), 0);
            if (newState != DockControl.OperationState.unknown)
                IOConnections.dockController.opState = newState;

            if (PortChanged != null)
                PortChanged(rb.Content.ToString(), new EventArgs());
        }

        public event EventHandler PortChanged;

        /// <summary>
        /// A method to change the port on the port selection menu
        /// This is used after we have opened a dock and seen that the user's selected port has changed
        /// </summary>
        /// <param name="p"></param>
        public void SetPort(Port p)
        {
            // Only the first Port given is taken; later calls are ignored while the field is set.
            if (port != null)
                return;

            port = p;
            // Menu entries are labelled "COM" followed by the port id, so the id is turned into
            // that text to find the matching entry.
            string pSetting = "COM" + p.id;
            foreach (RadioButton items in Ports.Items)
            {
                if (items.Content != null && items.Content.ToString() == pSetting)
                {
                    // The entry is checked only if the port opens; if it fails the menu keeps its
                    // previous selection.
                    if (p.Open())
                    {
                        items.IsEnabled = true;
                        items.IsChecked = true;
                    }
                }
            }


        }

        public void DisablePortSelector(string PortName)
        {
            if (PortName == "Closed")
                return;
            
            // Only the named port is disabled and every other entry, "Closed" included, is enabled
            // again, so any earlier disabling is undone, including that done by RefreshList.
            foreach (RadioButton item in Ports.Items)
            {
                if (item.Content != null && item.Content.ToString() == PortName)
                {
                    if (PortName != "Closed")
                        item.IsEnabled = false;
                }
                else
                {
                    item.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Display the raw tag communication in a window
        /// </summary>
        public void ShowRaw_Click(object sender, RoutedEventArgs e)
        {
            // Only one raw window exists at a time; a second click brings the open window to the
            // front.
            if (rawDisplay == null)
            {
                rawDisplay = new RawCommsDisplay();
                rawDisplay.Title = "Dock Port Raw Data";
                rawDisplay.Closed += new EventHandler(rawDisplay_Closed);
                // The port is given only when the window is created, so a port set later does not
                // reach a window that is already open.
                rawDisplay.AttachPort(port);
                IOConnections.dockController.rawCommsDisplay = rawDisplay;
            }
            rawDisplay.Background = ColorDesignator;
            rawDisplay.Show();
            rawDisplay.Activate();
        }

        void rawDisplay_Closed(object sender, EventArgs e)
        {
            // Dropped on close so the next click makes a new window, since a closed WPF window
            // cannot be shown again.
            rawDisplay = null;
            IOConnections.dockController.rawCommsDisplay = null;
        }


        /// <summary>
        /// Gets or sets the Color Designator for the dock
        /// </summary>
        public System.Windows.Media.Brush ColorDesignator
        {
            get { return _ColorDesignator; }
            set
            {
                _ColorDesignator = value;
            }
        }

        private class NameData
        {
            public string simpleName;
            public string friendlyName;
        }

        private void Ports_Click(object sender, RoutedEventArgs e)
        {
            // Both Click and MouseLeftButtonDown run this, so one click can rebuild the list
            // twice; the change check makes the second call return early when nothing has changed.
            RefreshList();
        }

    }
}
