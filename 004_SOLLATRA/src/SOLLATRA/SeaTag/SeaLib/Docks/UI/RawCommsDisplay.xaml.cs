using System;
using System.Text;
using System.Windows;

using SOLLATRA.Communication.Serial;

namespace SOLLATRA.SeaTag.SeaLib.Docks.UI
{
    /// <summary>
    /// Shows the raw traffic of a port: bytes received through the port's RxData, and the
    /// commands the dock controller sends through AddOutStr_safe (every port write in DockControl
    /// passes them on, so TxData is not shown a second time).
    /// </summary>
    public partial class RawCommsDisplay : Window, Formatter
    {
        private Port port;

        public RawCommsDisplay()
        {
            InitializeComponent();
            this.Closed += new EventHandler(RawCommsDisplay_Closed);
        }

        public void AttachPort(Port p)
        {
            port = p;
            port.RxData += new Port.RXDataHandler(Port_RxData);
        }

        private void Port_RxData(object sender, EventArgs e)
        {
            AddOutStr_safe(Encoding.ASCII.GetString(((Port.RXEventArgs)e).buf));
        }

        /// <summary>
        /// May be called from any thread; the text is appended on the window's own thread.
        /// </summary>
        public void AddOutStr_safe(string str)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RawText.AppendText(str);
                RawText.ScrollToEnd();
            }));
        }

        private void RawCommsDisplay_Closed(object sender, EventArgs e)
        {
            if (port != null)
                port.RxData -= new Port.RXDataHandler(Port_RxData);
        }
    }
}
