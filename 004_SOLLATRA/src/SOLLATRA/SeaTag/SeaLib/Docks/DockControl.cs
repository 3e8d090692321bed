/*
 * Drives a serial-attached dock and the tag on it through a state machine whose opState setter
 * runs each state's action. Commands go out through CmdOut or the two CmdOut_handshake overloads,
 * which serialise writes by locking the port. Replies arrive in CommandHandler, which keeps the
 * last reply, signals a per-command AutoResetEvent that WaitCmd blocks on, and turns heartbeats
 * into state changes. Four DispatcherTimers poll the tag while it connects, charges or idles; they
 * fall back to DetectTag when it goes quiet, or move to Sleep after an hour idle. Long jobs run on
 * BackgroundWorkers whose completion handlers choose the next state: config read and write,
 * download, erase, firmware upload, script playback and release test.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Timers;
using System.Text;
using System.IO;

using SOLLATRA.SeaTag.SeaLib.Tags;
using SOLLATRA.SeaTag.SeaLib.Docks.UI;
using SOLLATRA.Communication.Serial;

using System.Windows.Threading;
using System.Collections.Generic;

namespace SOLLATRA.SeaTag.SeaLib.Docks
{
	public class DockControl
    {
        public const int STARTUPDELAY = 3000;
        /// <summary>
        /// Pause in milliseconds between lines sent by the play-script worker.
        /// </summary>
        public const int DETECTIONDELAY = 500;
        /// <summary>
        /// Seconds of silence before checkTimeout falls back to detection, and seconds between
        /// boot-loader pings in doIdleBootLoader.
        /// </summary>
        public const int DOCKTIMEOUT = 30;
        /// <summary>
        /// Milliseconds to wait for the reply to a single command or handshake attempt.
        /// </summary>
        public const int HANDSHAKETIMEOUT = 3000;
        public const int DLTIMEOUT = 10000;
        public const int PACKETSIZE = 16;
        /// <summary>
        /// Used in different units at different sites: 10 seconds for the connect-timer interval
        /// and the idle re-detect age, 10 milliseconds in InitTimers and in the upload's failure
        /// pause, and a count of 10 attempts for the upload ping.
        /// </summary>
        public const int HANDSHAKERETRY = 10;
        /// <summary>
        /// Consecutive failed record sends tolerated during firmware upload; the sixth in a row
        /// aborts the upload.
        /// </summary>
        public const int FIRMWAREUPDATERETRIES = 5;
        /// <summary>
        /// Minutes the dock must stay Idle before sleepTimer moves it to Sleep.
        /// </summary>
        public const int SLEEPMODETIME = 60;

        public delegate void dockControlDelegate();

        public enum DockTypes{ SDOCK1 = 1, SDOCK2 = 2, ZDOCK = 3 };

        DockTypes _dockType = DockTypes.SDOCK1;
		/// <summary>
		/// Raises dockChanged on every assignment, even when the value is unchanged. ZDOCK changes
		/// how CmdOut and both handshakes frame outgoing strings.
		/// </summary>
		public DockTypes dockType{
			get {return _dockType;}
			set {
				_dockType = value;
				On_dockChanged(EventArgs.Empty);
			}
		}

        /// <summary>
        /// States with no case in the opState setter, such as Disconnected or
        /// UploadFirmwareInProcess, trigger no action when set; they only inform timers and
        /// listeners.
        /// </summary>
        public enum OperationState
        {
            Disconnected,
            Sleep,
            Charging,
            DetectTagBootLoader,
            IdleBootLoader,
            DetectTag,
            ConnectToTag,
            Connected,
            Idle,
            Download,
            DownloadInProcess,
            UploadTagFirmware,
            UploadDockFirmware,
            UploadFirmwareInProcess,
            Erase,
            WriteConfig,
            ReadConfig,
            ReleaseTest,
            PlayScript,
            PlayScriptInProgress,
            LoadArgosLog,
            LoadArgosLogInProgress,
            ConnectionTest,
            unknown
        };

        public bool factoryMode;
        public bool verifyingConfig = false;

        public int uploadSize;
        public int dockID;

        /// <summary>
        /// A different value raises opStateChanged while _opState still holds the old value, then
        /// stores it. It stops sleepTimer unless the new state is Sleep, and runs the new state's
        /// action synchronously on the caller's thread. Actions may set opState again, so one
        /// assignment can walk several states, for example Connected then ReadConfig, with nested
        /// events.
        /// </summary>
        public OperationState opState
        {
            get { return _opState; }
            set
            {
                if (_opState == value) return; // no change
                On_opStateChanged(new opStateChangedEventArgs(_opState, value)); // trigger event
                _opState = value;
                if (_opState != OperationState.Sleep && sleepTimer.IsEnabled)
                    sleepTimer.Stop();
                switch (_opState)
                {
                    case OperationState.DetectTag:
                        // The tag is told to leave turbo mode while the port still runs at its
                        // current rate. Only then is the port returned to the configured dock baud
                        // rate.
                        if (tag.Turbo.Enabled) 
						{
							doTurboMode(false);
                            IOConnections.UpdatePort(port, port.id.ToString(), DockConfig.data.DockBaudRate);
							tag.Turbo.Enabled = false;
							
						}
                        // connectTimer keeps sending detect and CONNECT until a reply is recorded;
                        // see doConnect.
                        if (!connectTimer.IsEnabled)
                        {
                            connectTimer.Start();
                        }
                        break;
                    // MONITOR is sent twice. While in Sleep, CommandHandler only records incoming
                    // replies and neither signals waiters nor changes state.
                    case OperationState.Sleep:
                        doMonitor();
                        doMonitor();
                        break;
                    // Sends CONNECT, then polls every 10 s through connectTimer. timeoutTimer
                    // falls back to DetectTag after 30 s of silence. Because the setter ignores
                    // unchanged values, repeated low-voltage heartbeats do not redo this.
                    case OperationState.Charging:
                        doConnectToTag();
                        connectTimer.Interval = new TimeSpan(0, 0, HANDSHAKERETRY);
                        if (!connectTimer.IsEnabled)
                            connectTimer.Start();
                        if (!timeoutTimer.IsEnabled)
                            timeoutTimer.Start();
                        break;
                    // Blocks the calling thread for about 600 ms across two CONNECT sends. When a
                    // heartbeat triggers this, that is the thread delivering replies.
                    // connectProgress starts at 20, and later heartbeats raise it or clear it.
                    case OperationState.ConnectToTag:
                        connectProgress = 20;
                        Thread.Sleep(300);
                        doConnectToTag();
                        Thread.Sleep(300);
                        doConnectToTag();

                        if (!connectTimer.IsEnabled)
                        {
                            connectTimer.Start();
                        }
                        break;
                    case OperationState.Connected:
                        // Cleared so that a missing or non-numeric MODEL reply leaves Model empty
                        // instead of holding the previous tag's value.
                        tag.Model = "";
                        doGetModel();
                        // A tag whose model cannot be identified sends the dock back to detection,
                        // which restarts connectTimer.
                        if (tag._Model == Tag.TagModel.NA)
                        {
                            opState = OperationState.DetectTag;
                            break;
                        }

                        // ID and model are saved because the tag object is replaced below by a
                        // model-specific type. Only ID, model and LastDetected are set on the new
                        // object, so the old object's other state, including Heart, is not carried
                        // over.
                        int ID = tag.ID;
                        Tag.TagModel model = tag._Model;

                        switch (tag._Model)
                        {
                            case Tag.TagModel.GEO:
                                tag = new Geo();
                                break;
                            case Tag.TagModel.GEO_B:
                                tag = new Geo();
                                break;

                            case Tag.TagModel.SMOD:
                                tag = new Mod();
                                break;
                            case Tag.TagModel.SMOD_B:
                                tag = new Mod();
                                break;

                            case Tag.TagModel.SMOD_C:
                                tag = new Mod();
                                break;
                            case Tag.TagModel.SGEO2:
                                tag = new GeoPSAT();
                                break;
                            case Tag.TagModel.SGEO2B:
                                tag = new GeoPSAT();
                                break;
                            case Tag.TagModel.SGEO2_TT:
                                tag = new GeoPSAT();
                                break;
                            case Tag.TagModel.MOD_PERC1:
                                tag = new Mod();
                                break;
                            // An unlisted model is treated like no model: back to DetectTag, and
                            // ReadConfig is not reached.
                            default:
                                opState = OperationState.DetectTag;
                                return;
                        }

                        // SGEO2_TT tags get a GeoPSAT object but are recorded with the SGEO2
                        // model.
                        if (model == Tag.TagModel.SGEO2_TT)
                            model = Tag.TagModel.SGEO2;
                        tag._Model = model;
                        tag.ID = ID;
                        // A fresh LastDetected keeps doIdle and checkTimeout from expiring the new
                        // object at once.
                        tag.LastDetected = DateTime.Now;

                        // Listeners receive the new tag object before the config read starts.
                        On_tagChanged(new tagChangedEventArgs(tag));
                        opState = OperationState.ReadConfig;
                        break;
                    // Idle polls the tag every 3 s through idleTimer. sleepTimer is not started
                    // for SMOD tags, so they never enter Sleep from idling.
                    case OperationState.Idle:
                        if (!idleTimer.IsEnabled)
                            idleTimer.Start();
                        if (!sleepTimer.IsEnabled && tag._Model != Tag.TagModel.SMOD)
                            sleepTimer.Start();
                        break;
                    // Config read and write run on their BackgroundWorkers; a request made while
                    // that worker is busy is ignored.
                    case OperationState.ReadConfig:
                        doReadConfig();
                        break;
                    case OperationState.WriteConfig:
                        doWriteConfig();
                        break;
                    case OperationState.Erase:
                        doErase();
                        break;
                    case OperationState.Download:
                        doDownload();
                        break;
                    case OperationState.ReleaseTest:
                        doReleaseTest();
                        break;
                    case OperationState.PlayScript:
                        doPlayScript();
                        break;
                    case OperationState.UploadDockFirmware:
                        doUploadDockFirmware();
                        break;
                    case OperationState.UploadTagFirmware:
                        doUploadTagFirmware();
                        break;
                    case OperationState.ConnectionTest:
                        doNoiseTest();
                        break;
                    default:
                        break;
                }
            }
        }
        OperationState _opState = OperationState.Disconnected;
        /// <summary>
        /// Replaced by a model-specific object in the Connected state. Config workers read this
        /// field when they run, so they act on the current object; doErase and doReleaseTest bind
        /// to the object current when they are called.
        /// </summary>
        public Tag tag = new Tag();

        /// <summary>
        /// Both are taken from IOConnections in the constructor. port is also the lock object that
        /// serialises every write.
        /// </summary>
        public Port port = null;
        public Protocol protocol = null;

        /// <summary>
        /// Time of day of the last boot-loader answer. doIdleBootLoader measures from it, and a
        /// successful firmware reset sets it 17 s ahead.
        /// </summary>
        public TimeSpan lastDetectTime = DateTime.Now.TimeOfDay;

        /// <summary>
        /// Ticks every 3 s into doIdle.
        /// </summary>
        public DispatcherTimer idleTimer = new DispatcherTimer();
        /// <summary>
        /// Ticks into doConnect. The interval starts at 10 ms in InitTimers and is switched to 10 s
        /// by the Charging action and by heartbeats that move to ConnectToTag.
        /// </summary>
        DispatcherTimer connectTimer = new DispatcherTimer();

        DispatcherTimer timeoutTimer = new DispatcherTimer();
        /// <summary>
        /// Fires doSleepMode after 60 minutes of uninterrupted Idle; any state other than Sleep
        /// stops it.
        /// </summary>
        DispatcherTimer sleepTimer = new DispatcherTimer();

        private int _connectProgress;
        public event EventHandler<opStateChangedEventArgs> connectProgressChanged;
        /// <summary>
        /// Counter raised in steps of 20 by heartbeats during ConnectToTag. Setting the same value
        /// raises nothing, and the event carries the current state as both old and new.
        /// </summary>
        public int connectProgress
        {
            get
            {
                return _connectProgress;
            }
            set
            {
                if (_connectProgress == value)
                    return; // Nothing to do - no change in value
                _connectProgress = value;
                if (connectProgressChanged != null)
                {
                    connectProgressChanged(this, new opStateChangedEventArgs(_opState, _opState));
                }
            }
        }


        /// <summary>
        /// Progress value read by dlProgressChanged and ulProgressChanged listeners. The upload
        /// worker also stores the record index here between reports.
        /// </summary>
        public int progress;
        /// <summary>
        /// Path chosen in the script or firmware dialog; the worker thread reads it later.
        /// </summary>
        public string fileName;

        /// <summary>
        /// One AutoResetEvent per Protocol.Command, keyed by the name string that replies carry in
        /// Cmd.
        /// </summary>
        Dictionary<string, AutoResetEvent> cmdReceptionEvents;

        /// <summary>
        /// Copy of the most recent reply, including replies that arrive during Sleep. Callers read
        /// it right after WaitCmd succeeds, so a reply arriving in between replaces it.
        /// </summary>
        public ProtocolCmd LastCmdReceived;

        /// <summary>
        /// Optional display that mirrors every outgoing string after ZDOCK framing.
        /// </summary>
        public Formatter rawCommsDisplay;

        public DockControl()
        {
            port = IOConnections.dockPort;
            protocol = IOConnections.protocol;


            // Every command name gets an unsignalled event before any reply can be handled.
            int n = Enum.GetValues(typeof(Protocol.Command)).Length;
            cmdReceptionEvents = new Dictionary<string, AutoResetEvent>(n);
            foreach (Protocol.Command e in Enum.GetValues(typeof(Protocol.Command)))
            {
                cmdReceptionEvents[e.ToString()] = new AutoResetEvent(false);
            }

            // Timers and workers must be wired before opState is changed, because state actions
            // start timers and workers.
            InitTimers();
            SetupWorkers();
        }

        void SetupWorkers()
        {

            // This DLWorker gets no DoWork handler. doDownload replaces it with a fresh worker for
            // each download, wired to the same progress and completion handlers.
            DLWorker = new BackgroundWorker();
            DLWorker.WorkerReportsProgress = true;
            DLWorker.WorkerSupportsCancellation = true;
            DLWorker.ProgressChanged += new ProgressChangedEventHandler(DLWorkerProgressChanged);
            DLWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DLWorkerCompleted);

            readConfigWorker = new BackgroundWorker();
            readConfigWorker.WorkerSupportsCancellation = true;
            readConfigWorker.DoWork += new DoWorkEventHandler(doReadConfig);
            readConfigWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(readConfigWorkerCompleted);

            writeConfigWorker = new BackgroundWorker();
            writeConfigWorker.WorkerSupportsCancellation = true;
            writeConfigWorker.DoWork += new DoWorkEventHandler(doWriteConfig);
            writeConfigWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(writeConfigWorkerCompleted);

            eraseWorker = new BackgroundWorker();
            eraseWorker.DoWork += new DoWorkEventHandler(doErase);
            

            uploadFirmwareWorker = new BackgroundWorker();
            uploadFirmwareWorker.WorkerReportsProgress = true;
            uploadFirmwareWorker.WorkerSupportsCancellation = true;
           
            uploadFirmwareWorker.DoWork += new DoWorkEventHandler(doUploadFirmware);
            uploadFirmwareWorker.ProgressChanged += new ProgressChangedEventHandler(uploadFirmwareWorkerProgressChanged);
            uploadFirmwareWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(uploadFirmwareWorkerCompleted);

            playScriptWorker = new BackgroundWorker();
            playScriptWorker.WorkerReportsProgress = true;
            playScriptWorker.WorkerSupportsCancellation = true;
            playScriptWorker.DoWork += new DoWorkEventHandler(doPlayScript);
            playScriptWorker.ProgressChanged += new ProgressChangedEventHandler(playScriptWorkerProgressChanged);
            playScriptWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(playScriptWorkerCompleted);    
        }

        void InitTimers()
        {
            // Each tick handler first checks the state and stops its own timer when the state no
            // longer fits, so timers can be left running across state changes.
            timeoutTimer.Tick += new EventHandler(checkTimeout);
            connectTimer.Tick += new EventHandler(doConnect);
            // TimeSpan(days, hours, minutes, seconds, milliseconds) gives 10 ms here, until a
            // state action changes it to 10 s.
            connectTimer.Interval = new TimeSpan(0, 0, 0, 0, HANDSHAKERETRY);
            idleTimer.Tick += new EventHandler(doIdle);
            idleTimer.Interval = new TimeSpan(0, 0, 3);

            // TimeSpan(hours, minutes, seconds) gives 60 minutes.
            sleepTimer.Interval = new TimeSpan(0, SLEEPMODETIME, 0);
            sleepTimer.Tick += new EventHandler(doSleepMode);
        }
        protected virtual void On_connectProgressChanged(opStateChangedEventArgs e)
        {
            if (connectProgressChanged != null)
                connectProgressChanged(this, e);
        }


        public event EventHandler<opStateChangedEventArgs> opStateChanged;

        /// <summary>
        /// Called before the new state is stored, so handlers reading opState still see the old
        /// state.
        /// </summary>
        protected virtual void On_opStateChanged(opStateChangedEventArgs e)
        {
            if (opStateChanged != null)
                opStateChanged(this, e);
        }

        public event EventHandler<opStateChangedEventArgs> dlProgressChanged;

        protected virtual void On_dlProgressChanged(EventArgs e)
        {
            // The state is read from the controller registered in IOConnections, not from this
            // instance.
            if (dlProgressChanged != null)
                dlProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
        }

        public event EventHandler<opStateChangedEventArgs> ulProgressChanged;

        protected virtual void On_ulProgressChanged(EventArgs e)
        {
            // As with download progress, the state comes from IOConnections.dockController.
            if (ulProgressChanged != null)
                ulProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
        }


        public event EventHandler<tagChangedEventArgs> tagChanged;

        protected virtual void On_tagChanged(tagChangedEventArgs t)
        {
            if (tagChanged != null)
                tagChanged(this, t);
        }


        public event EventHandler<EventArgs> dockChanged;

        protected virtual void On_dockChanged(EventArgs t)
        {
            if (dockChanged != null)
                dockChanged(this, t);
        }

        /// <summary>
        /// Handles one thing per call, in priority order: waking from Sleep, else cancelling a
        /// running download, else cancelling a running config read. Cancellation is cooperative:
        /// the worker decides when to stop, and DLWorkerCompleted or readConfigWorkerCompleted
        /// picks the next state.
        /// </summary>
        public void cancel(object sender, EventArgs e)
        {
            
            if(IOConnections.dockController._opState == OperationState.Sleep)
            {
                IOConnections.dockController.opState = OperationState.DetectTag;
            }
            else if (DLWorker.IsBusy)
            {
                DLWorker.CancelAsync();
            }
            else if (readConfigWorker.IsBusy)
            {
                readConfigWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Sends MONITOR only when port.Open() returns true; any exception from the write is
        /// swallowed.
        /// </summary>
        public void Stop()
        {
            if (port.Open())
            {
                try
                {
                    CmdOut("$B,0,MONITOR\r\n");
                }
                catch { }
            }
        }

        /// <summary>
        /// Only watches ConnectToTag and Charging, and stops itself in any other state.
        /// </summary>
        void checkTimeout(object sender, EventArgs e)
        {
            if ((opState != OperationState.ConnectToTag)
            && (opState != OperationState.Charging))
            {
                timeoutTimer.Stop();
                return;
            }
            // Falls back only when both the heartbeat and the last reply are more than 30 s old. A
            // heartbeat 35 s ago with a reply 10 s ago keeps the state.
            if ((DateTime.Now - tag.Heart.LastHeartBeat).TotalSeconds > DOCKTIMEOUT)
            {
                //--Contact tag isn't being detected, reset to descon state                   
                if ((DateTime.Now - tag.LastDetected).TotalSeconds > DOCKTIMEOUT)
                {
                    timeoutTimer.Stop();
                    opState = OperationState.DetectTag;
                    return;
                }
            }
        }

        /// <summary>
        /// Reboot command addressed to the current tag ID, sent without waiting for a reply.
        /// </summary>
        public void doReboot()
        {
            CmdOut(protocol.cmd_RB(tag.ID.ToString()));
        }

        public void doMonitor()
        {
            CmdOut("$B,0,MONITOR\r\n");
        }

        /// <summary>
        /// Same as doMonitor: sent without waiting for any reply.
        /// </summary>
        public void doConnectToTag()
        {
            CmdOut("$B,0,CONNECT\r\n");
        }

        /// <summary>
        /// Runs the communication test on the calling thread, which stays blocked in message boxes
        /// and waits of up to 26 s. The state is parked at unknown for the duration.
        /// </summary>
        public bool doNoiseTest()
        {
            OperationState prevOpState = opState;
            // Stops only the timer that the previous state used.
            switch(prevOpState)
            {
                case OperationState.Charging:
                case OperationState.DetectTag:
                case OperationState.ConnectToTag:
                    connectTimer.Stop();
                    break;
                case OperationState.Idle:
                    idleTimer.Stop();
                    break;
                default:
                    break;
            }

            // unknown has no action in the setter, and doConnect and doIdle stop their timers if
            // they tick during it.
            opState = OperationState.unknown;


            int RFThershold = 0;
            bool errorFlag = false;


            StringBuilder sb = new StringBuilder();
            sb.Append("Instructions:\n");
            sb.Append("1. Insert tag to be tested.\n");
            sb.Append("2. Press OK.\n");
            sb.Append("3. Repeat Test 3 times, write down results\n");
            sb.Append("4. Check results to ensure gathered data is consistent.\n");
            sb.Append("Please be patient. Interface will pause for 30 seconds while the test runs.");
            
            if (MessageBox.Show(sb.ToString(), "Start Tag Communication Test", System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK)
            {
                // The threshold comes back in an RT reply whose second comma field holds the
                // value; the wait is up to 1 s.
                CmdOut("$10000,0,GT,RFTHOLD\r\n");
                if (WaitCmd(Protocol.Command.RT, 1000) == true)
                {
                    if (!Int32.TryParse(LastCmdReceived.Data.Split(',')[1], out RFThershold))
                        errorFlag = true;
                }
                else
                    errorFlag = true;

                if (!errorFlag)
                {
                    // The NTR reply carries min, avg and max in its first three fields, and the
                    // wait is up to 25 s. Later failures show no message; only a failed threshold
                    // query does.
                    CmdOut("$10000,0,NT\r\n");
                    if (WaitCmd(Protocol.Command.NTR, 25000))
                    {
                        int min;
                        int avg;
                        int max;
                        string[] outBuffer = LastCmdReceived.Data.Split(',');

                        errorFlag |= !Int32.TryParse(outBuffer[0], out min);
                        errorFlag |= !Int32.TryParse(outBuffer[1], out avg);
                        errorFlag |= !Int32.TryParse(outBuffer[2], out max);

                        if (!errorFlag)
                        {
                            string strInterferenceLevel = "";
                            string strRFLevel = "";
                            string strAction1 = "";
                            string strAction2 = "";

                            // With a threshold of 100, avg 40 is LOW (below 50), 70 is MEDIUM and
                            // 120 is HIGH; max 80 is WEAK/NONE, 150 is CAUTION and 250 is STRONG.
                            if (avg < RFThershold / 2)
                                strInterferenceLevel = "LOW";
                            else if (avg < RFThershold)
                                strInterferenceLevel = "MEDIUM";
                            else
                                strInterferenceLevel = "HIGH";

                            if (max < RFThershold)
                                strRFLevel = "WEAK/NONE";
                            else if (max < RFThershold * 2)
                                strRFLevel = "CAUTION";
                            else
                                strRFLevel = "STRONG";

                            StringBuilder tmpSb = new StringBuilder();
                            tmpSb.Append("Communication Test Results:\n");
                            tmpSb.Append("Dock Interference: " + strInterferenceLevel + "\n");
                                                        
                            // With HIGH interference, signal strength is not reported and the only
                            // suggestion is to move the dock.
                            if (strInterferenceLevel != "HIGH")
                            {
                                tmpSb.Append("Tag Signal Strength: " + strRFLevel + "\n");

                                switch (strRFLevel)
                                {
                                    case "CAUTION":
                                        strAction1 = "Rotate Tag 90 degrees and try again";
                                        break;
                                    case "WEAK/NONE":
                                        strAction1 = "Tag may be in deep sleep.\n Put tag in light-charging station for 30 min, then try again.\n";
                                        break;
                                    default:
                                        break;
                                }
                            }

                            if ((strInterferenceLevel == "MEDIUM") || (strInterferenceLevel == "HIGH"))
                                strAction2 = "Move dock away from electronics and try again.";

                            tmpSb.Append("Min: " + min + " Avg: " + avg + " Max: " + max + "\n" +
                                " RF Threshold: " + RFThershold + "\n");

                            // Only LOW interference with a STRONG signal counts as all clear.
                            // Threshold 100, avg 40 and max 150 still suggests rotating the tag.
                            if ((strInterferenceLevel == "LOW") && (strRFLevel == "STRONG"))
                                tmpSb.Append("\nSuggested Action: None (Everything is OK)");
                            else
                                tmpSb.Append("\nSuggested Action: " + strAction2 + " " + strAction1 + "\n");

                            System.Windows.Forms.MessageBox.Show(tmpSb.ToString(), "Signal Test");
                        }
                    }
                    else
                        errorFlag = true;
                }
                else
                    System.Windows.Forms.MessageBox.Show("Noise Test Error Occured");
            }
            // Entered through the ConnectionTest action, prevOpState is ConnectionTest, so the
            // test ends in DetectTag. Called directly from another state, that state is set again
            // and its action runs again.
            if(prevOpState != OperationState.ConnectionTest)
                opState = prevOpState;
            else
                opState = OperationState.DetectTag;
            return false;
        }

        /// <summary>
        /// Asks the tag to switch turbo mode and returns what it reports. The defaults describe an
        /// unsupported, disabled, text-format link with one packet per transmission. They are
        /// returned unchanged if no TS reply arrives in three tries of 3 s each.
        /// </summary>
        public Tag.TurboMode doTurboMode(bool on)
        {
            int typeInt = 0;
			Tag.TurboMode turboMode = new Tag.TurboMode();
			turboMode.BaudRate = 0;
			turboMode.DataFormat = Tag.TurboModeDataFormat.Text;
			turboMode.Enabled = false;
			turboMode.Supported = false;
			turboMode.PacketsPerTx = 1;
			
			
			
            //-- shouldn't need three tries since we've linked commands to tags
			for (int i = 0; i < 3; i ++)
			{
				CmdOut(protocol.cmd_TurboMode(tag.ID.ToString(), on));
	
	            if(WaitCmd(Protocol.Command.TS, 3000))
	            {
	            	turboMode.Supported = true;
		            // TS data is state, baud, packets, format. "ON,115200,4,1" gives enabled at
		            // 115200 with 4 packets per transmission and format value 1; unparsable
		            // numbers become 0.
		            string[] outBuffer = LastCmdReceived.Data.Split(',');
		           	string turboModeState = outBuffer[0];
		            turboMode.Enabled = (turboModeState == "ON");
		            Int32.TryParse(outBuffer[1], out turboMode.BaudRate);
		            Int32.TryParse(outBuffer[2], out turboMode.PacketsPerTx);
		            Int32.TryParse(outBuffer[3], out typeInt);
		            turboMode.DataFormat =  (Tag.TurboModeDataFormat)typeInt;
		            break;
	            }
			}
            return turboMode;
        }

        /// <summary>
        /// Pings once with a 3 s wait for ACK, going to IdleBootLoader on success and DetectTag
        /// otherwise.
        /// </summary>
        public void doDetectTagBootLoader()
        {
            if (CmdOut_handshake(protocol.cmd_Ping(), 1, 3000) == true)
            {
                opState = OperationState.IdleBootLoader;
                // Records when the boot loader last answered; doIdleBootLoader pings again after
                // 30 s.
                lastDetectTime = DateTime.Now.TimeOfDay;
            }
            else
                opState = OperationState.DetectTag;
        }

        /// <summary>
        /// sleepTimer tick; the Sleep action sends MONITOR.
        /// </summary>
        public void doSleepMode(object sender, EventArgs e)
        {
            opState = OperationState.Sleep;
        }

        /// <summary>
        /// connectTimer tick. Sends detect and CONNECT through the controller registered in
        /// IOConnections. Replies move the state on in CommandHandler.
        /// </summary>
        public void doConnect(object sender, EventArgs e)
        {
            if ((_opState != OperationState.ConnectToTag) &&
                (_opState != OperationState.Charging) &&
                (_opState != OperationState.DetectTag))
            {
                connectTimer.Stop();
                return;
            }
			
            IOConnections.dockController.CmdOut(protocol.cmd_Detect());
            IOConnections.dockController.CmdOut("$B,0,CONNECT\r\n");

            // Stops polling once any reply has been recorded within the last 6 s.
            if (DateTime.Now.Subtract(IOConnections.dockController.tag.LastDetected).TotalSeconds < 6)
            {
                connectTimer.Stop();
            }
        }

        /// <summary>
        /// idleTimer tick, every 3 s. Polling continues in Idle and the listed job states; any
        /// other state, including the in-progress states, stops the timer.
        /// </summary>
        public void doIdle(object sender, EventArgs e)
        {
            if (_opState != OperationState.Idle &&
                _opState != OperationState.Download &&
                _opState != OperationState.WriteConfig &&
                _opState != OperationState.UploadTagFirmware &&
                _opState != OperationState.PlayScript)
            {
                idleTimer.Stop();
                return;
            }

            // Sends a detect when the last reply is more than 10 s old. A reply 15 s ago triggers
            // a detect.
            if (DateTime.Now > tag.LastDetected + new TimeSpan(0, 0, HANDSHAKERETRY))
            {
                CmdOut(protocol.cmd_Detect());
            }

            // A reply 25 s ago falls back to DetectTag, except while UploadTagFirmware is the
            // state.
            if (DateTime.Now.Subtract(tag.LastDetected).TotalSeconds > 20)
            {
                //--Contact tag isn't being detected, reset to detect state                   
                if(_opState != OperationState.UploadTagFirmware)
                {
                    opState = OperationState.DetectTag;
                    if (idleTimer.IsEnabled)
                        idleTimer.Stop();
                    return;
                }
            }
        }

        /// <summary>
        /// Compares times of day in seconds. After a firmware reset lastDetectTime lies 17 s ahead,
        /// so the first re-ping waits 47 s.
        /// </summary>
        public void doIdleBootLoader()
        {
            TimeSpan t = DateTime.Now.TimeOfDay;
            if ((t.TotalSeconds - lastDetectTime.TotalSeconds) > DOCKTIMEOUT)
            {
                doDetectTagBootLoader();
            }
        }

        /// <summary>
        /// A new worker is made on each call and bound to the tag object current at that moment;
        /// nothing here changes the state when it ends.
        /// </summary>
        public void doReleaseTest()
        {
            releaseTestWorker = new BackgroundWorker();
            releaseTestWorker.DoWork += new DoWorkEventHandler(this.tag.doReleaseTestW);
            this.releaseTestWorker.RunWorkerAsync();
            
        }

        /// <summary>
        /// Like doReleaseTest, a fresh worker runs the current tag object's erase.
        /// </summary>
        public void doErase()
        {
            eraseWorker = new BackgroundWorker();
			eraseWorker.DoWork += new DoWorkEventHandler(this.tag.doEraseW);
            this.eraseWorker.RunWorkerAsync();
        }
		
        /// <summary>
        /// Erase sequence: AD with the E field through the tag handshake, then a 10 s wait that
        /// keeps the thread spinning. Next, a port flush drops whatever arrived meanwhile, and a
        /// LOGSIZE query follows. The tag counts as erased only if the RT reply's second field
        /// parses as 0.
        /// </summary>
        public void doErase(object sender, EventArgs e)
        {
            int log_size = -1;
			
			DateTime t;
			var outBuffer = new string[3];
            
			CmdOut_handshake(tag, protocol.cmd_AD(tag.ID.ToString(), Protocol.DataField.E), 1, HANDSHAKETIMEOUT);
            
			// Busy-waits for 10 s without sleeping, so the thread stays fully occupied.
			t = DateTime.Now;
			while( (DateTime.Now - t).TotalSeconds < 10)
			{
				
			}
			
            try
            {
                // Flush errors and send errors are both swallowed; the missing reply then reports
                // failure.
                port.Flush(true, true);
                CmdOut(protocol.cmd_Get(tag.ID.ToString(), Protocol.DataField.LOGSIZE));
            }
            catch { }

            if (WaitCmd(Protocol.Command.RT, HANDSHAKETIMEOUT))
            {
                outBuffer = LastCmdReceived.Data.Split(',');
                try { log_size = Int32.Parse(outBuffer[1]); }
                catch { }
            }

            // With no reply or bad data, log_size stays -1 and failure is reported. The state goes
            // to ReadConfig before the result box is shown.
            opState = OperationState.ReadConfig;

			
            if (log_size != 0)
            {
                System.Windows.Forms.MessageBox.Show("Failed to erase tag.");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Tag successfully erased.");                
            }            
        }

        /// <summary>
        /// Stores the percentage and forwards it. BackgroundWorker raises this through the context
        /// of the thread that started the worker.
        /// </summary>
        public void DLWorkerProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            progress = e.ProgressPercentage;
            dlProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
         }
        /// <summary>
        /// Idle is set first, which starts idleTimer and sleepTimer. Progress of 90 or more counts
        /// as a finished download whether cancelled or failed: a cancel at 95% goes to Connected
        /// without the cancel message. Connected re-reads the model and then the config.
        /// </summary>
        public void DLWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            opState = OperationState.Idle;
            if (progress >= 90)
            {
                progress = 0;
                dlProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
                opState = OperationState.Connected;
                return;
            }

            if (e.Cancelled)
            {
                progress = 0;
                dlProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));// reset progress value
                System.Windows.MessageBox.Show("Download canceled.");
                opState = OperationState.Connected;
            }
            else
            {
                progress = 0;
                dlProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));// reset progress value
                // Yes sets Download again, which repeats the empty check and the bootstrap.
                if (System.Windows.MessageBox.Show("Download failed. Retry?", "Download Failed", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    opState = OperationState.Download;
                }
                else
                {
                    opState = OperationState.DetectTag;
                }
            }
        }
        /// <summary>
        /// An empty tag is refused unless a partial download is configured. The bootstrap runs on
        /// the calling thread and must return true; otherwise no worker starts and the state stays
        /// Download.
        /// </summary>
        void doDownload()
        {
            if (tag.basicConfig.ExpectedPacketCount == 0 && tag._PartialDLOptions.Enabled == false)
            {
                MessageBox.Show("Cannot complete download, tag is empty", "Empty Tag");
                opState = OperationState.ReadConfig;
                return;
            }
            	
            if (tag.DoDownloadBootstrap(this) == true)
            {
                DLWorker = new BackgroundWorker();
                // Partial or full work is chosen from the options as they stand at this moment.
                if (tag._PartialDLOptions.Enabled)
                {
                    DLWorker.DoWork += new DoWorkEventHandler(tag.DoDownloadPartialWork);
                }
                else
                {
                    DLWorker.DoWork += new DoWorkEventHandler(tag.DoDownloadWork);
                }
                DLWorker.ProgressChanged += new ProgressChangedEventHandler(DLWorkerProgressChanged);
                DLWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DLWorkerCompleted);

                DLWorker.WorkerSupportsCancellation = true;
                DLWorker.WorkerReportsProgress = true;
                if (!DLWorker.IsBusy)
                {
                    // The tag object is passed as the worker argument.
                    DLWorker.RunWorkerAsync(tag);
                }
                else
                {
                    opState = OperationState.Idle;
                    MessageBox.Show("Couldn't start log download because another download thread hasn't finished yet.");
                }
            }
        }

        /// <summary>
        /// Cancelling the dialog returns to Idle. After the worker starts, the state moves to
        /// PlayScriptInProgress; if the worker is already running, the request falls back to Idle.
        /// </summary>
        public void doPlayScript()
        { 
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "Select script file to play";
            dialog.Filter = "Text files (*.txt)|*.txt";
            fileName = "";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                opState = OperationState.Idle;
                return;// user cancelled the open file dialog
            }
            fileName = dialog.FileName;
            
            if (!playScriptWorker.IsBusy)
            {
                playScriptWorker.RunWorkerAsync();
                opState = OperationState.PlayScriptInProgress;
            }
            else
                opState = OperationState.Idle;
        }

        /// <summary>
        /// Sends each line of the file plus CRLF, 500 ms apart, without waiting for replies. An
        /// error such as an unreadable file sets Idle from the worker thread; completion sets Idle
        /// again.
        /// </summary>
        public void doPlayScript(Object sender, EventArgs e)
        {
            try
            {
                StreamReader src = new StreamReader(fileName);

                while (!src.EndOfStream)
                {
                    CmdOut(src.ReadLine() + "\r\n");
                    Thread.Sleep(DETECTIONDELAY);
                }
                src.Close();
            }
            catch
            { 
                opState = OperationState.Idle;
            }
        }
        private void playScriptWorkerProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs on the starting thread after each script run, however it ended.
        /// </summary>
        private void playScriptWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            opState = OperationState.Idle;
        }

        /// <summary>
        /// Cancelling the dialog returns to Idle; if the upload worker is already running, the
        /// request falls back to Idle.
        /// </summary>
        public void doUploadTagFirmware()
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "Select firmware file";
            dialog.Filter = "firmware files (*.s19)|*.s19";
            fileName = "";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                opState = OperationState.Idle;
                return;// user cancelled the open file dialog
                
            }
            fileName = dialog.FileName;
            if (!uploadFirmwareWorker.IsBusy)
            {
                uploadFirmwareWorker.RunWorkerAsync();
                opState = OperationState.UploadFirmwareInProcess;
            }
            else
                opState = OperationState.Idle;
        }

        /// <summary>
        /// Upload sequence on the worker thread: CONNECT, a reboot with two handshake attempts, and
        /// a burst of z lines. Then up to ten 6 s pings until one is acknowledged. Next the file is
        /// read whole, the tag's firmware is erased with a 15 s wait, and records are sent one per
        /// handshake, resending on NAK or timeout.
        /// </summary>
        public void doUploadFirmware(Object sender, EventArgs e)
        {
            int timeoutCnt = 0;
            // The file is opened before any command is sent, so an unreadable path fails the
            // worker at once; the completion handler still moves the state to DetectTag.
            StreamReader src = new StreamReader(fileName);
           
            BackgroundWorker bw = sender as BackgroundWorker;

			doConnectToTag();
			
			CmdOut_handshake(tag, protocol.cmd_RB(tag.ID.ToString()), 2, HANDSHAKETIMEOUT);
			
			CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");
            CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");CmdOut("z\r\n");

            // Every way out of this worker leaves the state to uploadFirmwareWorkerCompleted, which
            // runs on the thread that started the upload and goes back to DetectTag.
            if (!CmdOut_handshake(protocol.cmd_Ping(), HANDSHAKERETRY, 6000))
            {
                MessageBox.Show("Failed to find a tag.");
                src.Close();
                return;
            }

            //Read all data file into memory
            string temp = src.ReadToEnd();
            src.Close();

            // Splitting on LF leaves CR at the end of CRLF lines. The loop below removes the final
            // character of every token; an empty token throws inside the try and stays empty.
            string[] tokens = temp.Split('\n');
            if (tokens.Length == 0)
            {
                uploadSize = tokens.Length;    
            }

            for (int i = 0; i < tokens.Length; i++)
            {
                try
                {
                    tokens[i] = tokens[i].Substring(0, tokens[i].Length - 1);
                }
                catch { }
            }

            if (!CmdOut_handshake(protocol.cmd_Erase(), 1, 15000))
            {
                MessageBox.Show("Failed to erase the tag's firmware.");
                return;
            }
            
            // The first line and the last two tokens are never sent. Five CRLF lines with a final
            // newline split into six tokens, the last empty, so i runs from 1 to 3 and lines two
            // to four are sent. Progress is i over the token count: i = 3 of 6 reports 50.
            for (int i = 1; i < tokens.Length - 2; i++)
            {
                progress = i;
                bw.ReportProgress((int)(i / (double)tokens.Length * 100));
                
                // A PAUSE reply from the tag aborts the upload with a charge prompt, after
                // reporting progress 0.
                if(LastCmdReceived.Cmd == Protocol.Command.PAUSE.ToString())
                {
                    bw.ReportProgress(0);
                    MessageBox.Show("Please charge the tag and try uploading again.");
                    return;
                }
                
                // i-- resends the same record on the next pass. timeoutCnt resets after each ACK,
                // so only consecutive failures count.
                if (CmdOut_handshake(tag, protocol.cmd_Load(tokens[i]), 1, HANDSHAKETIMEOUT))
                {
                    if (LastCmdReceived.Cmd == Protocol.Command.NAK.ToString())
                    {
                        timeoutCnt++;
                        i--;
                    }
                    else if (LastCmdReceived.Cmd == Protocol.Command.ACK.ToString())
                    {
                        timeoutCnt = 0;
                    }
                }
                else
                {
                    timeoutCnt++;
                    i--;
                }
                // Aborts on the sixth consecutive failure.
                if (timeoutCnt > FIRMWAREUPDATERETRIES)
                {
                    progress = 0;
                    bw.ReportProgress(0);
                    Thread.Sleep(HANDSHAKERETRY);
                    MessageBox.Show("Failed to upload the firmware after " + timeoutCnt + " tries.");
                    
                    return;
                }
            }
             
            // After the last record the tag is reset. Without an acknowledgement, the ID and
            // lastDetectTime are simply left unchanged.
            if (CmdOut_handshake(tag, protocol.cmd_Reset(), 1, HANDSHAKETIMEOUT))
            {
                // The ID is cleared because the tag must be identified again after reset. The
                // state ends at DetectTag either way (uploadFirmwareWorkerCompleted).
                tag.ID = 0;
                // Pushes the boot-loader reference time 17 s forward, which lengthens the next
                // doIdleBootLoader wait.
                lastDetectTime = DateTime.Now.TimeOfDay.Add(new TimeSpan(0, 0, 17));
            }
            progress = 0;
        }


        public void doUploadDockFirmware()
        {
            // The warning cannot be declined; the file dialog that follows is the only place to
            // cancel.
            MessageBox.Show("Please remove the tag from the dock before continuing. Failure to do so can cause your tag to turn into a dock.");
            // The dock's boot loader takes the same .s19 upload as the tag's (file dialog, then
            // doUploadFirmware), which is why a tag left on the dock would take it too.
            doUploadTagFirmware();
        }

        /// <summary>
        /// Forwards the worker's percentage to ulProgressChanged listeners.
        /// </summary>
        private void uploadFirmwareWorkerProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            progress = e.ProgressPercentage;
            ulProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
        }
        /// <summary>
        /// Runs after every exit from doUploadFirmware, including early returns and exceptions, and
        /// reports 100 to listeners.
        /// </summary>
        private void uploadFirmwareWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            opState = OperationState.DetectTag;
            progress = 100;
            ulProgressChanged(this, new opStateChangedEventArgs(IOConnections.dockController.opState, IOConnections.dockController.opState));
        }
        /// <summary>
        /// cancel() reaches DLWorker and readConfigWorker through these fields. doDownload, doErase
        /// and doReleaseTest replace their worker on each run.
        /// </summary>
        public BackgroundWorker readConfigWorker;
        public BackgroundWorker DLWorker;
        public BackgroundWorker writeConfigWorker;
        public BackgroundWorker eraseWorker;
        public BackgroundWorker uploadFirmwareWorker;
        public BackgroundWorker releaseTestWorker;
        public BackgroundWorker playScriptWorker;


        /// <summary>
        /// A request made while a read is running is ignored. The worker passes itself and its
        /// DoWork args to the current tag object's doReadConfig.
        /// </summary>
        public void doReadConfig()
        {
            if (!readConfigWorker.IsBusy)
                readConfigWorker.RunWorkerAsync();
        }

        private void doReadConfig(Object sender, DoWorkEventArgs e)
        {
            tag.doReadConfig(this, (BackgroundWorker)sender, e);
        }
        /// <summary>
        /// A cancelled read goes back to detection; otherwise Idle is set. If the config is valid
        /// and verifyingConfig is raised, the config just read is compared.
        /// </summary>
        private void readConfigWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled == true)
            {
                opState = OperationState.DetectTag;
            }
            else
            {
                opState = OperationState.Idle ;

                if(!tag.validConfigFlag)
                {
                    return;
                }

                // The flag is cleared before the comparison, so one read verifies once. A failed
                // comparison offers a rewrite; declining leaves the state at Idle.
                if (verifyingConfig)
                {
                    verifyingConfig = false;
                    if (tag.verifyConfig(this))
                    {
                        tag.saveConfig();
                        MessageBox.Show("Write config succeeded");
                    }
                    else
                    {
                        if (MessageBox.Show("There was a problem writing the config, retry?", "Config write error", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        {
                            opState = OperationState.WriteConfig;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// MODEL comes back in an RT reply, and only a numeric second field is stored, as text. The
        /// wait blocks the caller for up to 3 s.
        /// </summary>
        void doGetModel()
        {
            CmdOut(protocol.cmd_Get(tag.ID.ToString(), Protocol.DataField.MODEL));
            if (WaitCmd(Protocol.Command.RT, HANDSHAKETIMEOUT))
            {
                string[] outBuffer = LastCmdReceived.Data.Split(',');
                try
                {
                    int modelNum;
                    if (Int32.TryParse(outBuffer[1], out modelNum))
                    {
                        tag.Model = outBuffer[1];
                    }
                }
                catch
                {
                }
            }
        }
        public void doWriteConfig()
        {
            if (!writeConfigWorker.IsBusy)
                writeConfigWorker.RunWorkerAsync();
        }
        private void doWriteConfig(Object sender, DoWorkEventArgs e)
        {
            tag.doWriteConfig(this);
        }
        /// <summary>
        /// configWriteTries allows one automatic retry: the first invalid result rewrites silently,
        /// and the second resets the counter and asks the user. Answering Yes therefore allows
        /// another silent retry. Declining re-reads the config; on a valid result only the counter
        /// is reset here.
        /// </summary>
        private void writeConfigWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if ((!tag.validConfigFlag) && (tag.configWriteTries == 0))
            {
                tag.configWriteTries++;
                doWriteConfig();
            }
            else if (!tag.validConfigFlag)
            {
                tag.configWriteTries = 0;
                if (MessageBox.Show("Tag did not respond to all commands.\r\n\r\n Check your connection to the tag and confirm your tag has the latest firmware.\r\n\r\n Retry write?", "Tag configuration warning", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                {
                    doWriteConfig();
                }
                else
                {
                    opState = OperationState.ReadConfig;
                }
            }
            else
                tag.configWriteTries = 0;
        }

        /// <summary>
        /// Blocks up to timeout_ms until CommandHandler signals this reply name. An AutoResetEvent
        /// releases one wait per signal and then resets. A signal left by an earlier reply releases
        /// the next wait at once, which is why the handshakes reset ACK and OK before sending.
        /// </summary>
        public bool WaitCmd(Protocol.Command cmd, int timeout_ms)
        {
            return cmdReceptionEvents[cmd.ToString()].WaitOne(timeout_ms);
        }

        /// <summary>
        /// Sends without waiting for a reply. For a ZDOCK the string's length is prefixed:
        /// "$B,0,CONNECT\r\n", 14 characters, becomes "ATDU14\r$B,0,CONNECT\r\n".
        /// </summary>
        public virtual void CmdOut(string cmd)
        {
            if (_dockType == DockTypes.ZDOCK)
            {
                cmd = "ATDU" + cmd.Length + "\r" + cmd;//need ATDU proceed command for Zigbee dock
            }
            lock (port)
            {
                // The 1 s write timeout applies to this write only; the infinite timeout is
                // restored after a successful write.
                port.WriteTimeout = 1000;
                // A Write result of 0 is treated as a lost port: the state becomes Disconnected,
                // the stored dock port setting becomes "Closed" and the port is closed. No
                // exception reaches the caller.
                if (port.Write(cmd) == 0)
                {
                    opState = OperationState.Disconnected;
                    DockConfig.data.DockCommPort = "Closed";
                    try
                    {
                        port.Close();
                    }
                    catch { }
                    return;
                }
                port.WriteTimeout = Timeout.Infinite;
            }
            if (rawCommsDisplay != null)
            {
                rawCommsDisplay.AddOutStr_safe(cmd);
            }
        }
        /// <summary>
        /// Sends cmd and waits for ACK, resending after each timeout until retryCnt attempts are
        /// used; with a retryCnt of 0 nothing is sent and false is returned. Ten attempts of 6 s,
        /// as in the upload ping, can take a minute. A failed write closes the port and throws
        /// InvalidOperationException to the caller.
        /// </summary>
        public bool CmdOut_handshake(string cmd, int retryCnt, int timeout)
        {
            bool retVal = false;
            // Clears any earlier ACK first, so a stale signal does not count as an ACK for this
            // command. As in CmdOut, a ZDOCK gets the prefix.
            cmdReceptionEvents[Protocol.Command.ACK.ToString()].Reset();
            if (_dockType == DockTypes.ZDOCK)
                cmd = "ATDU" + cmd.Length + "\r" + cmd;
            while ((retVal == false) && (retryCnt > 0))
            {
                lock (port)
                {
                    if (port.Write(cmd) == 0)// if there was a write error
                    {
                        port.Close();
                        throw new InvalidOperationException();
                    }
                }
                if (rawCommsDisplay != null)
                {
                    rawCommsDisplay.AddOutStr_safe(cmd);
                }
                if (WaitCmd(Protocol.Command.ACK, timeout))
                {
                    retVal = true;
                }
                else
                {
                    retryCnt--;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Same retry loop, but the reply awaited depends on the state, and the result is stored in
        /// CommErrorFlag of the tag passed in: set on failure, cleared on success. Unlike the other
        /// overload, a write error throws without closing the port.
        /// </summary>
        public bool CmdOut_handshake(Tag tag, string cmd, int retries, int maxReadDelay)
        {
            bool retVal = false;

            // During firmware upload the tag replies with ACK or NAK, so a stale OK or ACK is
            // cleared before the wait. As in CmdOut, a ZDOCK gets the prefix.
            cmdReceptionEvents[Protocol.Command.OK.ToString()].Reset();
            cmdReceptionEvents[Protocol.Command.ACK.ToString()].Reset();
            if (_dockType == DockTypes.ZDOCK)
                cmd = "ATDU" + cmd.Length + "\r" + cmd;
            while ((retVal == false) && (retries > 0))
            {
                lock (port)
                {
                    if (port.Write(cmd) == 0)// if there was a write error
                    {
                        throw new InvalidOperationException();
                    }
                }
                if (rawCommsDisplay != null)
                {
                    rawCommsDisplay.AddOutStr_safe(cmd);
                }
                // The state is read on each attempt, so a state change during the loop changes
                // which reply is awaited.
                if (this.opState == OperationState.UploadTagFirmware || this.opState == OperationState.UploadFirmwareInProcess)
                {
                    if (WaitCmd(Protocol.Command.ACK, maxReadDelay))
                    {
                        retVal = true;
                    }
                    else
                    {
                        retries--;
                    }
                }
                else
                {
                    //everything else only expects a single top level response
                    if (WaitCmd(Protocol.Command.OK, maxReadDelay))
                    {
                        retVal = true;
                    }
                    else
                    {
                        retries--;
                    }
                }
            }
            if (retVal == false)
                tag.CommErrorFlag = true;
            else
                tag.CommErrorFlag = false;
            return retVal;
        }
        /// <summary>
        /// Entry point for each parsed reply. The clone is stored before the Sleep check, so it is
        /// kept even in Sleep, where nothing else happens. Exceptions, such as a short data field
        /// or a reply name missing from the event table, are written to the console and the reply
        /// is otherwise dropped.
        /// </summary>
        public void CommandHandler(ProtocolCmd cmd)
        {
            LastCmdReceived = cmd.Clone();
            if (_opState == OperationState.Sleep)
                return;
            try
            {
                if (cmd.Cmd == Protocol.Command.HB.ToString())
                {
                    Tag.HeartBeat heart;
                    // Heartbeat data is the light state followed by capacitor millivolts:
                    // "ON,2350" gives light ON and 2.35 V; an unparsable voltage gives 0 V.
                    string[] outBuffer = cmd.Data.Split(',');
                    heart.LastHeartBeat = DateTime.Now;
					

                    int CPUVolt = 0;
                    Int32.TryParse(outBuffer[1], out CPUVolt);
                    heart.CapacitorVoltage = CPUVolt / 1000.0;

                    if (outBuffer[0] == "ON")
                    {
                        heart.Light = Tag.HeartBeat.LightState.ON;
                    }
                    else if (outBuffer[0] == "OFF")
                    {
                        heart.Light = Tag.HeartBeat.LightState.OFF;
                    }
                    else
                    {
                        heart.Light = Tag.HeartBeat.LightState.INVALID;
                    }

                    // It is compared with tag.Heart before tag.Heart is overwritten. A light that
                    // toggled since the previous heartbeat adds 20 to connectProgress; an
                    // unchanged light or a gap over 40 s resets it to 0.
                    if (_opState == OperationState.ConnectToTag)
                    {
                        if ((heart.LastHeartBeat - tag.Heart.LastHeartBeat).TotalSeconds > 40)
                        {
                            connectProgress = 0;
                        }
                        else if (heart.Light != tag.Heart.Light )    
                        {
                            connectProgress += 20;
                        }
                        else
                        {
                            connectProgress = 0;
                        }
                    }
                    
                    tag.Heart = heart;
                    // Above 2.2 V, a detecting or charging tag moves to ConnectToTag with
                    // connectTimer at 10 s. At 2.2 V or less, any state goes to Charging. For
                    // example, 2.35 V in DetectTag connects, and 2.10 V in Idle switches to
                    // Charging.
                    if (_opState == OperationState.DetectTag ||
                       _opState == OperationState.Charging)
                    {
                        //Tag is connected 
                        if (heart.CapacitorVoltage > 2.2)
                        {
                            connectTimer.Interval = new TimeSpan(0, 0, 0, HANDSHAKERETRY);
                            opState = OperationState.ConnectToTag;
                        }
                    }
                    if (heart.CapacitorVoltage <= 2.2)
                    {
                        opState = OperationState.Charging;
                    }
                }
                else
                {
                    // Releases the waiter for this reply name and marks the tag as recently heard,
                    // which holds off the idle and timeout fallbacks.
                    cmdReceptionEvents[cmd.Cmd].Set();
                    tag.LastDetected = DateTime.Now;
                    if (cmd.Cmd == Protocol.Command.ID.ToString())
                    {
                        int ID;
                        // The tag ID is the first data field; a non-numeric value sets it to 0.
                        Int32.TryParse(cmd.Data.Split(',')[0], out ID);
                        tag.ID = ID;
                    }

                    if ((_opState == OperationState.ConnectToTag) ||
                       (_opState == OperationState.DetectTag))
                    {
                        // Any non-heartbeat reply during detection counts as a connection and
                        // starts model identification. That waits for the MODEL reply, which this
                        // receive thread delivers, so it runs on a thread of its own.
                        new Thread(() => opState = OperationState.Connected) { IsBackground = true }.Start();
                    }
                }
            }
            catch (Exception x)
            {
                Console.WriteLine(x.Message);
            }
        }
    }
}
