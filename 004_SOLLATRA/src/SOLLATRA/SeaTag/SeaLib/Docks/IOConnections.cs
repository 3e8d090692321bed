/*
 * Keeps a single serial link to a docking station, together with the Protocol parser and
 * DockControl that use it. The static constructor takes the port name and baud rate from
 * DockConfig and falls back to id 0 (no port) when Port.Check rejects the number. It then hooks
 * Dock_RxData and opens the port. OpenPort, UpdatePort and Disconnect keep portOpened and the
 * controller's opState in step, and UpdatePort also writes the port name back to DockConfig. Each
 * received buffer goes to the boot, ZDOCK or plain parser, chosen by opState and dockType, and the
 * parser's error result feeds CommError.
 */
using System;
using SOLLATRA.Communication.Serial;
using System.Windows.Forms;

namespace SOLLATRA.SeaTag.SeaLib.Docks
{
    public static class IOConnections {
        public static Protocol protocol;
        public static Port dockPort;
        static bool portOpened = false;
        public static DockControl dockController;
        public static DateTime LastCommTime;
        private static bool _commError = false;
        private static bool _commErrorCanSet = true;

        static IOConnections() {
            dockPort = new Port();
            int id = 0;

            // For example, "COM3" gives 3, and a name that does not parse gives 0.
            id = PortnameToID(DockConfig.data.DockCommPort);
            if (Port.Check(id) == false) id = 0;
            dockPort.speed = DockConfig.data.DockBaudRate;
            dockPort.id = id;
            dockPort.RxData += new Port.RXDataHandler(Dock_RxData);

            protocol = new Protocol();
            dockController = new DockControl();
            OpenPort();

        }

        public static void OpenPort() {
            // Id 0 means no port is selected, so nothing is opened and the dock shows as
            // disconnected.
            if (dockPort.id == 0) {
                portOpened = false;
                dockController.opState = DockControl.OperationState.Disconnected;
                return;
            }
            if (dockPort.Open() == false) {
                MessageBox.Show("Error: Could not open Docking Station comm port: COM" + dockPort.id);
                dockController.opState = DockControl.OperationState.Disconnected;
                portOpened = false;
                return;
            }
            portOpened = true;
            // The receive thread is started only after Open succeeds.
            dockPort.EnableRxThread();
            dockController.opState = DockControl.OperationState.DetectTag;
        }
        public static void Disconnect()
        {
            // Any exception from stopping or closing is ignored, so the state always ends as
            // Disconnected.
            try
            {
                dockPort.DisableRxThread();
                dockPort.Close();
            }
            catch
            {
            }
            dockController.opState = DockControl.OperationState.Disconnected;
            portOpened = false;
        }
        public static DockControl.OperationState UpdatePort(Port port, string PortName, int BaudRate)
        {
            DockControl.OperationState result = DockControl.OperationState.unknown;

            try
            {
                port.Close();
                // A BaudRate of 0 keeps the current speed.
                if (BaudRate != 0) port.speed = BaudRate;
            }
            catch
            {
                // Here the config is changed but not saved.
                DockConfig.data.DockCommPort = "Closed";
                result = DockControl.OperationState.Disconnected;
                return result;
            }

            portOpened = false;

            // A null PortName keeps the current id.
            if (PortName != null) port.id = PortnameToID(PortName);
            if (PortName == "Closed") {
                DockConfig.data.DockCommPort = "Closed";
                DockConfig.Save();
                result = DockControl.OperationState.Disconnected;
                return result;
            }
            // If Open fails, the result stays unknown and portOpened stays false.
            if (port.Open()) {
                portOpened = true;
                port.EnableRxThread();
                result = DockControl.OperationState.DetectTag;
            }

            // The saved name is built from dockPort.id, not from the port argument.
            if (dockPort.id > 0)
            {
                DockConfig.data.DockCommPort = "COM" + dockPort.id;
            }
            else
            {
                DockConfig.data.DockCommPort = "Closed";
            }

            DockConfig.Save();

            return result;
        }

        public static int PortnameToID(string portname) {
            int id = 0;
            try {
                // Trim strips 'C', 'O' and 'M' from both ends, so "COM12" becomes "12". "Closed"
                // becomes "losed", which throws FormatException and leaves 0.
                id = Int32.Parse(portname.Trim(new char[] { 'C', 'O', 'M' }));
            } catch (FormatException) {
            }
            return id;
        }

        /// <summary>
        /// Reading the flag re-arms the setter, and a write has effect only while it is armed. An
        /// error disarms it, so the error stays until it is read.
        /// </summary>
        public static bool CommError {
            get { 
                bool rV = _commError;
                _commErrorCanSet = true;
                return rV;
            }
            set {
                // If one receive writes true and a later one writes false before any read, the
                // false is ignored, so the next read still returns true.
                if (_commErrorCanSet == true) { _commError = value; _commErrorCanSet = !value; }
            }

        }

        public static Boolean IsOpen() {
            return portOpened;
        }



        private static void Dock_RxData(object sender, EventArgs e) {
            Port.RXEventArgs arg = (Port.RXEventArgs)e;
            // These bootloader states use the '#'-framed boot parser.
            if (
                (dockController.opState == DockControl.OperationState.DetectTagBootLoader)
                ||
                (dockController.opState == DockControl.OperationState.IdleBootLoader)
                ||
                (dockController.opState == DockControl.OperationState.UploadTagFirmware)
                || 
                (dockController.opState == DockControl.OperationState.UploadFirmwareInProcess)
                ) {
                CommError = protocol.ParseBoot(arg.buf, dockController.CommandHandler);
            } else {
                switch (dockController.dockType) {
                    // The ZDOCK parser first unwraps the "ATDU" data units and then runs the
                    // normal '$' parser on their payload.
                    case DockControl.DockTypes.ZDOCK: CommError = protocol.ParseSerialNet(arg.buf, dockController.CommandHandler); break;
                    default: CommError = protocol.Parse(arg.buf, dockController.CommandHandler); break;
                }
            }
            LastCommTime = DateTime.Now;
        }
        public static void Close()
        {
            // This stops only the controller; the port itself is left as it is.
            dockController.Stop();
        }

    }
}
