using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Reflection;


namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// A tag is any device that communicates with a dock and stores logs of itself.
    /// </summary>
    public class Tag
    {
        public const int TagModelCount = 8;
        /// <summary>
        /// Default sample rate of tag is zero.
        /// </summary>
        public const int Default_Srate = 0;
        /// <summary>
        /// Default tag device ID number is 1.
        /// </summary>
        public const int Default_ID = 1;
        /// <summary>
        /// Default user defined tag ID number is 0.
        /// </summary>
        public const int Default_UID = 0;
        /// <summary>
        /// Current version number of sealib.
        /// </summary>
        public const Double SeaTagGeoRev = 0.0;
        public const double minConnectVoltage = 2.2;
        public const double maxVoltage = 3.0;
        public const UInt16 UID_MAX = 65535;
        public const UInt16 UID_DEFAULT = 0;

        /// <summary>
        /// Maximum time in seconds to erase a tag.
        /// </summary>
        public const int ERASE_TIME_SECONDS = 100;

        /// <summary>
        /// Dock data that this Seatag supports
        /// </summary>
        public Docks.Protocol.DataField[] SupportedData;

        /// <summary>
        /// An array of readable/writable/executable options this tag provides
        /// </summary>
        public Docks.Protocol.DataField[] SupportedOptions;

        /// <summary>
        /// Packets that this tag supports
        /// </summary>
        public Packet[] SupportedPackets;

        /// <summary>
        /// Provides information about a tag's turbo-mode download capabilities
        /// </summary>
        public TurboMode Turbo;
        /// <summary>
        /// The Storage to hold the heart beat of the tag.
        /// </summary>
        private HeartBeat _Heart;
        /// <summary>
        /// Storage to hold the partial download options.
        /// </summary>
        public PartialDownloadOptions _PartialDLOptions;
        /// <summary>
        /// The model type of the tag.
        /// </summary>
        public TagModel _Model;
        /// <summary>
        /// The Tag ID. Just preceeds the HeartBeat property.
        /// </summary>
        public int ID;

        /// <summary>
        /// A flag to set to skip finishing a packet. It usually means something wrong with the packet data received.
        /// Set to skip the current packet and download the next one.
        /// </summary>
        public bool CommErrorFlag;
        /// <summary>
        /// A flag to set to indicate the tag configuration is invalid.
        /// </summary>
        public bool validConfigFlag;
        
        /// <summary>
        /// The number of tries to write and verify the config to the tag.
        /// </summary>
        public int configWriteTries;

        /// <summary>
        /// Fires when any property changes.
        /// </summary>
        public event EventHandler TagChanged;
        /// <summary>
        /// Fires when property Heart changes.
        /// </summary>
        public event EventHandler HeartBeatChanged;
        /// <summary>
        /// Fires when property basicConfig changes.
        /// </summary>
        public event EventHandler BasicDataChanged;
        /// <summary>
        /// Fires when proeprty basicConfigUser changes.
        /// </summary>
        public event EventHandler BasicSettingsChanged;

        /// <summary>
        /// Called when any property changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnTagChanged(EventArgs e)
        {
            if (TagChanged != null)
                TagChanged(this, e);
        }
        /// <summary>
        /// Called when Heart changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnHeartBeatChanged(EventArgs e)
        {
            if (HeartBeatChanged != null)
                HeartBeatChanged(this, e);
        }
        /// <summary>
        /// Called when basicConfig changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBasicDataChanged(EventArgs e)
        {
            if (BasicDataChanged != null)
                BasicDataChanged(this, e);
        }
        /// <summary>
        /// Called when basicConfigUser changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBasicSettingsChanged(EventArgs e)
        {
            if (BasicSettingsChanged != null)
                BasicSettingsChanged(this, e);
        }

        /// <summary>
        /// Stores configuration information about a tag that can be read.
        /// </summary>
        public BasicConfig basicConfig = new BasicConfig();

        /// <summary>
        /// Stores configuration information about a tag that can be read/set/written.
        /// </summary>
        public BasicConfig basicConfigUser = new BasicConfig();

        public DateTime LastDetected = DateTime.MinValue;
        /// <summary>
        /// Provides basic information about a tag's configuration
        /// </summary>
        public class BasicConfig
        {
            /// <summary>
            /// User defined ID number for the tag.
            /// </summary>
            public int UID;
            /// <summary>
            /// Sample rate of the tag.
            /// </summary>
            public int Srate;
            /// <summary>
            /// Get the ID number of the device set at production.
            /// </summary>
            public string IDFactorySet;
            /// <summary>
            /// Get the Hardware revision number of the tag.
            /// </summary>
            public double HWRev;
            /// <summary>
            /// Get the software revision number of the tag.
            /// </summary>
            public int SWRev;
            /// <summary>
            /// Max possible Daily packet count in the log, calculated using data granularity and srate.
            /// </summary>
            public int DailyPacketSize;

            /// <summary>
            /// Burst log packet count
            /// </summary>
            public int SensorPacketSize;


            /// <summary>
            /// The expected number of packets that should be in the log.
            /// </summary>
            public int ExpectedPacketCount;
            /// <summary>
            /// The number of logs (including empty logs) on the tag.
            /// </summary>
            public int LogTotal;
            /// <summary>
            /// UTC time of tag since Jan 1, 2000.
            /// </summary>
            public Int64 Clock;
            /// <summary>
            /// Clock offset from pc clock
            /// </summary>
            public double ClockOffset;

            /// <summary>
            /// Default constructor initializes the revisions to unset(-1) and the user settable variables to zero.
            /// </summary>
            public BasicConfig()
            {
                // -1 marks the revisions as not yet read.
                HWRev = (double)(SWRev = -1);
                UID = Srate = 0;
                IDFactorySet = "";
            }
            /// <summary>
            /// Specialized equals function that doesn't compare the readonly fields since they are not used
            /// for comparisons on purpose... always assumed to be equal anyway.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            /// <returns></returns>
            public static bool operator ==(BasicConfig a, BasicConfig b)
            {
                if ((object)a == (object)b) return true;
                if ((object)a == null || (object)b == null) return false;
                // Only UID and Srate decide equality; revisions, clock and packet counts are
                // ignored, so verifyConfig passes even when those differ.
                return a.UID == b.UID && a.Srate == b.Srate;
            }
            /// <summary>
            /// Specialized not equals function that doesn't compare the readonly fields since they are not used
            /// for comparisons on purpose... always assumed to be equal anyway.
            /// </summary>
            /// <param name="a"></param>
            /// <param name="b"></param>
            /// <returns></returns>
            public static bool operator !=(BasicConfig a, BasicConfig b) { return !(a == b); }

            public BasicConfig Copy() { return (BasicConfig)MemberwiseClone(); }

        };

        /// <summary>
        /// Retrieves the heatbeat packet from the tag.
        /// </summary>
        public HeartBeat Heart
        {
            get
            {
                return _Heart;
            }
            set
            {
                _Heart = value;
                OnHeartBeatChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Stores heart beat data.
        /// </summary>
        public struct HeartBeat
        {
            /// <summary>
            /// The state that the red capacitor charged/recharing LED can take.
            /// </summary>
            public enum LightState { ON, OFF, INVALID }

            /// <summary>
            /// The last time a heartbeat was received from a tag
            /// </summary>
            public System.DateTime LastHeartBeat;
            /// <summary>
            /// State of the red LED indicator on the tag.
            /// </summary>
            public LightState Light;
            /// <summary>
            /// The current capacitor voltage of the tag.
            /// </summary>
            public double CapacitorVoltage;
        };

        /// <summary>
        /// Provides partial download configuration information
        /// </summary>
        public struct PartialDownloadOptions
        {
            /// <summary>
            /// True if partial downloads are supported by the tag(does the tag hardware support a custom Flash memory)
            /// </summary>
            public bool Supported;
            /// <summary>
            /// Does the tag currently  configured for partial downloads
            /// </summary>
            public bool Enabled;
            /// <summary>
            /// The first packet to be downloaded if partial downloads are supported
            /// </summary>
            public UInt32 Start;

            /// <summary>
            /// The total number of packets to download.
            /// </summary>
            public UInt32 Count;

            /// <summary>
            /// How many samples to skip when downloading packets.
            /// </summary>
            public UInt32 sampleInterval;

        };

        /// <summary>
        /// Enumerates the tag models known to the library.
        /// </summary>
        public enum TagModel
        {
            NA = -1,
            UNKNOWN = 0,
            SGEO = 2,
            SDOC = 90,
            GEO = 91,
            GEO_B = 92,
            CAM = 93,
            SMOD = 101,
            SMOD_B = 102,
            SMOD_C = 103,
            ST_MOD_CS = 104,
            SGEO2 = 111,
            SGEO2B = 112,
            SGEO2_TT = 121,
            MOD_PERC1 = 132
        }

        /// <summary>
        /// Provides turbo-mode download configuration information
        /// </summary>
        public struct TurboMode
        {
            /// <summary>
            /// Does the device support turbo-mode downloads at all?
            /// </summary>
            public bool Supported;
            /// <summary>
            /// Is the device currently using turbo-mode downloads?
            /// </summary>
            public bool Enabled;
            /// <summary>
            /// Current turbo-mode baudrate
            /// </summary>
            public int BaudRate;
            /// <summary>
            /// How many packets the device will send in each transmission?
            /// </summary>
            public int PacketsPerTx;
            /// <summary>
            /// How the device formats its data in turbo-mode.
            /// </summary>
            public TurboModeDataFormat DataFormat;
        }

        /// <summary>
        /// Enumerates the data-formats that can be used in turbo-mode.
        /// </summary>
        public enum TurboModeDataFormat
        {
            /// <summary>
            /// Name says it all..plain text ASCII.
            /// </summary>
            Text,
            /// <summary>
            /// Raw binary
            /// </summary>
            Binary
        }
        /// <summary>
        /// Constructor of the <see cref="Tag"/> class.
        /// </summary>
        public Tag()
        {
            //set the tag model to something to catch unsupported tag configurations. Ther are a variety of checks that rely
            //on this value being set, so setting it here effectively disables a tag.
            this._Model = TagModel.NA;

            this.SupportedData = new SOLLATRA.SeaTag.SeaLib.Docks.Protocol.DataField[] {
                 Docks.Protocol.DataField.MODEL,
            Docks.Protocol.DataField.REV,
            Docks.Protocol.DataField.FIRMWARE,
            Docks.Protocol.DataField.UID,
            Docks.Protocol.DataField.SRATE,
            Docks.Protocol.DataField.LOGSIZE,
            Docks.Protocol.DataField.LOGTOTAL,
            Docks.Protocol.DataField.DPSIZE,
            Docks.Protocol.DataField.SPSIZE,
            Docks.Protocol.DataField.CLOCK 
        };


            this.SupportedOptions = new Docks.Protocol.DataField[] { Docks.Protocol.DataField.UID, Docks.Protocol.DataField.SRATE};

            this.SupportedPackets = new Packet[] {
                                                    new Undefined(), 
                                                    new GeoDaily(), 
                                                    new ModDaily(),
                                                    new ModSNS(),
                                                    new ModSN2(),
                                                    new Hst_Accel(),
                                                    new Hst_Depth()
                                                };
            //by default the local tag supports nothing, higher level tag objects define their capabilities
            this._PartialDLOptions.Supported = false;
            // Start, Count and interval are 1-based and default to a single packet with no
            // skipping.
            this._PartialDLOptions.Start = 1;
            this._PartialDLOptions.Count = 1;
            this._PartialDLOptions.sampleInterval = 1;

            
            this.configWriteTries = 0;
            this.basicConfig.LogTotal = 0;
            this.basicConfig.DailyPacketSize = 0;
            this.basicConfig.ExpectedPacketCount = 0;

            // Basic Configuration definition
            this.basicConfig.Clock = 0;
            this.basicConfig.ClockOffset = 0;
            this.ID = Default_ID;
            //turbo mode is disabled by default.
            this.Turbo.Supported = false;
            this.Turbo.Enabled = false;
            this.Turbo.DataFormat = TurboModeDataFormat.Text;
            this.Turbo.PacketsPerTx = 1;
            this.Turbo.BaudRate = 0;
        }
        /// <summary>
        /// String holding the model number of this tag
        /// </summary>
        public String Model
        {
            get
            {
                return this._Model.ToString();
            }
            set
            {
                try
                {
                    // The value must be the numeric model code, e.g. "91" gives GEO. Any parse
                    // failure selects NA, which marks the tag as unsupported.
                    this._Model = (TagModel)Int32.Parse(value);
                }
                catch
                {
                    this._Model = TagModel.NA;
                }
                
                OnTagChanged(System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Udpates the tags local version of the basicConfign config data so that doWriteConfig can use it. This keeps the local
        /// basicConfig seperate from the "approved" local configuration returned by the tag.
        /// </summary>
        /// <param name="sender"><see cref="Tags.UI.BasicTagConfig"/> object to get basic config from.</param>
        /// <param name="e">Unused</param>
        public virtual void UpdateBasicConfig(object sender, EventArgs e)
        {
            int srate_hours = 0, srate_mins = 0, srate_secs=0;
            Tags.UI.BasicTagConfig o = (Tags.UI.BasicTagConfig)sender;
            this.basicConfigUser.UID = Tag.Default_UID;
            this.basicConfigUser.Srate = 0;
            // A failed parse writes 0 into UID, and each failed time field counts as 0.
            Int32.TryParse(o.UID.Text, out this.basicConfigUser.UID);
            Int32.TryParse(o.SrateHours.Text,out srate_hours);
            Int32.TryParse(o.SrateMins.Text, out srate_mins);
            Int32.TryParse(o.SrateSeconds.Text, out srate_secs);
            // Sample rate is total seconds. Example: 1 h 2 min 5 s gives 3725.
            this.basicConfigUser.Srate = (srate_hours * 60 * 60) + (srate_mins * 60) + srate_secs;
        }
        /// <summary>
        /// Checks the user configuration to see if calues can be accepted by this tag.
        /// </summary>
        /// <returns>Returns false if the user configurataion is incorrect</returns>
        public virtual Boolean checkConfig()
        {
            return true;

        }

        /// <summary>
        /// Writes the configuration to the tag and then validates
        /// </summary>
        /// <param name="dock"></param>
        public virtual void doWriteConfig(Docks.DockControl dock)
        {
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), Docks.Protocol.DataField.UID, basicConfigUser.UID.ToString()), 3, 3000))
            { validConfigFlag = false; return;  }

            // These two models are not sent a sample rate; only UID and clock are written.
            if (this._Model != Tag.TagModel.SGEO2 && this._Model != Tag.TagModel.SGEO2B)
            {
                if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), Docks.Protocol.DataField.SRATE, basicConfigUser.Srate.ToString()), 3, 3000))
                { validConfigFlag = false; return; }
            }
            // The clock is set to the current UTC seconds since Packet.start.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), Docks.Protocol.DataField.CLOCK, ((int)(DateTime.Now.ToUniversalTime()- Packet.start).TotalSeconds).ToString()), 3, 3000))
            { validConfigFlag = false; return; }

            // With this flag set, the readback does not copy into basicConfigUser, so verifyConfig
            // compares the tag's values with the user's.
            dock.verifyingConfig = true;
            dock.doReadConfig();
        }

        /// <summary>
        /// This loads the tags configuration data from the device
        /// </summary>
        /// <param name="dock"></param>
        /// <param name="worker"></param>
        /// <param name="e"></param>
        public virtual void doReadConfig(Docks.DockControl dock, BackgroundWorker worker, DoWorkEventArgs e)
        {
            String[] datapair, Data;
            int index = 0;
            List<Docks.Protocol.DataField> badFields = new List<Docks.Protocol.DataField>();

            Data = new String[SupportedData.Length];

            foreach (Docks.Protocol.DataField d in SupportedData)
            {
                Boolean tempBool = false;
                int count = 0;
                // Up to 10 attempts per field, each waiting 3000 ms for RT. A reply with no comma
                // counts as "not supported" and stops retrying at once; only timeouts repeat.
                while (count++ < 10)
                {
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        worker.CancelAsync();
                        return;
                    }
                    dock.CmdOut(dock.protocol.cmd_Get(ID.ToString(), d));
                    if (dock.WaitCmd(Docks.Protocol.Command.RT, 3000))
                    {
                        datapair = dock.LastCmdReceived.Data.Split(',');
                        if (datapair.Length > 1)
                        {
                            Data[index] = datapair[1];
                            tempBool = true;
                            break;
                        }
                        else
                        {
                            //Not supported, nothing received besides the RT
                            tempBool = false;
                            break;
                        }
                    }
                }
                if (!tempBool)
                {
                    Data[index] = "";
                    // One missing field marks the whole config invalid, but setOptions later
                    // overwrites validConfigFlag from its own parses only.
                    validConfigFlag = false;
                    // Create list of data that failed
                    badFields.Add(d);
                }
                index++;
            }

            this.LastDetected = DateTime.Now;
            setOptions(Data);

            if (!dock.verifyingConfig) //at startup we setup basicConfigUser for the first time.
                this.basicConfigUser = this.basicConfig.Copy();
            dock.opState = Docks.DockControl.OperationState.Idle;

            // Create message for all data that failed
            if (badFields.Count > 0)
            {
                String buildDataString = "Tag failed to respond to the following commands: \r\n";
                for (int i = 0; i < badFields.Count; i++)
                    buildDataString += badFields[i].ToString() + "\r\n";
                buildDataString += "\r\nPlease update your tag to the latest firmware so that it supports all commands.";
                System.Windows.Forms.MessageBox.Show(buildDataString, "Tag configuration warning");
            }
        }

        /// <summary>
        /// Pulls the data out of the basic data list of strings and places it in the correct fields.
        /// </summary>
        /// <param name="data"></param>
        public virtual void setOptions(String[] data)
        {
            bool check = true;
            double clocksec;
            DateTime now = DateTime.Now;

            now = now.ToUniversalTime();
            clocksec = (now - Packet.start).TotalSeconds;

            // Fixed positions into the SupportedData order set in the constructor: 5 LOGSIZE, 6
            // LOGTOTAL, 7 DPSIZE, 8 SPSIZE, 9 CLOCK. Reordering or shortening SupportedData shifts
            // every one of these; a shorter array throws here.
            check &= Int32.TryParse(data[ 5], out basicConfig.ExpectedPacketCount);
            check &= Int32.TryParse(data[ 6], out basicConfig.LogTotal);
            check &= Int32.TryParse(data[ 7], out basicConfig.DailyPacketSize);
            check &= Int32.TryParse(data[ 8], out basicConfig.SensorPacketSize);
            check &= Int64.TryParse(data[ 9], out basicConfig.Clock);
            // Tag clock minus the PC clock, both in seconds since Packet.start. Example: tag
            // reports 1000 while the PC is at 990, so the offset is +10. If the clock field failed
            // to parse, Clock is 0 and the offset is the negated PC time.
            basicConfig.ClockOffset = basicConfig.Clock - clocksec;
            

            validConfigFlag = check;

            if(validConfigFlag == true)
            {
                OnBasicDataChanged(new System.EventArgs());
                OnBasicSettingsChanged(new System.EventArgs());
            }
        }

        /// <summary>
        /// Compares the user configured basic settings to those read back from the tag after a format.
        /// </summary>
        public virtual Boolean verifyConfig(Docks.DockControl dock)
        {
            //Just compare "two" configurations to see if they are the same!
            return (this.basicConfig == this.basicConfigUser);
        }
        /// <summary>
        /// Saves the current tag config to a log file
        /// </summary>
        public virtual Boolean saveConfig()
        {

            StreamWriter file;
            Int32 secs = 0, hours = 0, mins = 0;
            Int32 tmp;
            tmp = basicConfig.Srate;

            if (tmp > 0)
            {
                // Splits seconds into h:m:s. Example: 3725 gives hours 1, mins 2, secs 5.
                mins = (basicConfig.Srate % (60 * 60)) / 60;
                hours = basicConfig.Srate / (60 * 60);
                tmp -= (60 * 60) * hours;
                tmp -= (60) * mins;
                if (tmp > 0)
                    secs = tmp;
            }

            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Logs\TagConfigs\";
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                file = new StreamWriter(dir + ID + "_" + basicConfig.UID + ".txt", true);
            }
            catch
            {
                System.Windows.MessageBox.Show("Failed to save config log");
                return false;
            }

            string tmpLine = "";
            tmpLine += "Bluefin Instruments SeaTag Configuration Log File\r\n\r\n";
            tmpLine += "Log from SeaLib version: " + GetType().Assembly.GetName().Version.ToString() + "\r\n";
            tmpLine += "Tag configured on(UTC): " + DateTime.UtcNow.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "\r\n";
            tmpLine += "Tag Serial number: " + ID.ToString() + "\r\n";
            tmpLine += "Tag User Identification number: " + basicConfig.UID.ToString() + "\r\n";
            tmpLine += "Tag Model: " + Model + "\r\n";

            tmpLine += "Tag clock (UTC): " + Packet.start.AddSeconds(basicConfig.Clock).ToString() + "\r\n";
            tmpLine += "Tag clock offset from PC clock (in seconds): " + (int)basicConfig.ClockOffset + "\r\n";
            tmpLine += "Tag HW version: " + basicConfig.HWRev + "\r\n";
            tmpLine += "Tag SW version: ";
            // SWRev holds the version times 100. Example: 205 prints as "2.05", with the minor
            // part zero-padded.
            tmpLine += (double)(basicConfig.SWRev / 100) + ".";
            if (basicConfig.SWRev % 100 < 10)
                tmpLine += "0" + basicConfig.SWRev % 100;
            else
                tmpLine += basicConfig.SWRev % 100;
            tmpLine += "\r\n";

            tmpLine += "Sampling rate(hh:mm:ss): " + hours + ":" + mins + ":" + secs + "\r\n";
            tmpLine += "------------------------------------------------------------------------------\r\n\r\n";

            file.Write(tmpLine);

            file.Close();
            return true;
        }

        /// <summary>
        /// Returns the header for the tag in string format.
        /// </summary>
        /// <returns></returns>
        public virtual String header()
        {
            String retStr="";
            retStr+=" Bluefin Instruments SeaTag Log File\r\n\r\n";
            retStr += " Log from SeaLib version: " + GetType().Assembly.GetName().Version.ToString() + "\r\n";
            retStr += " Log downloaded on(UTC): " + DateTime.Now.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "\r\n\r\n";
            retStr += " Tag Serial number: " + ID.ToString() + "\r\n";
            retStr += " Tag User Identification number: " + basicConfig.UID.ToString() + "\r\n";
            retStr += " Tag Model: " + Model + "\r\n";
            retStr += " Tag clock offset (in seconds): " + (int)basicConfig.ClockOffset + "\r\n";
            retStr += " Tag HW version: " + basicConfig.HWRev + "\r\n";
            retStr += " Tag SW version: ";
            retStr += (double)(basicConfig.SWRev / 100) + ".";
            if (basicConfig.SWRev % 100 < 10)
                retStr += "0"+basicConfig.SWRev % 100;
            else
                retStr += basicConfig.SWRev % 100;
            retStr +="\r\n\r\n";
            retStr += " ------Download Options-------\r\n";
            retStr +="Partial download supported by tag: " + _PartialDLOptions.Supported.ToString() + "\r\n";
            retStr += "Patial download enabled: " + _PartialDLOptions.Enabled.ToString() + "\r\n";
            retStr += "Starting packet: " + _PartialDLOptions.Start + "\r\n";
            retStr += "Number of packets: " + _PartialDLOptions.Count + "\r\n";
            retStr += "Sampling interval: " + _PartialDLOptions.sampleInterval + "\r\n\r\n";

            retStr += " ------Supported Packet definitions-------\r\n";
            if (SupportedPackets.Length != 0)
            {
                for (int i = 0; i < SupportedPackets.Length; i++)
                    retStr += SupportedPackets[i].format + "\r\n";
            }
            retStr += "\r\n";
            retStr += " ------Beginning of log (Import the following as a semi-comma delimited file into Excel or similar)-------\r\n";

            return retStr;
        }
        public GardeVia.Tagging.RawLog  CurrentRawLog { get; private set; }
        
        /// <summary>
        /// Initializes the <see cref="GardeVia.Tagging.RawLog"/> objec to which packets will be written to during
        /// download operations. The desktop client's log object is stored in <see cref="Tag.CurrentRawLog"/>
        /// </summary>
        /// <param name="dock"></param>
        /// <returns>false if the series of downloads have been cancelled</returns>
        public virtual bool DoDownloadBootstrap(Docks.DockControl dock)
        {
            //Open log file
            if(CurrentRawLog != null)
                CurrentRawLog = null;

            System.Windows.Forms.SaveFileDialog openFile = new System.Windows.Forms.SaveFileDialog();
            openFile.InitialDirectory = Log.DefaultLogFolder;
            openFile.FileName = Model + "_" + ID +"_"+ basicConfig.UID + "_user" ; 
            openFile.Filter = "Bluefin Raw Log (*.drl)|*.drl";
            openFile.FilterIndex = 1;
            openFile.AddExtension = true;
            openFile.RestoreDirectory = true;

            System.Windows.Forms.DialogResult tempDialogBoxRes =  openFile.ShowDialog();
            if (tempDialogBoxRes != System.Windows.Forms.DialogResult.OK)
            {
                // Only an explicit Cancel returns the dock to Idle; any other non-OK result leaves
                // the state unchanged.
                if (tempDialogBoxRes == System.Windows.Forms.DialogResult.Cancel)
                    dock.opState = Docks.DockControl.OperationState.Idle;
                
                return false;
            }
            else
            {
                try
                {
                    // Creating and then deleting the file checks that the path is writable before
                    // any download starts.
                    using (File.Create(openFile.FileName)) { }
                    File.Delete(openFile.FileName);

                    CurrentRawLog = new GardeVia.Tagging.RawLog(openFile.FileName);
                    CurrentRawLog.GenerationDate = DateTime.UtcNow;
                    CurrentRawLog.Source = "SeaDock";
                    CurrentRawLog.SourceVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                }
                catch
                {
                    dock.opState = Docks.DockControl.OperationState.Idle;
                    if (System.Windows.MessageBox.Show("The file you selected couldn't be opened. Retry?", "Failed to open a file.", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                        dock.opState = Docks.DockControl.OperationState.Download;

                    return false;
                }

            }

            return true;
        }
        /// <summary>
        /// Does the job of downloading.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void DoDownloadWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            Docks.DockControl dock = Docks.IOConnections.dockController;
            String[] packetData = new String[3];
            int index;
            index = 0;
            GardeVia.Tagging.RawLogTagData tagSettings = new GardeVia.Tagging.RawLogTagData() 
            { 
                ClockOffset = basicConfig.ClockOffset, 
                DownloadStartPacket = (Int32)this._PartialDLOptions.Start,
                DownloadInterval = (Int32)_PartialDLOptions.sampleInterval,
                DownloadPacketCount = (Int32)this._PartialDLOptions.Count,
                DownloadDate = CurrentRawLog.GenerationDate,
                Firmware = new Version(basicConfig.SWRev / 100, basicConfig.SWRev % 100),
                Model = this.Model,
                TagSerialNumber = this.ID,
                UserId = basicConfig.UID,

            };

            int dlOperationalTimeoutPeriodMs = 3000;
            int dlRetryCount = 0;

            //Set operation state and clear progress bar.
            dock.opState = Docks.DockControl.OperationState.DownloadInProcess;
            dock.progress = 0;

            if (this.basicConfig.ExpectedPacketCount == 0)
            {
                dock.opState = Docks.DockControl.OperationState.Idle;
                System.Windows.MessageBox.Show("Download failed, tag has no logs.");
                return;
            }

            //ready download
            dock.CmdOut_handshake(this,dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LR), 0xA, 3000);

            // Turbo mode is requested from the dock; the port baud is changed only if the dock
            // reports it enabled.
            Turbo = dock.doTurboMode(true);

            if (Turbo.Enabled)
            {
                SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), Turbo.BaudRate);
            }

            dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LN));

            //Download log
            while (index < this.basicConfig.ExpectedPacketCount)
            {
                // Non-short-circuit & so WaitCmd always runs and consumes the reply even while
                // CommErrorFlag is set; a flagged packet is then treated as a failure and retried.
                if (dock.WaitCmd(Docks.Protocol.Command.RT, dlOperationalTimeoutPeriodMs) & !CommErrorFlag)
                {
                    index++;
                    dlRetryCount = 0;

                    // Packet payload is expected after the first comma; a reply without one throws
                    // on packetData[1] below.
                    packetData = dock.LastCmdReceived.Data.Split(',');// process current log then get next log in advance

                    //add it to the RawLog
                    {
                        CurrentRawLog.Entries.Add(new GardeVia.Tagging.RawLogEntry() { PacketData = packetData[1], TagData = tagSettings });
                    }

                    // Should we cancel this download operation
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        // Turbo baud is undone before returning so the dock port is left at the
                        // normal dock rate; the log is not serialized on cancel.
                        if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
                        {
                            dock.doTurboMode(false);
                            SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
                        }
                        return;
                    }

                    // Progress percent, e.g. 37 of 150 packets gives 24.
                    worker.ReportProgress(((int)((double)index/ basicConfig.ExpectedPacketCount * 100.0)));

                    //get next log in advance
                    {
                        dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LN));
                    }
                }
                else
                {
                    // After 11 consecutive failures the download ends without writing the raw log
                    // file, so every entry collected so far is not saved.
                    if (dlRetryCount > 10)
                    {
                        if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
                        {
                            System.Threading.Thread.Sleep(1000);
                            dock.doTurboMode(false);
                            SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
                        }
                        return;
                    }

                    //timeout out or error response, so retry
                    dlRetryCount++;
                    // Only the first four failures resend LP; failures five to ten just wait again
                    // for a late reply.
                    if (dlRetryCount < 5)
                        dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LP));
                }
            }

            // The file is written only after the loop completes, replacing any content at that
            // path.
            using (StreamWriter sw = File.CreateText(CurrentRawLog.FilePath))
            {
                GardeVia.Tagging.RawLog.Serialize(CurrentRawLog, sw);
            }

            if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
            {
                dock.doTurboMode(false);
                SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
            }


            return;
        }
        /// <summary>
        /// Takes the raw data from the tag and decodes it into packet objects
        /// </summary>
        /// <param name="packetList"></param>
        /// <param name="dock"></param>
        /// <param name="rawData"></param>
        /// <param name="packetData"></param>
        /// <param name="packetDataBytes"></param>
        /// <param name="retries"></param>
        private void _logPacket(List<Packet> packetList,Docks.DockControl dock ,ref string[] rawData, ref Char[] packetData, ref Byte[] packetDataBytes, ref int retries)
        {
            try
            {
                packetDataBytes = Packet.hexStrToBytes(packetData);
                Packet pack = null;
                // The first decoded byte selects the packet type; the remaining bytes go to the
                // matching packet class.
                switch ((Packet.Types)packetDataBytes[0])
                {

                    case Packet.Types.SDPT_GEO2DAILY:
                        pack = new Geo2Daily(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_GEO2SNS:
                        pack = new Geo2Sns(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_GEO2ENG:
                        pack = new Geo2Eng(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_POSMAG:
                        pack = new PosMag(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_GEODAILY:
                        pack = new GeoDaily(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_GEOSNSA:
                        packetList.Add(new GeoSNSA(packetDataBytes));
                        break;

                    case Packet.Types.SDPT_GEOSNSB:
                        packetList.Add(new GeoSNSB(packetDataBytes));
                        break;

                    case Packet.Types.SDPT_MODDAILY:
                        pack = new ModDaily(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_MODSNS:
                        pack = new ModSNS(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_MODSN2:
                        pack = new ModSN2(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_HST_DEPTH:
                        pack = new Hst_Depth(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_MODENG:
                        pack = new ModEng(packetDataBytes);
                        break;
                    case Packet.Types.SDPT_POSDPT:
                        pack = new ArgosPosDepth(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_HRA_TS:
                        pack = new Accel3AxisTS(packetDataBytes);
                        break;
                    case Packet.Types.SDPT_HRA_GS:
                        pack = new AccelGforceTS(packetDataBytes);
                        break;
                    case Packet.Types.SDPT_HRA_3XMS:
                        pack = new AccelMeanStdTS(packetDataBytes);
                        break;

                    case Packet.Types.SDPT_MODEN3:
                        pack = new ModEn3(packetDataBytes);
                        break;

                    default:
                        // All-zero packets are dropped instead of being logged as Undefined.
                        if (!packetDataBytes.All(b => b == 0))
                        {
                            packetList.Add(new Undefined(packetDataBytes));
                        }
                        break;
                }
                if (pack != null)
                {
                    packetList.Add(pack);
                }
            }
            catch
            {
                // A failed hex conversion leaves packetDataBytes as the previous packet's bytes,
                // so those may be added again here.
                if (!packetDataBytes.All(b => b == 0))
                {
                    packetList.Add(new Undefined(packetDataBytes));
                }
            }
        }
       
        /// <summary>
        /// This loads a partial raw log from the target device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void DoDownloadPartialWork(object sender, DoWorkEventArgs e)
        {
            
            List<Packet> tempPack;
            tempPack = new List<Packet>();

            BackgroundWorker worker = sender as BackgroundWorker;
            Docks.DockControl dock = Docks.IOConnections.dockController;
            String[] packetData = new String[3];
            char[] packetStr = new char[64];
            byte[] packetBytes = new byte[32];

            UInt32 fullPacketCount=0;
            UInt32 packetOffset = 0;
            int index;
            
            index = 0;

            //Set operation state and clear progress bar.
            dock.opState = Docks.DockControl.OperationState.DownloadInProcess;
            dock.progress = 0;
            GardeVia.Tagging.RawLogTagData tagSettings = new GardeVia.Tagging.RawLogTagData() { ClockOffset = basicConfig.ClockOffset, DownloadStartPacket= (Int32)this._PartialDLOptions.Start,
                DownloadInterval = (Int32)_PartialDLOptions.sampleInterval,
                DownloadPacketCount = (Int32)this._PartialDLOptions.Count,
                DownloadDate = CurrentRawLog.GenerationDate,
                Firmware = new Version(basicConfig.SWRev /100,basicConfig.SWRev %100),
                Model = this.Model,
                TagSerialNumber = this.ID,
                UserId= basicConfig.UID,
                
            };

            //ready download
            dock.CmdOut_handshake(this,dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LR), 0xA, 3000);
            Turbo = dock.doTurboMode(true);
            if (Turbo.Enabled)
            {
                SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), Turbo.BaudRate);
            }

            packetOffset = 0;
            //Set start packet to Hi-Res START
            dock.CmdOut(dock.protocol.cmd_LS("B", dock.tag._PartialDLOptions.Start));
            // If the tag does not acknowledge the start packet, packetOffset stays 0 while the tag
            // may still start elsewhere; later interval seeks then count from 0.
            if (dock.WaitCmd(Docks.Protocol.Command.OK,3000))
                packetOffset = dock.tag._PartialDLOptions.Start;
            fullPacketCount = _PartialDLOptions.Count;

            
            dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LN)); // Get next packet
            int retryFailCount = 0;
            int dlOperationalTimeoutPeriodMs = 3000;
            int dlRetryCount = 0;

            //Download log
            while (index < fullPacketCount)
            {
                if (dock.WaitCmd(Docks.Protocol.Command.RT, dlOperationalTimeoutPeriodMs) & !CommErrorFlag)
                {
                    // packetOffset tracks the tag's read position so the next interval seek can be
                    // computed from it.
                    packetOffset++;
                    index++;
                    dlRetryCount = 0;

                    packetData = dock.LastCmdReceived.Data.Split(',');

                    //process the packet.
                    packetStr = packetData[1].ToCharArray();

                    {
                        CurrentRawLog.Entries.Add(new GardeVia.Tagging.RawLogEntry() { PacketData = packetData[1], TagData = tagSettings });
                    }

                    // Decode the packet data received and ad the packet to the packet list
                    _logPacket(tempPack, dock, ref packetData, ref packetStr, ref packetBytes, ref dlRetryCount);

                    // Should we cancel the download?
                    if (worker.CancellationPending == true)
                    {
                        e.Cancel = true;
                        if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
                        {
                            dock.doTurboMode(false);
                            SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
                        }
                        return;
                    }

                    worker.ReportProgress(((int)((Double)(index) / fullPacketCount * 100.0)));
                    // When sampling, each received packet is followed by a seek to the packet
                    // sampleInterval on from it. Example: start 100, interval 5 reads 100, then
                    // seeks to 105 (offset 101, less 1, plus 5).
                    if (_PartialDLOptions.sampleInterval > 1 && dlRetryCount == 0)
                    {
                        //Set Sampling interval to (_PartialDLOptions.interval)
                        dock.CmdOut(dock.protocol.cmd_LS("B", packetOffset - 1 + _PartialDLOptions.sampleInterval));
                        dock.WaitCmd(Docks.Protocol.Command.OK, 3000);
                        packetOffset += _PartialDLOptions.sampleInterval - 1;
                        System.Threading.Thread.Sleep(20);
                    }
                    dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LN)); // keep pushing!!!!
                }
                else
                {
                    if (dlRetryCount > 10)
                    {
                        if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
                        {
                            dock.doTurboMode(false);
                            SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
                        }
                        // retryFailCount counts NO replies; the second figure assumes ten failures
                        // in total.
                        System.Windows.MessageBox.Show(String.Format("Max Retry Count Failed: {0} No Acks, {1} Other", retryFailCount, 10 - retryFailCount));
                        return;
                    }

                    // LastCmdReceived may still be an earlier command after a timeout, so this
                    // count is approximate.
                    if (dock.LastCmdReceived.Cmd == "NO")
                    {
                        //the tag refused the request
                        retryFailCount++;
                    }

                    //timeout, so retry
                    dlRetryCount++;

                    if (dlRetryCount < 5)
                        dock.CmdOut(dock.protocol.cmd_AD("B", Docks.Protocol.DataField.LP));
                }
            }

            using (StreamWriter sw = File.CreateText(CurrentRawLog.FilePath))
            {
                GardeVia.Tagging.RawLog.Serialize(CurrentRawLog, sw);
            }

            if (dock.port.speed != SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate)
            {
                // Runs once; the one-second pause before leaving turbo mode gives the tag time to
                // finish sending.
                for (int i = 0; i < 1; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    dock.doTurboMode(false);
                }
                SOLLATRA.SeaTag.SeaLib.Docks.IOConnections.UpdatePort(dock.port, dock.port.id.ToString(), SOLLATRA.SeaTag.SeaLib.Docks.DockConfig.data.DockBaudRate);
            }
            return;
        }
        /// <summary>
        /// Do the erase operation on the tag.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void doEraseW(object sender, DoWorkEventArgs e)
        {
            Docks.DockControl dock = Docks.IOConnections.dockController;
            int result = -1;
            DateTime eraseStartTime;
            String[] data = new String[3];
            char[] sep = new char[]{','};

            dock.CmdOut_handshake(dock.tag, dock.protocol.cmd_AD(dock.tag.ID.ToString(), Docks.Protocol.DataField.E), 1, 3000);

            //Wait for the erase to complete
            eraseStartTime = DateTime.Now;
            // Polls in 500 ms steps for OK or NO, up to ERASE_TIME_SECONDS (100 s); each iteration
            // can wait up to one second.
            while (((DateTime.Now - eraseStartTime).TotalSeconds < Tag.ERASE_TIME_SECONDS) && !(dock.WaitCmd(Docks.Protocol.Command.OK, 500) || dock.WaitCmd(Docks.Protocol.Command.NO, 500)))
            { ; }

            try
            {
                // Clears stale bytes from the erase so the LOGSIZE reply is read cleanly.
                dock.port.Flush(true, true);
                dock.CmdOut(dock.protocol.cmd_Get(dock.tag.ID.ToString(), Docks.Protocol.DataField.LOGSIZE));
            }
            catch
            { }


            if (dock.WaitCmd(Docks.Protocol.Command.RT, 3000))
            {
                data = dock.LastCmdReceived.Data.Split(sep);
                try
                {
                    result = Int32.Parse(data[1]);
                }
                catch
                { }
            }

            //Reset opState so the reaplicate() function doesn't ask about a lost connection and proceeds instead
            dock.opState = Docks.DockControl.OperationState.ReadConfig;

            // Erase counts as successful only when LOGSIZE reads back exactly 0; no reply or a
            // parse failure leaves -1.
            if (result != 0)
            {
                System.Windows.Forms.MessageBox.Show("Failed to erase tag.");
                return;
            }
            else
            {
                //Tag erased event correctly, log it.
                StreamWriter file;
                try
                {
                    string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Logs\TagConfigs\";
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    // Appends to the same per-tag file saveConfig uses, keyed by serial and UID.
                    file = new StreamWriter(dir + ID + "_" + basicConfig.UID + ".txt", true);
                }
                catch
                {
                    // The erase itself succeeded even if the log file cannot be opened.
                    System.Windows.Forms.MessageBox.Show("Tag successfully erased.");
                    return;
                }

                file.WriteLine("Bluefin Instruments SeaTag Configuration Log File(Erase event)");
                file.WriteLine("Tag erased on(UTC): " + DateTime.UtcNow.ToString());
                file.WriteLine("------------------------------------------------------------------------------\r\n");

                file.Close();

                //One last result
                System.Windows.Forms.MessageBox.Show("Tag successfully erased.");
                return;
            }

        }

        /// <summary>
        /// Fired when the user clicks on set frequency or set srate buttons
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void doReleaseTestW(object sender, DoWorkEventArgs e)
        {
        }
    }



}
