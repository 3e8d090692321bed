/*
 * Models one tag on the host side: the data fields and packet types it supports, the configuration
 * read back from the tag (tagConfig) and the configuration being edited (userConfig). On a read,
 * setOptions parses a row of strings into basicConfig and tagConfig and raises the change events,
 * and doReadConfig then copies tagConfig into userConfig unless the dock is verifying a write. The
 * tab handlers parse WPF controls into userConfig and basicConfigUser. Before a write, checkConfig
 * can show a warning dialog. doWriteConfig then sends each value in a fixed order and starts a
 * verifying read, verifyConfig compares the two configs, and saveConfig appends a readable summary
 * of tagConfig to a text log.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using NLog;
using SOLLATRA.SeaTag.SeaLib.Tags.UI;
using SOLLATRA.SeaTag.SeaLib.Docks;
using System.Reflection;
using SeaDock.Config_Files;
using DataField = SOLLATRA.SeaTag.SeaLib.Docks.Protocol.DataField;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// Mission times throughout are whole seconds since Packet.start, computed from UTC. A
    /// MissionStart of 0 marks a tag left on the shelf.
    /// </summary>
    public class Mod : Tag
    {
        #region BASIC CONFIGURATION

        /// <summary>
        /// Each setting below follows one pattern: _DEFAULT is the starting value, _MIN and _MAX
        /// are the outer limits, and _RMIN and _RMAX bound the typical range. Several of the R
        /// bounds, plus TX_REP_DEFAULT, are what checkConfigPSATwithRT and checkConfigRTTrack
        /// compare against when deciding to warn.
        /// </summary>
        public const short TX_HIST_DEPTH_DEFAULT = 1000;
        public const short TX_HIST_DEPTH_MAX = 2000;
        public const short TX_HIST_DEPTH_MIN = 10;
        public const short TX_HIST_DEPTH_RMAX = 1000;
        public const short TX_HIST_DEPTH_RMIN = 100;
        public const bool TX_AHISTOGRAM_DEFAULT = false;
        public const bool TX_DHISTOGRAM_DEFAULT = false;
        public const string TX_HIST_DEPTH_WARNING = "Review your histogram max. depth. The bin size will be 1/19th of the maximum depth. For example, a 1000m max. depth results in a bin size of 52m. Set max. depth to capture depth range of primary interest. Excess depths will show up in the last bin.";
        /// <summary>
        /// Argos transmit days, held in ModConfig.TXDays and sent as ADDC. Both check methods warn
        /// below 60 or above 365.
        /// </summary>
        public const ushort TX_DAYS_DEFAULT = 365;
        public const ushort TX_DAYS_MAX = 10000;
        public const ushort TX_DAYS_MIN = 1;
        public const ushort TX_DAYS_RMAX = 365;
        public const ushort TX_DAYS_RMIN = 60;
        public const string TX_DAYS_WARNING = "Transmit Days warning: ARGOS transmit days out of typical range." +
                    " Too few days may limit data recovery unecessarily." +
                    " Too many days can cause high ultimate transmit charges.";
        public const bool TX_SENSOR_DEFAULT = false;
        public const bool TX_SUMMARY_DEFAULT = true;
        /// <summary>
        /// Repeat period in seconds, held in ATXrep. The check methods warn on any value other than
        /// 45, not only on values outside TX_REP_RMIN to TX_REP_RMAX.
        /// </summary>
        public const ushort TX_REP_DEFAULT = 45;
        public const ushort TX_REP_MAX = 120;
        public const ushort TX_REP_MIN = 2;
        public const ushort TX_REP_RMAX = 120;
        public const ushort TX_REP_RMIN = 45;
        public const string TX_REP_WARNING = "ARGOS transmit repeat period out of normal range. Please set as assigned by Service ARGOS to your program, typically 45 sec.";
        /// <summary>
        /// Transmit current in mA, held in ModConfig.AVTXd. UpdateExperimentalOptions replaces
        /// anything above TX_CURRENT_MAX with the default, but the check methods warn outside 300
        /// to 400, so an entry of 250 is accepted yet raises a warning.
        /// </summary>
        public const ushort TX_CURRENT_DEFAULT = 300;
        public const ushort TX_CURRENT_MAX = 1000;
        public const ushort TX_CURRENT_MIN = 200;
        public const ushort TX_CURRENT_RMAX = 400;
        public const ushort TX_CURRENT_RMIN = 300;
        public const string TX_CURRENT_WARNING = "Transmit current out of typical range." +
                    " Currents of more than 400mA can provide better protection against adverse circumstances, but tags should be individually tested." +
                    " Currents of 200-250mA can maximize number of messages or position fixes, but elevate the risk of signal loss is signal degradation occurs.";
        public const bool SSD_VERTICAL_DEFAULT = false;
        public const bool SSD_DEPTH_DEFAULT = false;
        public const bool SSD_RF_DEFAULT = false;
        /// <summary>
        /// Constant depth release days. checkConfigPSATwithRT warns outside 3 to 30, while
        /// checkConfigRTTrack warns only when the value is 0, which saveConfig labels as disabled.
        /// </summary>
        public const ushort CDR_DAYS_DEFAULT = 10;
        public const ushort CDR_DAYS_MAX = 1000;
        public const ushort CDR_DAYS_MIN = 1;
        public const ushort CDR_DAYS_RMAX = 30;
        public const ushort CDR_DAYS_RMIN = 3;
        public const string CDR_DAYS_WARNING = "Constant depth release days out of typical range." +
                    " Too few days may cause tag to pop-off from a live animal;" +
                    " too many days may cause a tag without battery to loose power and never pop.";
        /// <summary>
        /// Priority transmit loop count. Both check methods warn outside 5 to 10, so the default of
        /// 7 passes.
        /// </summary>
        public const ushort PT_LOOPS_DEFAULT = 7;
        public const ushort PT_LOOPS_MAX = 100;
        public const ushort PT_LOOPS_MIN = 1;
        public const ushort PT_LOOPS_RMAX = 10;
        public const ushort PT_LOOPS_RMIN = 5;
        public const string PT_LOOPS_WARNING = "Check your priority transmit loop count." +
                " Reception of ARGOS messages is probabalistic depending on satellite in view." +
                "  Assuming satellite availability 20% of the time, 5 loops will cause about 67% of priority packets to be delivered and ten loops 89%." +
                "  High loop counts may have a diminishing return, while low loop counts may not provide sufficient data delivery.";
        /// <summary>
        /// Priority transmit days. Both check methods warn below 3 or above 21, so the default of 3
        /// sits on the lower edge and passes.
        /// </summary>
        public const ushort PT_DAYS_DEFAULT = 3;
        public const ushort PT_DAYS_MAX = 100;
        public const ushort PT_DAYS_MIN = 1;
        public const ushort PT_DAYS_RMIN = 3;
        public const ushort PT_DAYS_RMAX = 21;
        public const string PT_DAYS_WARNING = "Check your priority transmit days." +
                        " Too few days may cause loss of priority data (daily summaries and histograms) if transmit conditions on those days are poor." +
                        " Too many days may prevent non-priority data (sensor readings) from being transmitted before the tag becomes fouled or a battery depeleted." +
                        " Generally use 3-5 days.";
        /// <summary>
        /// Bit masks within HighResAccelControl. saveConfig tests each one with a mask-and-compare
        /// to print the enabled and storing flags.
        /// </summary>
        public const byte HRA_ON = 0x01;
        public const byte HRA_STORE = 0x02;
        public const bool HRA_ON_DEFAULT = false;

        #endregion BASIC CONFIGURATION

        #region BIT FIELD CONSTANTS

        /// <summary>
        /// Bits of the TxMode byte. DataTxModeToByte ORs in one bit per true DataTXMode flag and
        /// getTxMode tests them back, so adding a flag means changing DataTXMode and both methods
        /// together. Example: archival, daily summary and archival acquisition give 0x01 | 0x02 |
        /// 0x20 = 0x23.
        /// </summary>
        public const byte TX_ARCHIVAL = 0x01;
        public const byte TX_DAILY = 0x02;
        public const byte TX_SENSOR = 0x04;
        public const byte TX_HIST_DEPTH = 0x08;
        public const byte TX_HIST_ACTIVITY = 0x10;
        public const byte TX_ARCHIVAL_ACQ = 0x20;
        public const byte TX_RT_POSDPT_ONLY = 0x40;
        public const byte TX_HRA_GSTAT = 0x80;

        /// <summary>
        /// Bits of ModConfig.SurfaceDetect. The Argos update handlers reset it to 0 and OR in one
        /// bit per ticked box, so vertical plus depth gives 0x05. Any nonzero value triggers the
        /// transmit-condition warning in both check methods.
        /// </summary>
        public const byte SURF_DET_VERT = 0x01;
        public const byte SURF_DET_RF = 0x02;
        public const byte SURF_DET_DEPTH = 0x04;

        /// <summary>
        /// Fallback transmit power and start voltage used by UpdateExperimentalOptions. 3550 is
        /// also the top of the 3200 to 3550 range that method accepts for both voltages.
        /// </summary>
        public const UInt16 ATXPWR = 255;
        public const UInt16 ATXS = 3550;

        public const bool ATR_DEFAULT = true;
        public const bool POS_DEFAULT = true;
        #endregion BIT FIELD CONSTANTS

        public Log log;

        #region EVENTS

        /// <summary>
        /// The three events are raised together at the end of setOptions, after tagConfig and
        /// validConfigFlag are set, so handlers see the new tag values.
        /// </summary>
        public event EventHandler ArgosSettingsChanged;
        /// <summary>
        /// Traces the call site and then invokes any attached handlers with this Mod as sender.
        /// With no handler it only traces; the other two raisers below work the same way.
        /// </summary>
        protected virtual void OnArgosSettingsChanged(EventArgs e)
        {
            Logging.TraceCurrentCallsite();
            if (ArgosSettingsChanged != null)
            {
                ArgosSettingsChanged(this, e);
            }
        }

        public event EventHandler HistogramSettingsChanged;
        protected virtual void OnHistogramSettingsChanged(EventArgs e)
        {
            Logging.TraceCurrentCallsite();
            if (HistogramSettingsChanged != null)
            {
                HistogramSettingsChanged(this, e);
            }
        }

        public event EventHandler ModConfigChanged;
        protected virtual void OnModConfigChanged(EventArgs e)
        {
            Logging.TraceCurrentCallsite();
            if (ModConfigChanged != null)
            {
                ModConfigChanged(this, e);
            }
        }


        #endregion EVENTS

        private delegate void UpdateTagData(object sender, EventArgs e);
        private UpdateTagData UpdateHandler;

        /// <summary>
        /// Registers the fields and packet decoders this model supports and seeds both configs with
        /// placeholder values that the first read replaces.
        /// </summary>
        public Mod()
        {
            // The order of this list matches the indices setOptions reads from its data array:
            // MODEL is data[0], UID data[3], AID data[17] and HRA_COMP data[29]. Keep both in step
            // if a field is added or moved.
            SupportedData = new DataField[]
            {
                            DataField.MODEL,
                            DataField.REV,
                            DataField.FIRMWARE,
                            DataField.UID,
                            DataField.SRATE,
                            DataField.LOGSIZE,
                            DataField.LOGTOTAL,
                            DataField.DPSIZE,
                            DataField.SPSIZE,
                            DataField.CLOCK,
                            DataField.MST,
                            DataField.RT,
                            DataField.DTM,
                            DataField.HD,
                            DataField.HST,
                            DataField.HS,
                            DataField.ADDC,
                            DataField.AID,
                            DataField.ATXPWR,
                            DataField.AVTXS,
                            DataField.AVTXE,
                            DataField.AVTXD,
                            DataField.ATXREP,
                            DataField.SDET,
                            DataField.CDR_DAYS,
                            DataField.CESR,
                            DataField.PT_LOOPS,
                            DataField.PT_DAYS,
                            DataField.HRA_CTL,
                            DataField.HRA_COMP
            };

            SupportedPackets = new Packet[]
            {
                new Undefined(),
				new ModDaily(),
				new ModSN2(),
				new Hst_Depth(),
				new ModEng(),
				new ArgosPosDepth(),
                new Accel3AxisTS(),
                new AccelGforceTS(),
                new AccelMeanStdTS(),
                new ArgosPosDepth2(),
                new ArgosPosMag(),
                new ModEn3()
            };
            
            // The two configs are separate objects; doReadConfig gives userConfig a copy of what
            // was read.
            tagConfig = new ModConfig();
            userConfig = new ModConfig();

            //setup sat tag config
            basicConfig.LogTotal = 0;
            basicConfig.DailyPacketSize = 0;
            basicConfig.ExpectedPacketCount = 0;
            basicConfig.Clock = 0;
            basicConfig.ClockOffset = 0;
            ID = Default_ID;
            basicConfig.IDFactorySet = basicConfigUser.IDFactorySet = ID.ToString();
            basicConfig.UID = basicConfigUser.UID = 0;
            basicConfig.Srate = basicConfigUser.Srate = 0;
            basicConfig.HWRev = basicConfigUser.HWRev = 0;
            basicConfig.SWRev = basicConfigUser.SWRev = 0;
            // Mission start is now and mission end is seven days ahead, both as UTC seconds since
            // Packet.start. setOptions applies the same seven-day end when the tag reports a
            // mission end of 1000 or less.
            tagConfig.MissionStart = userConfig.MissionStart = (Int64)(DateTime.Now.ToUniversalTime().Subtract(Packet.start).TotalSeconds);
            tagConfig.MissionEnd = userConfig.MissionEnd = (Int64)(DateTime.Now.AddDays(7).ToUniversalTime().Subtract(Packet.start).TotalSeconds);
            tagConfig.HistDuration = userConfig.HistDuration = 0;
            tagConfig.Argos_ID = userConfig.Argos_ID = "0";
            // 60 transmit days equals TX_DAYS_RMIN, which the check methods accept without a
            // warning. The Argos ID "0" above does raise the no-ID warning until an ID is chosen.
            tagConfig.TXDays = userConfig.TXDays = 60;
            // Turbo download is marked unsupported and disabled for this model, with text format,
            // one packet per transmission and a baud rate of 0.
            Turbo.Supported = false;
            Turbo.Enabled = false;
            Turbo.DataFormat = TurboModeDataFormat.Text;
            Turbo.PacketsPerTx = 1;
            Turbo.BaudRate = 0;
        }


        /// <summary>
        /// Plain field bag. Assigning one ModConfig to another shares the same object; Copy makes a
        /// separate one.
        /// </summary>
        public class ModConfig //Note: contains all config data, which may or not be changed all at once depending on protocol support
        {
            //**WARNING** make copy if new complex data types are added!

            //STUFF THAT UPDATES NORMALLY
            public MissionTypes MissionType; 
            /// <summary>
            /// TxMode is the raw byte exchanged with the tag, and TXMode holds the same bits as
            /// named flags. The update handlers edit TXMode and recompute TxMode with
            /// DataTxModeToByte. setOptions goes the other way through getTxMode.
            /// </summary>
            public Byte TxMode;
            /// <summary>
            /// This is a field and not a property, which lets callers assign
            /// userConfig.TXMode.TxDaily in place. As a property, those member assignments on a
            /// struct would not compile.
            /// </summary>
            public DataTXMode TXMode;
            public int TXDays;
            /// <summary>
            /// Kept as a string. "0" stands for no ID chosen (list index 0) and triggers a warning
            /// in both check methods. setOptions stores the value read back in upper case.
            /// </summary>
            public String Argos_ID;
            /// <summary>
            /// Seconds since Packet.start (UTC), sent as MST. 0 is what saveConfig prints as On the
            /// Shelf.
            /// </summary>
            public Int64 MissionStart;
            /// <summary>
            /// Seconds since Packet.start (UTC), sent as RT. saveConfig prints it as the release
            /// date only when the archival bit is set.
            /// </summary>
            public Int64 MissionEnd;

            /// <summary>
            /// Sent through cmd_SetProtected as ATXPWR. UpdateExperimentalOptions falls back to 255
            /// when the text is not a byte.
            /// </summary>
            public byte TXPower;

            //SHARED CONFIG
            public int AVTXs;  //these values are ushorts in the SatTag interface.  Can't change that without breaking compatibility or adding one to sattag config
            public int AVTXe;  //these values are ushorts in the SatTag interface.  Can't change that without breaking compatibility or adding one to sattag config
            /// <summary>
            /// Sent as AVTXD and compared against the TX_CURRENT bounds. saveConfig labels it as
            /// the transmit current in mA.
            /// </summary>
            public UInt16 AVTXd;
            /// <summary>
            /// Repeat period in seconds, sent as ATXREP; see TX_REP_DEFAULT.
            /// </summary>
            public UInt16 ATXrep;

            //Surface Detection
            public UInt16 SurfaceDetect;

            //Constant Depth Release
            public UInt16 CDRDays;

            //CESR
            public UInt16 CESR;

            //Priority Transmission
            public UInt16 PT_Loops;
            public UInt16 PT_Days;

            //options split from TXMode
            public int HistDuration;
            /// <summary>
            /// HistStartTime and HistDuration are whole seconds. UpdateHistogramConfig builds each
            /// as s + 60·m + 3600·h, so 06:30:00 is 23400.
            /// </summary>
            public int HistStartTime;
            /// <summary>
            /// True when histogram times are local rather than UTC. It is sent as HS "1" or "0" and
            /// read back from data[15], where 1 means local.
            /// </summary>
            public bool HistLocalTime;

            //High Res Accel Control
            public Byte HighResAccelControl;
            /// <summary>
            /// HighResAccelControl carries the HRA_ON and HRA_STORE bits sent as HRA_CTL. The ==
            /// operator compares HighResAccelOn instead of that byte.
            /// </summary>
            public bool HighResAccelOn;
            /// <summary>
            /// Sent as HRA_COMP and printed unchanged in the config log.
            /// </summary>
            public UInt16 HighResAccelCompression;


            /// <summary>
            /// Value comparison used by verifyConfig. The same reference or both null gives true,
            /// and exactly one null gives false. Otherwise only the fields listed below count, so
            /// differences in fields such as SurfaceDetect, CDRDays, CESR, PT_Loops, PT_Days,
            /// ATXrep, AVTXd or HighResAccelControl still leave two configs equal.
            /// </summary>
            public static bool operator ==(ModConfig a, ModConfig b)
            {
                // ReferenceEquals and the object casts in the null test keep these checks from
                // calling this operator again and recursing.
                if (Object.ReferenceEquals(a, b))
                {
                    return true;
                }

                // If one is null, but not both, return false.
                if (((object)a == null) || ((object)b == null))
                {
                    return false;
                }

                // Argos_ID uses string ==, which is ordinal and case-sensitive. setOptions
                // upper-cases the ID it reads, so userConfig must hold the ID in upper case for a
                // write to verify.
                return a.Argos_ID == b.Argos_ID &&
                    a.HistDuration == b.HistDuration &&
                    a.HistLocalTime == b.HistLocalTime &&
                    a.HistStartTime == b.HistStartTime &&
                    a.MissionEnd == b.MissionEnd &&
                    a.MissionStart == b.MissionStart &&
                    a.TXDays == b.TXDays &&
                    a.TxMode == b.TxMode &&
                    a.TXPower == b.TXPower &&
                    a.AVTXs == b.AVTXs &&
                    a.AVTXe == b.AVTXe && 
                    a.HighResAccelOn == b.HighResAccelOn &&
                    a.HighResAccelCompression == b.HighResAccelCompression;
            }

            public static bool operator !=(ModConfig a, ModConfig b)
            {
                return !(a == b);
            }

            /// <summary>
            /// MemberwiseClone copies every field. TXMode is a struct, so it is copied by value,
            /// and strings are immutable, which is why a shallow copy gives an independent config
            /// for the current fields.
            /// </summary>
            public ModConfig Copy() { return (ModConfig)MemberwiseClone(); }
        }
        //CONFIG STATES
        public ModConfig userConfig;  //user selected options
        /// <summary>
        /// Filled by setOptions from the tag and read by getTxMode and saveConfig. doWriteConfig
        /// sends userConfig instead.
        /// </summary>
        public ModConfig tagConfig;  //tag readback

        /// <summary>
        /// Reads UID and the sample interval from the BasicTagConfig sender into basicConfigUser.
        /// Any box that does not parse counts as 0. Example: 1 h, 2 min, 5 s gives 3600 + 120 + 5 =
        /// 3725 seconds.
        /// </summary>
        public override void UpdateBasicConfig(object sender, EventArgs e)
        {
            Logging.TraceCurrentCallsite();
            int sh = 0;
            int sm = 0;
            int ss = 0;
            BasicTagConfig b = (BasicTagConfig)sender;

            basicConfigUser.UID = 0;
            basicConfigUser.Srate = 0;
            int.TryParse(b.UID.Text, out basicConfigUser.UID);
            int.TryParse(b.SrateHours.Text, out sh);
            int.TryParse(b.SrateMins.Text, out sm);
            int.TryParse(b.SrateSeconds.Text, out ss);
            basicConfigUser.Srate = sh * 3600 + sm * 60 + ss;
        }
        /// <summary>
        /// Reads histogram start and duration from the HistogramTab into userConfig. Each box is
        /// parsed as Int16 and counts as 0 when empty or invalid. The multiplications run in int,
        /// so large hour values do not wrap at the Int16 limit.
        /// </summary>
        public void UpdateHistogramConfig(object sender, EventArgs e)
        {
            HistogramTab b = (HistogramTab)sender;
            
            // start time
            Int16 s;
            Int16.TryParse(b.startTextS.Text, out s);
            Int16 m;
            Int16.TryParse(b.startTextM.Text, out m);
            Int16 h;
            Int16.TryParse(b.startTextH.Text, out h);

            //duration
            Int16 ds;
            Int16.TryParse(b.durationTextS.Text, out ds);
            Int16 dm;
            Int16.TryParse(b.durationTextM.Text, out dm);
            Int16 dh;
            Int16.TryParse(b.durationTextH.Text, out dh);

            // Example: 06:30:00 gives 0 + 30·60 + 6·3600 = 23400 seconds. Nothing here limits the
            // total to one day; HIST_START_MAX and HIST_DURATION_MAX describe that bound as
            // TimeSpans.
            userConfig.HistStartTime = s + (m * 60) + (h * 3600);
            userConfig.HistDuration = ds + (dm * 60) + (dh * 3600);
            userConfig.HistLocalTime = (Boolean)(b.localRadio.IsChecked);
        }
        /// <summary>
        /// Handler for the Geo2 mission tab. The checked radio decides which TXMode flags change,
        /// and then TxMode and the Argos ID are updated for every branch. When no radio is checked,
        /// only TxMode and the Argos ID change.
        /// </summary>
        public void UpdateArgosConfigGeo2(object sender, EventArgs e)
        {
            MissionSettingsTab m = (MissionSettingsTab)sender;
            DateTime end_d;
            if (m.ShelfMissionRadio.IsChecked.Value == true)  //STOP MISSION (ON THE SHELF)
            {
                // 0x21 is TX_ARCHIVAL | TX_ARCHIVAL_ACQ. A MissionStart of 0 is what saveConfig
                // reports as "On the Shelf". TxMode is recomputed from TXMode at the end.
                userConfig.TxMode = 0x21;
                userConfig.MissionStart = 0;
            }
            else if (m.ArchivalTrackingRadio.IsChecked.Value == true) //PSAT
            {
                // Any parse failure, any value out of range, or no end date picked
                // (SelectedDate.Value throws when null) drops into the catch. That leaves end_d at
                // DateTime.MinValue, which the test below treats as "no new end time". Example:
                // 12, 30 and 00 on a picked date give that date at 12:30:00.
                try
                {
                    uint seconds = uint.Parse(m.Text_seconds.Text);
                    if (seconds >= 60)
                        throw new InvalidOperationException();
                    uint minutes = uint.Parse(m.Text_minutes.Text);
                    if (minutes >= 60)
                        throw new InvalidOperationException();

                    uint hours = uint.Parse(m.Text_hours.Text);
                    if (hours >= 24)
                        throw new InvalidOperationException();

                    end_d = new DateTime(m.MissionEndCalendar.SelectedDate.Value.Year, m.MissionEndCalendar.SelectedDate.Value.Month, m.MissionEndCalendar.SelectedDate.Value.Day);
                    end_d = end_d.Add(new TimeSpan((int)hours, (int)minutes, (int)seconds));
                }
                catch (Exception)
                {
                    end_d = new DateTime();
                }
                // Start uses the picked calendar date alone; the hour, minute and second boxes
                // apply only to the end time.
                if (m.MissionStartCalendar.SelectedDate != null)
                    userConfig.MissionStart = (Int64)(((DateTime)(m.MissionStartCalendar.SelectedDate)).Subtract(Packet.start).TotalSeconds);
                // A time that did not parse (end_d DateTime.MinValue) keeps the earlier
                // MissionEnd, as the other fields keep their last valid value.
                if (m.MissionEndCalendar.SelectedDate != null && end_d != DateTime.MinValue)
                {
                    userConfig.MissionEnd = (Int64)end_d.Subtract(Packet.start).TotalSeconds;
                }
                // SurfaceDetect is rebuilt from the three boxes only in this PSAT branch. The
                // shelf and Archival PTT branches keep whatever value it held before.
                userConfig.SurfaceDetect = 0;
                if ((Boolean)(m.SSD_VerticalCheck.IsChecked))
                    userConfig.SurfaceDetect |= SURF_DET_VERT;
                if ((Boolean)(m.SSD_RFCheck.IsChecked))
                    userConfig.SurfaceDetect |= SURF_DET_RF;
                if ((Boolean)(m.SSD_DepthCheck.IsChecked))
                    userConfig.SurfaceDetect |= SURF_DET_DEPTH;
                // PSAT with RT turns on the daily summary, archival acquisition and archival mode,
                // and turns off position-only and the activity histogram. TxHistDepth and TxSensor
                // are left unchanged.
                userConfig.TXMode.TXPosOnly = false;
                userConfig.TXMode.TxDaily = true;
                userConfig.TXMode.TxArchivalAcq = true; 
                userConfig.TXMode.Archival = true;
                userConfig.TXMode.TxHistActivity = false;
            }
            else if (m.ArchivalRadio.IsChecked.Value == true)//Archival PTT
            {
                // Archival PTT clears both archival flags and the activity histogram. Geo2RTMode
                // then picks the real-time content: 0 neither daily nor position-only, 1 daily
                // summaries, 2 position and depth only. Any other index leaves those two flags
                // unchanged.
                userConfig.TXMode.TxArchivalAcq = false;
                userConfig.TXMode.Archival = false;
                userConfig.TXMode.TxHistActivity = false;
                switch (m.Geo2RTMode.SelectedIndex)
                {
                    case 0:
                        userConfig.TXMode.TxDaily = false;
                        userConfig.TXMode.TXPosOnly = false;
                        break;
                    case 1:
                        userConfig.TXMode.TxDaily = true;
                        userConfig.TXMode.TXPosOnly = false;
                        break;
                    case 2:
                        userConfig.TXMode.TxDaily = false;
                        userConfig.TXMode.TXPosOnly = true;
                        break;
                }
            }
            // For the shelf case, the result depends on whatever TXMode flags were last set,
            // because that branch does not change them.
            userConfig.TxMode = DataTxModeToByte(userConfig.TXMode);
            // List index 0 stands for no ID and is stored as "0"; any other item's content becomes
            // the ID. With nothing selected, the previous ID stays.
            if (m.ArgosIDList.SelectedItem != null)                
                if (m.ArgosIDList.SelectedIndex==0)
                    userConfig.Argos_ID = "0";
                else
                    userConfig.Argos_ID = ((((ComboBoxItem)(m.ArgosIDList.SelectedItem)).Content)).ToString();

        }


        /// <summary>
        /// Handler for the standard mission tab. It maps the mission radios to the two archival
        /// flags, copies the transmit check boxes into TXMode, rebuilds TxMode and SurfaceDetect,
        /// and updates the mission times and Argos ID.
        /// </summary>
        public void UpdateArgosConfig(object sender, EventArgs e)
        {
            LogManager.GetCurrentClassLogger().Trace("Updating Argos Config");
            /*STOP MISSION(ON THE SHELF): Clear mission start mission end time,
             *                          then set ArgosTransmitMode = 0x00 to stop argos transmissions
             * 
             * ARCHIVAL RADIO: Include Time On Animal selectors in GUI that don't exist for self powered tags, and 
             *                  set mission start to current time.  Set ArgosTransmitMode = 0x01 to enable.
             *      
             * ARCHIVAL RADIO + TRACKING: Include Time On Animal selectors in GUI that don't exist for self powered tags, and 
             *                  set mission start to current time.  set ArgosTransmitMode = 0x03 to enable.
             */
            MissionSettingsTab u = (MissionSettingsTab)sender;
            DateTime end_d;
            // Same end-time parse as in UpdateArgosConfigGeo2: a bad or out-of-range hour, minute
            // or second, or no end date, leaves end_d at DateTime.MinValue.
            try
            {
                uint seconds = uint.Parse(u.Text_seconds.Text);
                if (seconds >= 60)
                    throw new InvalidOperationException();
                uint minutes = uint.Parse(u.Text_minutes.Text);
                if (minutes >= 60)
                    throw new InvalidOperationException();

                uint hours = uint.Parse(u.Text_hours.Text);
                if (hours >= 24)
                    throw new InvalidOperationException();

                end_d = new DateTime(u.MissionEndCalendar.SelectedDate.Value.Year, u.MissionEndCalendar.SelectedDate.Value.Month, u.MissionEndCalendar.SelectedDate.Value.Day);
                end_d = end_d.Add(new TimeSpan((int)hours, (int)minutes, (int)seconds));
            }
            catch (Exception)
            {
                end_d = new DateTime();
            }
            // Radio to flags: archival with tracking sets both, archival sets only Archival,
            // current sets only TxArchivalAcq, and anything else, including the shelf radio,
            // clears both. Example: archival with tracking plus the summary box gives 0x01 | 0x20
            // | 0x02 = 0x23 before the other boxes add their bits.
            if (u.ArchivalTrackingRadio.IsChecked.Value)
            {
                userConfig.TXMode.TxArchivalAcq = true;
                userConfig.TXMode.Archival = true;
            }
            else if (u.ArchivalRadio.IsChecked.Value)
            {
                userConfig.TXMode.TxArchivalAcq = false;
                userConfig.TXMode.Archival = true;
            }
            else if (u.CurrentRadio.IsChecked.Value) //Sattag
            {
                userConfig.TXMode.TxArchivalAcq = true;
                userConfig.TXMode.Archival = false;
            }
            else
            {
                userConfig.TXMode.Archival = false;
                userConfig.TXMode.TxArchivalAcq = false;
            }
                
            // The activity histogram is always cleared and the other flags follow their boxes.
            // TxHraGstat is not touched here, but it still goes into the byte.
            userConfig.TXMode.TxDaily = u.TX_SummaryCheck.IsChecked.Value;
            userConfig.TXMode.TxHistActivity = false;
            userConfig.TXMode.TxHistDepth = u.TX_DepthHistCheck.IsChecked.Value;
            userConfig.TXMode.TxSensor = u.TX_SensorCheck.IsChecked.Value;
            userConfig.TXMode.TXPosOnly = u.TX_PosOnlyCheck.IsChecked.Value;
            userConfig.TxMode = DataTxModeToByte(userConfig.TXMode);
            // Starting from zero on each call means unticked boxes clear their bits; all three
            // ticked gives 0x07.
            userConfig.SurfaceDetect = 0;
            if ((Boolean)(u.SSD_VerticalCheck.IsChecked))
                userConfig.SurfaceDetect |= SURF_DET_VERT;
            if ((Boolean)(u.SSD_RFCheck.IsChecked))
                userConfig.SurfaceDetect |= SURF_DET_RF;
            if ((Boolean)(u.SSD_DepthCheck.IsChecked))
                userConfig.SurfaceDetect |= SURF_DET_DEPTH;
            // The shelf radio forces MissionStart to 0. Otherwise a picked start date replaces it,
            // and with no pick the old start stays.
            if ((Boolean)(u.ShelfMissionRadio.IsChecked))
            {
                userConfig.MissionStart = 0;
            }
            else if (u.MissionStartCalendar.SelectedDate != null)
            {
                userConfig.MissionStart = (Int64)(((DateTime)(u.MissionStartCalendar.SelectedDate)).Subtract(Packet.start).TotalSeconds);
            }
            // End time is only stored when a date was picked and its time parsed. Otherwise the
            // earlier MissionEnd is kept.
            if (u.MissionEndCalendar.SelectedDate != null && end_d != DateTime.MinValue)
                userConfig.MissionEnd = (Int64)end_d.Subtract(Packet.start).TotalSeconds;
            // Same Argos ID rule as the Geo2 handler: index 0 stores "0", and no selection keeps
            // the old ID.
            if (u.ArgosIDList.SelectedItem != null)
                if (u.ArgosIDList.SelectedIndex == 0)
                    userConfig.Argos_ID = "0";
                else
                    userConfig.Argos_ID = ((((ComboBoxItem)(u.ArgosIDList.SelectedItem)).Content)).ToString();
        }


        /// <summary>
        /// Reads the advanced tab into TXPower, the start and stop voltages and AVTXd. Values that
        /// do not parse or that fall outside the accepted ranges are replaced with defaults.
        /// </summary>
        public void UpdateExperimentalOptions(object sender, EventArgs e)
        {
            // Defaults are set before TryParse. A failed Byte or Int32 parse still writes 0, which
            // the range checks below then replace for the voltages; a failed TXPower parse takes
            // ATXPWR back.
            userConfig.TXPower = (byte)ATXPWR;
            userConfig.AVTXs = ATXS;
            userConfig.AVTXe = 3300;
            AdvancedSettingsTab a = sender as AdvancedSettingsTab;
            if (!Byte.TryParse(a.TxPowerTxt.Text, out userConfig.TXPower))
                userConfig.TXPower = (byte)ATXPWR;
            Int32.TryParse(a.TxStartVTxt.Text, out userConfig.AVTXs);
            Int32.TryParse(a.TxEndVTxt.Text, out userConfig.AVTXe);
            UInt16.TryParse(a.AVTXDText.Text, out userConfig.AVTXd);
            // Both voltages must lie between 3200 and 3550 inclusive. A stop entry of 3100 becomes
            // 3300, and a start entry of 3600 becomes 3550.
            if (userConfig.AVTXe < 3200 || userConfig.AVTXe > 3550)
            {
                userConfig.AVTXe = 3300;
            }
            if (userConfig.AVTXs < 3200 || userConfig.AVTXs > 3550)
            {
                userConfig.AVTXs = ATXS;
            }
            // A current above TX_CURRENT_MAX (1000) reverts to 300. A failed parse leaves 0, which
            // passes here and is later flagged by the check methods as below 300.
            if (userConfig.AVTXd < 0 || userConfig.AVTXd > TX_CURRENT_MAX)
            {
                userConfig.AVTXd = TX_CURRENT_DEFAULT;
            }
        }

        /// <summary>
        /// Decodes tagConfig.TxMode, the byte read from the tag, into flags; userConfig is not
        /// consulted. Example: 0x23 gives Archival, TxDaily and TxArchivalAcq true and the rest
        /// false.
        /// </summary>
        public DataTXMode getTxMode()
        {
            return new DataTXMode
            {
                Archival = ((tagConfig.TxMode & TX_ARCHIVAL) == TX_ARCHIVAL),
                TxDaily = ((tagConfig.TxMode & TX_DAILY) == TX_DAILY),
                TxHistActivity = ((tagConfig.TxMode & TX_HIST_ACTIVITY) == TX_HIST_ACTIVITY),
                TxHistDepth = ((tagConfig.TxMode & TX_HIST_DEPTH) == TX_HIST_DEPTH),
                TxSensor = ((tagConfig.TxMode & TX_SENSOR) == TX_SENSOR),
                TxArchivalAcq = ((tagConfig.TxMode & TX_ARCHIVAL_ACQ) == TX_ARCHIVAL_ACQ),
                TXPosOnly = ((tagConfig.TxMode & TX_RT_POSDPT_ONLY) == TX_RT_POSDPT_ONLY),
                TxHraGstat = ((tagConfig.TxMode & TX_HRA_GSTAT) == TX_HRA_GSTAT)
            };
        }
        /// <summary>
        /// Inverse of getTxMode for any DataTXMode: each true flag adds its bit, so all eight true
        /// give 0xFF and all false give 0x00.
        /// </summary>
        public static byte DataTxModeToByte(DataTXMode t)
        {
            Logging.TraceCurrentCallsite();
            Byte b = 0x00;
            if (t.Archival)
                b |= Mod.TX_ARCHIVAL;
            if (t.TxDaily == true)
                b |= Mod.TX_DAILY;
            if (t.TxSensor == true)
                b |= Mod.TX_SENSOR;
            if (t.TxHistDepth == true)
                b |= Mod.TX_HIST_DEPTH;
            if (t.TxHistActivity == true)
                b |= Mod.TX_HIST_ACTIVITY;  
            if (t.TxArchivalAcq == true)
                b |= Mod.TX_ARCHIVAL_ACQ;
            if(t.TXPosOnly == true)
                b |= Mod.TX_RT_POSDPT_ONLY;
            if (t.TxHraGstat == true)
                b |= Mod.TX_HRA_GSTAT;
            return b;
        }
        
        /// <summary>
        /// Histogram bounds as TimeSpans. ModConfig keeps the same quantities as whole seconds, so
        /// the 6:00:00 default is 21600 and the 12:00:00 duration default is 43200.
        /// </summary>
        public static TimeSpan HIST_START_DEFAULT = new TimeSpan(6, 0, 0); //6:00:00 = 6am
        public static TimeSpan HIST_START_MIN = new TimeSpan(0, 0, 0);
        public static TimeSpan HIST_START_MAX = new TimeSpan(23, 59, 59);
        public static TimeSpan HIST_DURATION_DEFAULT = new TimeSpan(12, 0, 0);
        public static TimeSpan HIST_DURATION_MIN = new TimeSpan(0, 1, 0);
        public static TimeSpan HIST_DURATION_MAX = new TimeSpan(23, 59, 59);

        /// <summary>
        /// One bool per TxMode bit. As a struct it is copied on assignment and by ModConfig.Copy,
        /// so changing a copy never changes userConfig or tagConfig.
        /// </summary>
        public struct DataTXMode
        {
            private bool _archival;
            public bool Archival
            {
                get { return _archival; }
                set { _archival = value; }
            }
            /// <summary>
            /// TxArchivalAcq is stored in the field named _tracker.
            /// </summary>
            private bool _tracker;
            public bool TxArchivalAcq
            {
                get { return _tracker; }
                set { _tracker = value; }
            }
            public bool TxDaily;
            public bool TxSensor;
            public bool TxHistDepth;
            public bool TxHistActivity;
            public bool TXPosOnly;
            public bool TxHraGstat;
        }
        /// <summary>
        /// checkConfig picks its warning set from userConfig.MissionType, and doWriteConfig resets
        /// the mission start to now for RealTimeTracking.
        /// </summary>
        public enum MissionTypes
        {
            Unknown,
            RealTimeTracking,
            PSATWithRT,
            Shelf
        };



        /// <summary>
        /// Parses one read-back row into basicConfig and tagConfig. Each numeric field uses
        /// TryParse and ANDs its result into succeeded, so one bad value marks the whole config
        /// invalid. The other fields are still stored, and a failed field is left at 0.
        /// </summary>
        public override void setOptions(string[] data)
        {
            Logging.TraceCurrentCallsite();
            Boolean succeeded = true;
            double st;

            // st is the PC's current time in UTC seconds since Packet.start, used below for
            // ClockOffset.
            DateTime n = DateTime.Now;
            n = n.ToUniversalTime();
            st = n.Subtract(Packet.start).TotalSeconds;

            // Scratch config that only receives data[15], the histogram time-zone value. It is
            // parsed as a byte and turned into HistLocalTime below.
            ModConfig dummyTagConfig = new ModConfig();

            // data needs at least 30 entries. Every index except 17 is read outside the try, so a
            // shorter array throws instead of clearing succeeded.
            Model = data[0];
            succeeded &= double.TryParse(data[1], out basicConfig.HWRev);
            succeeded &= Int32.TryParse(data[2], out basicConfig.SWRev);
            // Only SWRev is mirrored into basicConfigUser here; the other basic values stay as the
            // user set them.
            basicConfigUser.SWRev = basicConfig.SWRev;
            succeeded &= Int32.TryParse(data[3], out basicConfig.UID);
            succeeded &= Int32.TryParse(data[4], out basicConfig.Srate);
            succeeded &= Int32.TryParse(data[5], out basicConfig.ExpectedPacketCount);
            succeeded &= Int32.TryParse(data[6], out basicConfig.LogTotal);
            succeeded &= Int32.TryParse(data[7], out basicConfig.DailyPacketSize);
            succeeded &= Int32.TryParse(data[8], out basicConfig.SensorPacketSize);
            succeeded &= Int64.TryParse(data[9], out basicConfig.Clock);
            succeeded &= Int64.TryParse(data[10], out tagConfig.MissionStart);
            succeeded &= Int64.TryParse(data[11], out tagConfig.MissionEnd);
            // The mode arrives as one byte in data[12] and is decoded into TXMode further down via
            // getTxMode.
            succeeded &= Byte.TryParse(data[12], out tagConfig.TxMode);
            succeeded &= Int32.TryParse(data[13], out tagConfig.HistDuration);
            succeeded &= Int32.TryParse(data[14], out tagConfig.HistStartTime);
            succeeded &= Byte.TryParse(data[15], out dummyTagConfig.TxMode);
            succeeded &= Int32.TryParse(data[16], out tagConfig.TXDays);
            succeeded &= Byte.TryParse(data[18], out tagConfig.TXPower);
            succeeded &= Int32.TryParse(data[19], out tagConfig.AVTXs);
            succeeded &= Int32.TryParse(data[20], out tagConfig.AVTXe);
            succeeded &= UInt16.TryParse(data[21], out tagConfig.AVTXd);
            succeeded &= UInt16.TryParse(data[22], out tagConfig.ATXrep);
            succeeded &= UInt16.TryParse(data[23], out tagConfig.SurfaceDetect);
            succeeded &= UInt16.TryParse(data[24], out tagConfig.CDRDays);
            succeeded &= UInt16.TryParse(data[25], out tagConfig.CESR);
            succeeded &= UInt16.TryParse(data[26], out tagConfig.PT_Loops);
            succeeded &= UInt16.TryParse(data[27], out tagConfig.PT_Days);
            succeeded &= Byte.TryParse(data[28], out tagConfig.HighResAccelControl);
            succeeded &= UInt16.TryParse(data[29], out tagConfig.HighResAccelCompression);
            // The Argos ID is upper-cased. A null entry throws inside the try and only clears
            // succeeded.
            try
            {
                tagConfig.Argos_ID = data[17].ToUpper();
            }
            catch
            {
                succeeded = false;
            }

            // Any end at or below 1000 seconds after Packet.start counts as unset. Both configs
            // then get now plus seven days, matching the constructor.
            if (tagConfig.MissionEnd <= 1000) //if mission end was zero we need to set a mission end value 7 days from now
            {
                tagConfig.MissionEnd = userConfig.MissionEnd = (Int64)((DateTime.Now.AddDays(7).ToUniversalTime().Subtract(Packet.start).TotalSeconds));
            }
            // 1 selects local time. Any other value, including 0 from a failed parse, selects UTC.
            if (dummyTagConfig.TxMode == 0x01)
                tagConfig.HistLocalTime = true;
            else
                tagConfig.HistLocalTime = false;
            // Must run after TxMode is parsed, because getTxMode reads tagConfig.TxMode.
            tagConfig.TXMode = getTxMode();
            // Positive when the tag clock is ahead of the PC. A tag at 1000100 against st 1000000
            // gives +100, which saveConfig prints truncated to whole seconds.
            basicConfig.ClockOffset = basicConfig.Clock - st;
            // validConfigFlag is set before the events fire, so handlers see whether every field
            // parsed.
            validConfigFlag = succeeded;
            
            OnModConfigChanged(new EventArgs()); //this just calls the event handler if non-null
            OnBasicDataChanged(new EventArgs());
            OnBasicSettingsChanged(new EventArgs());
            OnArgosSettingsChanged(new EventArgs());
            OnHistogramSettingsChanged(new EventArgs());

        }

        //This writes "what we want the tag to be doing"
        public override void doWriteConfig(DockControl dock)
        {
            // Each field is sent with 3 retries and a maxReadDelay of 3000. The first failure
            // clears validConfigFlag and returns, so later fields keep their old values on the tag
            // and no verifying read happens. UID, sample rate and clock come from basicConfigUser
            // and the PC clock, not from userConfig.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.UID, basicConfigUser.UID.ToString()), retries:3, maxReadDelay: 3000)) //write UID to tag
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.SRATE, basicConfigUser.Srate.ToString()), retries:3, maxReadDelay: 3000)) //write sample rate to tag
            { validConfigFlag = false; return; }
            // The clock is set to the PC's current UTC seconds since Packet.start, truncated to
            // int.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.CLOCK, ((int)(DateTime.Now.ToUniversalTime().Subtract(Packet.start).TotalSeconds)).ToString()),retries:3, maxReadDelay: 3000)) //write user clock to tag
            { validConfigFlag = false; return; }
            // Done before MST is sent, so the tag receives the same start that tagConfig and
            // userConfig now hold. Other mission types send the chosen start unchanged.
            if (userConfig.MissionType == MissionTypes.RealTimeTracking)  
            {   //set the mission start to the current time
                tagConfig.MissionStart = userConfig.MissionStart = (Int64)(DateTime.Now.ToUniversalTime().Subtract(Packet.start).TotalSeconds);
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.MST, userConfig.MissionStart.ToString()), retries:3, maxReadDelay: 3000)) 
                                                                                                            //write user mission start to tag
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.RT, userConfig.MissionEnd.ToString()), retries:3, maxReadDelay: 3000))
                                                                                            //write user mission end to tag
            { validConfigFlag = false; return; }
            // The byte is rebuilt from TXMode at this point, so userConfig.TxMode itself is never
            // sent.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.DTM, DataTxModeToByte(userConfig.TXMode).ToString()), retries:3, maxReadDelay: 3000))
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.HD, userConfig.HistDuration.ToString()), retries:3, maxReadDelay: 3000))
            { validConfigFlag = false; return; }//write user's histogram duration to tag
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.HST, userConfig.HistStartTime.ToString()), retries:3, maxReadDelay: 3000))
            { validConfigFlag = false; return; }

            // The ID is sent as stored, for example "0" when no ID was picked in the list.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.AID, userConfig.Argos_ID), retries:3, maxReadDelay: 3000)) 
            { validConfigFlag = false; return; }

            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.ADDC, userConfig.TXDays.ToString()), retries:3, maxReadDelay: 3000)) //write user transmit days to tag
            { validConfigFlag = false; return; }
            //experimental bits
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.ATXPWR, userConfig.TXPower.ToString()), retries:3, maxReadDelay: 3000)) //write user TX Power tag
            { validConfigFlag = false; return; }
            // The experimental block that begins with TX power uses cmd_SetProtected; HS is the
            // only later field sent with cmd_Set.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.AVTXS, userConfig.AVTXs.ToString()), retries:3, maxReadDelay: 3000)) //write user TX Start voltage to tag
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.AVTXE, userConfig.AVTXe.ToString()),retries:3, maxReadDelay: 3000)) //write user TX stop voltage to tag
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.SDET, userConfig.SurfaceDetect.ToString()),retries:3, maxReadDelay: 3000)) //write user TX surface detect flags
            { validConfigFlag = false; return; }
            if (userConfig.HistLocalTime)
            {
                if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.HS, "1"), retries:3, maxReadDelay: 3000))  //tell tag to use local times for histogram
                { validConfigFlag = false; return; }
            }
            else if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.HS, "0"), retries:3, maxReadDelay: 3000))  //tell tag to use UTC times for histogram
                { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.AVTXD, userConfig.AVTXd.ToString()), retries:3, maxReadDelay: 3000)) //set archival transmit duration
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.ATXREP, userConfig.ATXrep.ToString()), retries:3, maxReadDelay: 3000)) //set transmit delay
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.CDR_DAYS, userConfig.CDRDays.ToString()), retries:3, maxReadDelay: 3000)) //set constant pressure release days
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.CESR, userConfig.CESR.ToString()), retries:3, maxReadDelay: 3000)) //set capacitor & battery equivalent series resistance 
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.PT_LOOPS, userConfig.PT_Loops.ToString()), retries:3, maxReadDelay: 3000)) //set priority transmit loops
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.PT_DAYS, userConfig.PT_Days.ToString()), retries:3, maxReadDelay: 3000)) //set priority transmit days
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.HRA_COMP, userConfig.HighResAccelCompression.ToString()), retries: 3, maxReadDelay: 3000)) //set high res accel compression
            { validConfigFlag = false; return; }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(this.ID.ToString(), DataField.HRA_CTL, userConfig.HighResAccelControl.ToString()), retries: 3, maxReadDelay: 3000)) //set high res accel control
            { validConfigFlag = false; return; }

           // Setting verifyingConfig before the read tells doReadConfig to leave userConfig alone.
           // verifyConfig can then compare what was sent with what the tag reports back.
           dock.verifyingConfig = true;
           dock.doReadConfig();
            }


        /// <summary>
        /// Runs the warning dialog for the chosen mission type. Shelf, Unknown and any other value
        /// pass without a dialog, and false means the user answered No.
        /// </summary>
        public override bool checkConfig()
        {
            switch (userConfig.MissionType)
            {
                case MissionTypes.PSATWithRT:
                    return checkConfigPSATwithRT();
                case MissionTypes.RealTimeTracking:
                    return checkConfigRTTrack();
                case MissionTypes.Shelf:
                    return true;
                case MissionTypes.Unknown:
                    return true;
            }
            return true;
        }
        
        /// <summary>
        /// Collects one line per suspicious setting into w and shows them in a Yes/No box only if
        /// at least one check fired. No returns false; Yes, or no warnings at all, returns true.
        /// Start and end are rebuilt from seconds since Packet.start.
        /// </summary>
        public bool checkConfigPSATwithRT()
        {
            DateTime start = Packet.start.AddSeconds(userConfig.MissionStart);
            DateTime end = Packet.start.AddSeconds(userConfig.MissionEnd);
            // Two spans: end minus start, and end minus the PC's current time. Example: a start
            // today and an end 20 days out give about 20 days for both, which trips the
            // under-30-day check when an archival flag is on.
            TimeSpan activationPeriod = new TimeSpan(end.Ticks - start.Ticks);
            TimeSpan activationPeriodFromNow = new TimeSpan(end.Ticks - DateTime.Now.Ticks);
            bool shouldWarn = false;
            String w = "";
            if (basicConfigUser.Srate >0 && basicConfig.Srate < 240)
            {
                shouldWarn = true;
                w += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. This is normally only used for short tests. (warning threshold: >0)\r\n";
            }
            if (basicConfigUser.Srate >= 240 && basicConfigUser.Srate < 3600 && userConfig.TXMode.TxSensor)
            {
                shouldWarn = true;
                w += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. \r\n";
            }
            if (userConfig.Argos_ID == "0")
            {
                shouldWarn = true;
                w += "# Argos ID set to \"0\"\r\n";
            }
            if (userConfig.TXDays < TX_DAYS_RMIN || userConfig.TXDays > TX_DAYS_RMAX)
            {
                shouldWarn = true;
                w += "# Transmit Days warning: ARGOS transmit days out of typical range."+
                    " Too few days may limit data recovery unecessarily." +
                    " Too many days can cause high ultimate transmit charges.\r\n";
            }
            // Short missions warn only when an archival flag is set, while the over-365-day check
            // below applies to every TXMode.
            if (activationPeriod.TotalDays < 30 || activationPeriodFromNow.TotalDays < 30)
            {
                if (userConfig.TXMode.Archival || userConfig.TXMode.TxArchivalAcq)
                {
                    shouldWarn = true;
                    w += "# Time on animal is set to less than one month (warning threshold: <1 month).\r\n";
                }
            }
            if (activationPeriod.TotalDays > 365 || activationPeriodFromNow.TotalDays > 365)
            {
                shouldWarn = true;
                w += "# Time on animal is specified as more than one year.\r\n";
            }
            if (userConfig.MissionStart > userConfig.MissionEnd)
            {
                if (userConfig.TXMode.Archival || userConfig.TXMode.TxArchivalAcq)
                {
                    shouldWarn = true;
                    w += "# Mission start date is after mission end date.\r\n";
                }
            }
            // Warns whenever start is later than DateTime.Today, which is midnight at the start of
            // the current day, and shows the start date.
            if (start > DateTime.Today)
            {
                shouldWarn = true;
                w += "# Mission set to start on: " + start.ToShortDateString() + ".\r\n";
            }

            if (userConfig.AVTXd < TX_CURRENT_RMIN || userConfig.AVTXd > TX_CURRENT_RMAX)
            {
                shouldWarn = true;
                w += "# Transmit current out of typical range."+
                    " Currents of more than 400mA can provide better protection against adverse circumstances, but tags should be individually tested." +
                    " Currents of 200-250mA can maximize number of messages or position fixes, but elevate the risk of signal loss is signal degradation occurs.\r\n";
            }
            // Any repeat period other than 45 warns, even one inside TX_REP_RMIN to TX_REP_RMAX.
            if (userConfig.ATXrep != TX_REP_DEFAULT)
            {
                shouldWarn = true;
                w += "# ARGOS transmit repeat period out of normal range. Please set as assigned by Service ARGOS to your program, typically 45 sec.\r\n";
            }
            if(userConfig.SurfaceDetect != 0)
            {
                shouldWarn = true; 
                w += "# Transmit condition(s) have been enabled. Default is no condition set, appropriate for transmissions while detached from the animal.\r\n";
            }
            if(userConfig.CDRDays < CDR_DAYS_RMIN || userConfig.CDRDays > CDR_DAYS_RMAX)
            {
                shouldWarn = true;
                w += "# Constant depth release days out of typical range." +
                    " Too few days may cause tag to pop-off from a live animal;" +
                    " too many days may cause a tag without battery to loose power and never pop.\r\n";
            }
            if (userConfig.PT_Days < PT_DAYS_RMIN || userConfig.PT_Days > PT_DAYS_RMAX)
            {
                shouldWarn = true;
                w += "# Check your priority transmit days." +
                        " Too few days may cause loss of priority data (daily summaries and histograms) if transmit conditions on those days are poor." +
                        " Too many days may prevent non-priority data (sensor readings) from being transmitted before the tag becomes fouled or a battery depeleted." +
                        " Generally use 3-5 days.\r\n";
            }
            if (userConfig.PT_Loops < PT_LOOPS_RMIN || userConfig.PT_Loops > PT_LOOPS_RMAX)
            {
                shouldWarn = true;
                w += "# Check your priority transmit loop count." +
                        " Reception of ARGOS messages is probabalistic depending on satellite in view." +
                        "  Assuming satellite availability 20% of the time, 5 loops will cause about 67% of priority packets to be delivered and ten loops 89%." +
                        "  High loop counts may have a diminishing return, while low loop counts may not provide sufficient data delivery.\r\n";
            }
            // The closing question is always appended but only shown when shouldWarn is set.
            w += "\r\nThis dialog is provided to help ensure your mission success by having you double check values that could cause your mission to be too short etc.\r\n\r\nAre you ok with these settings as they are?";
            if (shouldWarn)
            {
                if (MessageBox.Show(w, "Config value verification", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same dialog pattern as checkConfigPSATwithRT, for real-time tracking. It has a
        /// sensor-rate note that names Argos load, warns on a CDRDays of 0 instead of checking a 3
        /// to 30 day range, and has no mission date checks.
        /// </summary>
        public bool checkConfigRTTrack()
        {
            DateTime start = Packet.start.AddSeconds(userConfig.MissionStart);
            DateTime end = Packet.start.AddSeconds(userConfig.MissionEnd);
            TimeSpan activationPeriod = new TimeSpan(end.Ticks - start.Ticks);
            TimeSpan activationPeriodFromNow = new TimeSpan(end.Ticks - DateTime.Now.Ticks);
            bool shouldWarn = false;
            String w = "";
            if (basicConfigUser.Srate > 0 && basicConfig.Srate < 240)
            {
                shouldWarn = true;
                w += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. This is normally only used for short tests. (warning threshold: >0)\r\n";
            }
            if (basicConfigUser.Srate >= 240 && basicConfigUser.Srate < 3600 && userConfig.TXMode.TxSensor)
            {
                shouldWarn = true;
                w += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. Transmitting raw sensor packets can overload your argos data link\r\n";
            }
            if (userConfig.Argos_ID == "0")
            {
                shouldWarn = true;
                w += "# Argos ID set to \"0\"\r\n";
            }
            if (userConfig.TXDays < TX_DAYS_RMIN || userConfig.TXDays > TX_DAYS_RMAX)
            {
                shouldWarn = true;
                w += "# Transmit Days warning: ARGOS transmit days out of typical range." +
                    " Too few days may limit data recovery unecessarily." +
                    " Too many days can cause high ultimate transmit charges.\r\n";
            }
            if (userConfig.AVTXd < TX_CURRENT_RMIN || userConfig.AVTXd > TX_CURRENT_RMAX)
            {
                shouldWarn = true;
                w += "# Transmit current out of typical range." +
                    " Currents of more than 400mA can provide better protection against adverse circumstances, but tags should be individually tested." +
                    " Currents of 200-250mA can maximize number of messages or position fixes, but elevate the risk of signal loss is signal degradation occurs.\r\n";
            }
            if (userConfig.ATXrep != TX_REP_DEFAULT)
            {
                shouldWarn = true;
                w += "# ARGOS transmit repeat period out of normal range. Please set as assigned by Service ARGOS to your program, typically 45 sec.\r\n";
            }
            if (userConfig.SurfaceDetect != 0)
            {
                shouldWarn = true;
                w += "# Transmit condition(s) have been enabled. Default is no condition set, appropriate for transmissions while detached from the animal.\r\n";
            }
            if (userConfig.PT_Days < PT_DAYS_RMIN || userConfig.PT_Days > PT_DAYS_RMAX)
            {
                shouldWarn = true;
                w += "# Check your priority transmit days." +
                        " Too few days may cause loss of priority data (daily summaries and histograms) if transmit conditions on those days are poor." +
                        " Too many days may prevent non-priority data (sensor readings) from being transmitted before the tag becomes fouled or a battery depeleted." +
                        " Generally use 3-5 days.\r\n";
            }
            // Only 0 warns here; any nonzero release day count passes for this mission type.
            if (userConfig.CDRDays == 0)
            {
                shouldWarn = true;
                w += "# Constant Depth Release is switched OFF." +
                        "  Tag shedding or dead animal will not be detected and tag will not trigger the release or transmit archived data until the programmed release date\r\n";
            }
            if (userConfig.PT_Loops < PT_LOOPS_RMIN || userConfig.PT_Loops > PT_LOOPS_RMAX)
            {
                shouldWarn = true;
                w += "# Check your priority transmit loop count." +
                        " Reception of ARGOS messages is probabalistic depending on satellite in view." +
                        "  Assuming satellite availability 20% of the time, 5 loops will cause about 67% of priority packets to be delivered and ten loops 89%." +
                        "  High loop counts may have a diminishing return, while low loop counts may not provide sufficient data delivery.\r\n";
            }
            // This note is appended without setting shouldWarn, so it only appears when another
            // check already opens the dialog. It is added when the read-back sample interval is
            // over 240 or exactly 0.
            if (userConfig.TXMode.TxHistDepth)
            {
                if (basicConfig.Srate > 240 || basicConfig.Srate == 0)
                {
                    w += "# Sensor sampling rate is faster than the best energy efficieny point of 4-minutes.  Please verify the battery and solar power budget to assure it supports your mission\r\n";
                }
            }
            w += "\r\nThis dialog is provided to help ensure your mission success by having you double check values that could cause your mission to be too short etc.\r\n\r\nAre you ok with these settings as they are?";
            if (shouldWarn)
            {
                if (MessageBox.Show(w, "Config value verification", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// After a read that does not verify a write, userConfig is a copy of tagConfig, and the UI
        /// edits that copy.
        /// </summary>
        public override void doReadConfig(DockControl dock, BackgroundWorker worker, DoWorkEventArgs e)
        {
            base.doReadConfig(dock,worker,e);
            if (!dock.verifyingConfig) // as basicConfigUser: a copy, so verifyConfig compares the user's values with the read-back
                userConfig = tagConfig.Copy();
        }


        /// <summary>
        /// The base check runs first and short-circuits. The config part uses ModConfig ==, so only
        /// the fields that operator lists are verified.
        /// </summary>
        public override bool verifyConfig(DockControl dock)
        {
            return (base.verifyConfig(dock) && userConfig == tagConfig);
        }

        /// <summary>
        /// Appends a readable block describing tagConfig and basicConfig to
        /// Logs\TagConfigs\&lt;ID&gt;_&lt;UID&gt;.txt beside the running assembly. It returns false
        /// only when the folder or file cannot be opened, after showing a message box.
        /// </summary>
        public override bool saveConfig()
        {
            // Uses getTxMode, so the log reflects the byte read from the tag and not the user's
            // edits.
            DataTXMode tx = getTxMode();
            DateTime utcTimeEnd, utcTimeStart;
            utcTimeEnd = new DateTime(Packet.start.Ticks).AddSeconds(tagConfig.MissionEnd);
            utcTimeStart = new DateTime(Packet.start.Ticks).AddSeconds(tagConfig.MissionStart);
            //computed/friendly internal values
            int hs, hm, hh;

            /////////////////////CONVERT//////////////////////////
            // Histogram start
            hs = hm = hh = 0;
            int HistStart = tagConfig.HistStartTime; //.totalseconds
            if (HistStart > 0)
            {
                hm = tagConfig.HistStartTime % 3600 / 60;
                hh = tagConfig.HistStartTime / 3600;
                HistStart -= hh * 3600;
                HistStart -= hm * 60;
                if (HistStart > 0)
                    hs = HistStart;
            }
            //Sampling Rate
            int sm = 0,
                sh = 0,
                sss = 0,
                temp = basicConfig.Srate; //sampling rate = totalseconds
            // Splits the sampling interval into hours, minutes and seconds. 3725 s gives sh = 1,
            // sm = 2 and sss = 5, printed unpadded as 1:2:5, and 0 prints 0:0:0.
            if (temp > 0)
            {
                sm = basicConfig.Srate % 3600 / 60;
                sh = basicConfig.Srate / 3600;
                temp -= sh * 3600;
                temp -= sm * 60;
                if (temp > 0)
                    sss = temp;
            }
            /////////////////////////////////////////////////////

            //Log/Tag Status:
            StreamWriter log_file;
            try
            {
                String cfg_folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Logs\TagConfigs\";
                if (!Directory.Exists(cfg_folder))
                    Directory.CreateDirectory(cfg_folder);
                // Opened in append mode, so each save adds a new block. The ID and UID from the
                // last read form the file name.
                log_file = new StreamWriter(cfg_folder + ID + "_" + basicConfig.UID + ".txt", true); //append
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Failed to save config log");
                return false;
            }
            String output = "";
            output += "Northwind Oceanics SeaTag Configuration Log File\r\n\r\n";
            output += "Log from SeaLib version:" + GetType().Assembly.GetName().Version.ToString() + "\r\n";
            // en-US formatting keeps this timestamp in one format whatever the PC's culture; the
            // other dates use the current culture.
            output += "Tag configured on(UTC): " + DateTime.UtcNow.ToString(CultureInfo.CreateSpecificCulture("en-US")) + "\r\n";
            output += "Tag Serial number: " + ID.ToString() + "\r\n";
            output += "Tag User Identification number: " + basicConfig.UID.ToString() + "\r\n";
            output += "Tag Model: " + Model + "\r\n";
            output += "Tag clock (UTC): " + Packet.start.AddSeconds(basicConfig.Clock).ToString() + "\r\n";
            output += "Tag clock offset from PC clock (in seconds): " + (int)basicConfig.ClockOffset + "\r\n";
            output += "Tag HW version: " + basicConfig.HWRev + "\r\n";
            output += "Tag SW version: ";
            // SWRev holds the version times 100, with the minor part padded to two digits: 105
            // prints 1.05 and 1234 prints 12.34.
            output += (basicConfig.SWRev / 100).ToString() + ".";
            if (basicConfig.SWRev % 100 < 10)
                output += "0" + (basicConfig.SWRev % 100);
            else
                output += (basicConfig.SWRev % 100);
            output += "\r\n";
            output += "Sampling rate(hh:mm:ss): " + sh + ":" + sm + ":" + sss + "\r\n";
            output += "Mission start date(UTC): " + utcTimeStart.ToString() + "\r\n";
            // The release date is printed only when the archival bit is set; otherwise an empty
            // line takes its place.
            if (tx.Archival == true)
                output += "Release date(UTC): " + utcTimeEnd.ToString() + "\r\n";
            else
                output += "\r\n";
            output += "Argos ID: " + tagConfig.Argos_ID + "\r\n";
            output += "Argos mission mode: ";
            // Start 0 is reported as shelf first. Otherwise the archival bit decides between PSAT
            // with RT and RT tracking.
            if (tagConfig.MissionStart == 0)
                output += "On the Shelf\r\n";
            else if (tx.Archival == true)
                output += "PSAT With RT Tracking\r\n";
            else
                output += "RT Tracking\r\n";
            output += "Argos transmit daily summary: " + tx.TxDaily + "\r\n";
            output += "Argos transmit depth histogram: " + tx.TxHistDepth + "\r\n";
            output += "Argos transmit sensor data: " + tx.TxSensor + "\r\n";
            output += "Argos transmit position only on animal: " + tx.TXPosOnly + "\r\n";
            output += "Argos transmit days: " + tagConfig.TXDays + "\r\n";
            output += "Argos transmit power: " + tagConfig.TXPower + "\r\n";
            output += "Argos transmit start voltage (mv): " + tagConfig.AVTXs + "\r\n";
            output += "Argos transmit stop voltage (mv): " + tagConfig.AVTXe + "\r\n";
            output += "Argos transmit current(mA): " + tagConfig.AVTXd + "\r\n";
            output += "Argos transmit delay(s): " + tagConfig.ATXrep + "\r\n";
            output += "Transmit when tag is vertical: " + ((tagConfig.SurfaceDetect & Mod.SURF_DET_VERT) == Mod.SURF_DET_VERT).ToString() + "\r\n";
            output += "Transmit using depth limit: " + ((tagConfig.SurfaceDetect & Mod.SURF_DET_DEPTH) == Mod.SURF_DET_DEPTH).ToString() + "\r\n";
            output += "Transmit using RF surface detection: " + ((tagConfig.SurfaceDetect & Mod.SURF_DET_RF) == Mod.SURF_DET_RF).ToString() + "\r\n";
            output += "Constant depth release days (0 for disabled): " + tagConfig.CDRDays + "\r\n";
            output += "Histogram timeframe(local/UTC): ";
            if (tagConfig.HistLocalTime == true)
                output += "Local\r\n";
            else
                output += "UTC\r\n";
            // Histogram start
            hs = hm = hh = 0;
            // Histogram start is recomputed from tagConfig just before printing: 23400 s prints
            // 6:30:0.
            HistStart = tagConfig.HistStartTime;
            if (HistStart > 0)
            {
                hm = tagConfig.HistStartTime % 3600 / 60;
                hh = tagConfig.HistStartTime / 3600;
                HistStart -= 3600 * hh;
                HistStart -= 60 * hm;
                if (HistStart > 0)
                    hs = HistStart;
            }
            output += "Histogram start time: " + hh + ":" + hm + ":" + hs + "\r\n";
            // Histogram duration
            hs = hm = hh = 0;
            // Duration uses the same split: 43200 s prints 12:0:0, and 0 prints 0:0:0.
            HistStart = tagConfig.HistDuration;
            if (HistStart > 0)
            {
                hm = tagConfig.HistDuration % 3600 / 60;
                hh = tagConfig.HistDuration / 3600;
                HistStart -= 3600 * hh;
                HistStart -= 60 * hm;
                if (HistStart > 0)
                    hs = HistStart;
            }
            output += "Histogram duration(hh:mm:ss): " + hh + ":" + hm + ":" + hs + "\r\n";
            output += "Log usage(packets): " + basicConfig.ExpectedPacketCount + "\r\n";
            output += "Log capacity(packets): " + basicConfig.LogTotal + "\r\n";
            output += "CESR(capacitor and battery equivalent series resistance in mOhm): " + tagConfig.CESR + "\r\n";
            output += "Battery type: ";
            // The battery name is chosen from userConfig.CESR, while the line above prints
            // tagConfig.CESR. Only four values have a name; any other leaves the label without a
            // line break, so the PT_Loops text follows on the same line.
            switch(userConfig.CESR)
            {
                case 400:
                    output += "No Battery\r\n";
                    break;
                case 200:
                    output += "ST-MRPC buffer battery\r\n";
                    break;
                case 395:
                    output += "ST-MRPS small lithium\r\n";
                    break;
                case 389:
                    output += "ST-MRPL large lithium\r\n";
                    break;
            }
            output += "PT_Loops (priority transmission): " + tagConfig.PT_Loops + "\r\n";
            output += "PT_Days (priority transmission): " + tagConfig.PT_Days + "\r\n";
            output += "High-res acceleration compression: " + tagConfig.HighResAccelCompression + "\r\n";
            // The enabled and storing lines decode HighResAccelControl with HRA_ON and HRA_STORE.
            // The statistics line comes from the TX_HRA_GSTAT bit through tagConfig.TXMode.
            output += "High-res acceleration enabled: " + ((tagConfig.HighResAccelControl & HRA_ON) == HRA_ON).ToString() + "\r\n";
            output += "High-res acceleration storing: " + ((tagConfig.HighResAccelControl & HRA_STORE) == HRA_STORE).ToString() + "\r\n";
            output += "High-res acceleration statistics argos transmission: " + tagConfig.TXMode.TxHraGstat.ToString() + "\r\n";
            output += "------------------------------------------------------------------------------\r\n\r\n";
            // The whole block goes out in one Write before the file is closed, so each successful
            // save appends one complete entry.
            log_file.Write(output);
            log_file.Close();

            return true;
        }

        

        /// <summary>
        /// Release test: sets archival mode, a start one day in the past, the clock and a release
        /// time ten minutes ahead, then puts the dock to sleep. Handshake results are not checked.
        /// </summary>
        public override void doReleaseTestW(object sender, DoWorkEventArgs e)
        {
            // Uses the shared dock controller from IOConnections rather than a dock passed in.
            DockControl dock = IOConnections.dockController;
            userConfig.TXMode.Archival = true;
            userConfig.TXMode.TxArchivalAcq = false;
            // 24 hours before now, as UTC seconds since Packet.start, so the start is already past
            // when the values are sent.
            userConfig.MissionStart = (Int64)((DateTime.Now - new TimeSpan(1,0,0,0)).ToUniversalTime().Subtract(Packet.start).TotalSeconds);
            // The mode byte is Archival (0x01) plus whatever other TXMode flags userConfig already
            // holds. The changes to userConfig stay in place after the test.
            dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.DTM, DataTxModeToByte(userConfig.TXMode).ToString()), 3, 3000);
            dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.MST, userConfig.MissionStart.ToString()), 3, 3000);
            dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.CLOCK, ((int)(DateTime.Now.ToUniversalTime().Subtract(Packet.start).TotalSeconds)).ToString()), 3, 3000);
            // Release time is the current UTC seconds plus 600, ten minutes after the clock value
            // sent just before it.
            dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.RT, (((int)(DateTime.Now.ToUniversalTime().Subtract(Packet.start).TotalSeconds))+600).ToString()), 3, 3000);
            dock.opState = DockControl.OperationState.Sleep;
            //PSAT Transmission testing using Archival Argos test mode (0x1) with Time On Animal spec set to past.
        }
    }
}
