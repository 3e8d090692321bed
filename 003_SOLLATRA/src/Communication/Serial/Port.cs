/*
 * Wraps a System.IO.Ports.SerialPort named COM<number> with 8 data bits, no parity and one stop
 * bit, and turns its traffic into events. Received bytes are delivered through RxData once
 * EnableRxThread has subscribed DataRxHandler to the port's DataReceived event. Successful writes
 * are echoed through TxData. Write and Close lock the inner SerialPort so they exclude each other.
 * Close raises Closed before shutting the port down.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace SOLLATRA.Communication.Serial
{
    public class Port
    {
        private SerialPort serialPort;//Device port Serial control class objects
		/// <summary>
		/// Stops DataRxHandler from being subscribed twice, and is checked inside its read loop so
		/// disabling can end a read in progress.
		/// </summary>
		private bool rxEventEnabled;	// is the message thread running?
		private int portNumber; // number in COM<number>

		#region TX/RX Events
		public delegate void RXDataHandler (object sender, EventArgs e);
		public delegate void TXDataHandler (object sender, EventArgs e);
		public delegate void ClosedHandler (object sender, EventArgs e);

		public RXDataHandler GetRxDataInvocationList()
		{
			return RxData;
		}

		public TXDataHandler GetTxDataInvocationList()
		{
			return TxData;
		}

		public ClosedHandler GetCloseInvocationList()
		{
			return Closed;
		}

		public int WriteTimeout
		{
			get
			{
				return serialPort.WriteTimeout;
			}
			set
			{
				serialPort.WriteTimeout = value;
			}
		}
		#region Accessors
		public event RXDataHandler RxData;
		public event TXDataHandler TxData;
		public event ClosedHandler Closed; 

		public class TXEventArgs : EventArgs
		{
			public byte[] buf;
			public TXEventArgs (byte[] buffer)
			{
				buf = buffer;
			}
		}

		public class RXEventArgs : EventArgs
		{
			public byte[] buf;
			public RXEventArgs (byte[] buffer)
			{
				buf = buffer;
			}
		}
		#endregion 
		/// <summary>
		/// A portNumber of -1 means no COM number has been assigned yet.
		/// </summary>
		private void init()
		{
            serialPort = new System.IO.Ports.SerialPort();
			this.serialPort.DataBits = 8;
			this.serialPort.Parity = Parity.None;
			this.serialPort.StopBits = StopBits.One;
			this.rxEventEnabled = false;
			this.portNumber = -1;
		}

		// default constructor
		public Port ()
		{
			init();
		}

		public Port (int commPort, int baudRate)
		{
			init();
			// commPort 3 gives the port name "COM3".
			this.serialPort.PortName = "COM" + commPort;
			this.serialPort.BaudRate = baudRate;
			this.portNumber = commPort;
		}
		
		/// <summary>
		/// Probes a port by opening and closing a temporary instance; any exception from Open, such
		/// as a missing or busy port, yields false.
		/// </summary>
		public static bool Check(int port)
	        {
		            SerialPort sp = new SerialPort("COM"+port);
	                try
	                {
		            sp.Open();
		        }
	                catch
	                {
		            return false; 
		        }
		            sp.Close();
		            return true;
	        }
		/// <summary>
		/// Calling Open again on an open port returns true without reopening. DTR is raised only
		/// after a successful open.
		/// </summary>
		public bool Open ()
		{
			//Check if the serial port is opened, if it is already opened, return true
			//先检查串口是否开启，如果已经开启，直接返回true
			if (this.serialPort.IsOpen) {
				return true;
			}

			//Try to open the serial port, return false if an error occurs
			try {
				this.serialPort.Open ();
                this.serialPort.DtrEnable = true;
			}
			catch {
				return false;					
			}
    			return true;
		}

		// start the thread that receives messages from Port
		public void  EnableRxThread() 
		{
			// No thread is created here; the handler runs on the thread SerialPort uses to raise
			// DataReceived.
			if (!this.rxEventEnabled) {
				this.rxEventEnabled = true;
				this.serialPort.DataReceived += new SerialDataReceivedEventHandler(this.DataRxHandler);
			}
		}

		// stop the thread that receives messages from Port
		public  void DisableRxThread()  
		{
			if (this.rxEventEnabled) {
				this.rxEventEnabled=false;
				// Removing a fresh delegate works because delegates compare equal when they have
				// the same target and method.
				this.serialPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataRxHandler);
			}
		}

		// whether the serial port is open
		public  bool IsOpen
		{
			get 
			{
				return this.serialPort.IsOpen;
			}
		}
		// Close the serial port
		public void Close()
		{
		        // Closed fires first, while the port is still open. Inside the lock, receiving is
		        // detached, a one-second pause lets a running handler finish, and 1 ms timeouts
		        // keep Close from waiting on pending data. The original timeouts and RTS/DTR
		        // settings are then restored on the object, ready for the next Open.
		        this.OnClosed();
		        this.serialPort.RtsEnable = false;
			this.serialPort.DtrEnable = false;
			lock (this.serialPort) {
				// avoid hanging on buffer write
				int origWriteTo = this.serialPort.WriteTimeout;
				int origReadTo = this.serialPort.ReadTimeout;
				this.DisableRxThread();
				System.Threading.Thread.Sleep(1000);
				this.serialPort.WriteTimeout = 1;
				this.serialPort.ReadTimeout = 1;
			        this.serialPort.Close();
				this.serialPort.WriteTimeout = origWriteTo;
				this.serialPort.ReadTimeout = origReadTo;
			        }
			this.serialPort.RtsEnable = true;
			this.serialPort.DtrEnable = true;
		}

		/// <summary>
		/// Returns the byte count, or 0 when the port is closed or the write throws. TxData fires
		/// only after a successful write, outside the lock.
		/// </summary>
		public uint Write(byte[] buf)
		{
			try {
				lock(this.serialPort) {
					if (this.serialPort.IsOpen) {
                        serialPort.Write(buf, 0, buf.Length);
					} else {
						return (0);
					}
				}
			}
			catch {
				return (0); // 0 Bytes written to port
			}
			
			this.DataTxHandler(buf);
			return((uint)buf.Length);
		}
		
		/// <summary>
		/// Returns the character count, while TxData gets the text encoded with the port's
		/// Encoding, so the two lengths can differ for multi-byte characters.
		/// </summary>
		public uint Write(string buf)
		{
			try {
				lock(this.serialPort) {
					if (this.serialPort.IsOpen) {
						this.serialPort.Write(buf.ToCharArray(),0,buf.Length);
					} else {
						return (0);
					}
				}
			}
			catch {
				return (0); // 0 Bytes written to port
			}
			
			this.DataTxHandler(buf);
			return((uint)buf.Length);
		}
		
		/// <summary>
		/// Busy-waits until the driver's output queue is empty; Sleep(0) yields the rest of the
		/// time slice between checks.
		/// </summary>
		public void WaitAllTx ()
		{
			while (serialPort.BytesToWrite > 0)
				Thread.Sleep(0); // this should allow other threads to run
		}
		
		/// <summary>
		/// The uint sizes are cast to int; any exception from the setters gives false.
		/// </summary>
		public bool SetBuffers (uint inBuf, uint outBuf)
		{
			try {
				this.serialPort.ReadBufferSize = (int)inBuf;
				this.serialPort.WriteBufferSize = (int)outBuf;
			} catch {
				return false;
			}
			return true;
		}

		public bool Flush (bool rx, bool tx)
		{
			if (rx)
				this.serialPort.DiscardInBuffer();
			if (tx)
				this.serialPort.DiscardOutBuffer();
			return true;
		}

		/// <summary>
		/// Setting id also renames the port, so 5 gives "COM5".
		/// </summary>
		public int id
		{
			get
			{
				return (this.portNumber);
			}
			set
			{
				this.portNumber = value;
				this.serialPort.PortName = "COM" + this.portNumber;
			}
		}

		public int speed
		{
			get
			{
				return (this.serialPort.BaudRate);
			}
			set
			{
				this.serialPort.BaudRate = value;
			}
		}
		
		private void _resetEvents ()
		{
			this.RxData = null;
			this.TxData = null;
			this.Closed = null;
		} 

		private void OnClosed ()
		{
			if (Closed != null) {
				Closed (this,new EventArgs());
			}
		}

		/// <summary>
		/// Reads only the bytes counted when the event started, one at a time, and raises at most
		/// one RxData per event. A timeout or a disable in the middle drops the partial buffer
		/// without raising RxData.
		/// </summary>
		private   void DataRxHandler(object sender, SerialDataReceivedEventArgs e)
		{
		    if (this.rxEventEnabled && this.RxData != null) {
			    int count = this.serialPort.BytesToRead;
			    byte[] buf = new byte[count];
			    for(int i=0;i<count;i++)
			    {
				if (!this.rxEventEnabled)
				    return;
				try {
				    buf[i]= (byte)this.serialPort.ReadByte();
				} catch (TimeoutException) {
				    return;
				}
			    }    
			    Port.RXEventArgs r = new Port.RXEventArgs(buf);
			
			    if (this.RxData != null)
				    this.RxData(this,r);
		    }
		}
		
		private void DataTxHandler (string Buffer)
		{
			if (this.TxData != null) {
				this.TxData (this, new Port.TXEventArgs (this.serialPort.Encoding.GetBytes(Buffer)));
			}
		}
		
		private void DataTxHandler (byte[] Buffer)
		{
			if (this.TxData != null) {
				this.TxData (this, new Port.TXEventArgs (Buffer));
			}
		}
		#endregion // accessors

		public static readonly int[] StdBaudRates = {300, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600};

		/// <summary>
		/// Main tries COM0 to COM254 at 115200 baud and calls Close even on ports that failed to
		/// open; each Close pauses one second, so a full run takes over four minutes.
		/// </summary>
		public class Test {
			[MTAThread]
			private static void Main()
			{
				Console.WriteLine("Testing Communication.Serial.Port class");
			
				for (int i=0;i<255;i++)
				{
				    Port port = new Port(i,115200);
				    if (port.Open()) {
					    Console.WriteLine("Port " + i + " Ok");
				    }
				    port.Close();
				}
			}
			
			static int rx_index = 0;
			/// <summary>
			/// rx_index is static, so numbering continues across calls.
			/// </summary>
			static void port_in_RxData (object sender, EventArgs e)
			{
                Port.RXEventArgs r = (Port.RXEventArgs)e;
				for (int i=0; i<r.buf.Length; i++)
				{
					System.Console.WriteLine(rx_index.ToString() + " " + ((char)r.buf[i]).ToString() + " : " + r.buf[i].ToString("x"));
					rx_index++;
				}
			}

        }


    }
}
