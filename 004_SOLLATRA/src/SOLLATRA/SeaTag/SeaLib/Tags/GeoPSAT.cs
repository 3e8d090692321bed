/*
 * Drives one model of sea tag through its configuration life cycle: it parses the tag's reported
 * settings, writes the user's settings back through a dock, checks them for doubtful values and
 * logs them to a text file. It also runs the erase command. setOptions fills basicConfig and
 * tagConfig from a string array and raises change events for listeners. The checks in checkConfig
 * read userConfig and basicConfigUser, and so does doWriteConfig, which sends them field by field
 * and ends by asking the dock to read the configuration back with verifyingConfig set. saveConfig
 * and doEraseW append to the same per-tag file, named from ID and UID, in a Logs\TagConfigs folder
 * beside the running assembly.
 */
using SOLLATRA.SeaTag.SeaLib.Docks;
using static SOLLATRA.SeaTag.SeaLib.Docks.Protocol;
using System;
using System.Windows;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// Tag model built on Mod. It works on inherited state (basicConfig, basicConfigUser,
    /// tagConfig, userConfig, validConfigFlag) and overrides the read, write, check, save and erase
    /// hooks.
    /// </summary>
    public class GeoPSAT : Mod
    {
        /// <summary>
        /// Replaces the lists set by the base constructor with this model's data fields and packet
        /// decoders, then creates new config objects for the tag-side and user-side settings.
        /// </summary>
        public GeoPSAT()
            : base()
        {
            //redefine supported packets and data
            SupportedData = new DataField[] { DataField.MODEL,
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
                                                   DataField.ADDC,
                                                   DataField.AID,
                                                   DataField.ATXPWR,
                                                   DataField.AVTXS,
                                                   DataField.AVTXE,
                                                   DataField.AVTXD,
                                                   DataField.ATXREP,
                                                   DataField.SDET
                                                 };
            SupportedPackets = new Packet[] {   
                                                new Undefined(),
                                                new ArgosPosDepth(),
                                                new Geo2Daily(),
                                                new Geo2Eng(),
                                                new Geo2Sns(),
                                                new PosMag()
                                            };

            //define config for tag and user config
            tagConfig = new Mod.ModConfig();
            // tagConfig holds what setOptions parsed from the tag and userConfig holds what
            // doWriteConfig sends. They are separate instances, so an edit to one does not change
            // the other.
            userConfig = new Mod.ModConfig();
        }
        /// <summary>
        /// Expects at least 21 entries, indexed 0 to 20. A shorter array throws
        /// IndexOutOfRangeException at the first missing index. A failed TryParse clears valid but
        /// parsing goes on, and that field is left at its type's default of 0.
        /// </summary>
        public override void setOptions(string[] data)
        {
            bool valid = true;
            // Current PC time in seconds since Packet.start. It is taken before parsing so that
            // ClockOffset compares the tag clock with the moment the reply was handled.
            double unixTime = (DateTime.Now.ToUniversalTime() - Packet.start).TotalSeconds;
            Model = data[0];
            // The non-short-circuit &= keeps every TryParse running after an earlier failure, so
            // one bad field marks the whole configuration invalid without skipping the rest.
            valid &= double.TryParse(data[1], out this.basicConfig.HWRev);
            valid &= Int32.TryParse(data[2], out this.basicConfig.SWRev);
            // The user-side copy takes the tag's software revision, so both copies agree after a
            // read.
            basicConfigUser.SWRev = basicConfig.SWRev;
            valid &= Int32.TryParse(data[3], out this.basicConfig.UID);
            valid &= Int32.TryParse(data[4], out this.basicConfig.Srate);
            valid &= Int32.TryParse(data[5], out this.basicConfig.ExpectedPacketCount);
            valid &= Int32.TryParse(data[6], out this.basicConfig.LogTotal);
            valid &= Int32.TryParse(data[7], out this.basicConfig.DailyPacketSize);
            valid &= Int32.TryParse(data[8], out this.basicConfig.SensorPacketSize);
            valid &= long.TryParse(data[9], out this.basicConfig.Clock);
            valid &= long.TryParse(data[10], out this.tagConfig.MissionStart);
            valid &= long.TryParse(data[11], out this.tagConfig.MissionEnd);
            valid &= byte.TryParse(data[12], out this.tagConfig.TxMode);
            valid &= Int32.TryParse(data[13], out this.tagConfig.TXDays);
            // Index 14 is skipped here because it holds the Argos ID, which is read below as a
            // string rather than parsed.
            valid &= byte.TryParse(data[15], out this.tagConfig.TXPower);
            valid &= Int32.TryParse(data[16], out this.tagConfig.AVTXs);
            valid &= Int32.TryParse(data[17], out this.tagConfig.AVTXe);
            valid &= UInt16.TryParse(data[18], out this.tagConfig.AVTXd);
            valid &= UInt16.TryParse(data[19], out this.tagConfig.ATXrep);
            valid &= UInt16.TryParse(data[20], out this.tagConfig.SurfaceDetect);

            try
            {
                // ToUpper on a null entry throws, and the catch turns that into an invalid
                // configuration instead of an exception.
                this.tagConfig.Argos_ID = data[14].ToUpper();
            }
            catch
            {
                valid = false;
            }
            // A MissionEnd of 1000 seconds or less, including 0 from a failed parse, is treated as
            // unset. Both the tag and user ends then become now plus 7 days, counted in seconds
            // since Packet.start.
            if (this.tagConfig.MissionEnd <= 1000)
            {
                this.tagConfig.MissionEnd = this.userConfig.MissionEnd = 
                    (long)(DateTime.Now.AddDays(7.0).ToUniversalTime() - Packet.start).TotalSeconds;
            }

            // TXMode is recomputed through getTxMode only after all fields, including TxMode, have
            // been parsed.
            this.tagConfig.TXMode = this.getTxMode();
            // A positive offset means the tag clock is ahead of the PC. For example, a tag clock
            // of 1000 s against a PC time of 995 s gives an offset of 5.
            this.basicConfig.ClockOffset = this.basicConfig.Clock - unixTime;

            // The flag is set before the events fire, so handlers see the result of this parse.
            validConfigFlag = valid;

            //raise datachanged events for each of the categories sealib has
            OnModConfigChanged(new EventArgs());
            OnBasicDataChanged(new EventArgs());
            OnBasicSettingsChanged(new EventArgs());
            OnArgosSettingsChanged(new EventArgs());
            OnHistogramSettingsChanged(new EventArgs());
        }
        /// <summary>
        /// Sends UID, SRATE, CLOCK, MST, RT, DTM, AID, ADDC, SDET and ATXREP in that order, each
        /// through CmdOut_handshake with arguments 3 and 3000. The first failing step clears
        /// validConfigFlag and returns, so fields after it keep their previous values on the tag.
        /// </summary>
        public override void doWriteConfig(DockControl dock)
        {
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.UID, basicConfigUser.UID.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            // SGEO2 and SGEO2B models skip the SRATE command and keep their current sampling rate.
            if (this._Model != TagModel.SGEO2 && this._Model != TagModel.SGEO2B)                    //disallow sampling rate change for geo2s
            {
                if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.SRATE, basicConfigUser.Srate.ToString()), 3, 3000))
                {
                    validConfigFlag = false;
                    return; //Command failed
                }
            }
            // The tag clock is set to the PC's current UTC seconds since Packet.start, truncated
            // to int.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.CLOCK, ((int)(System.DateTime.Now.ToUniversalTime() - Packet.start).TotalSeconds).ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            // A real-time tracking mission starts at once: its start is stamped to now in both
            // configs before MST is sent.
            if (userConfig.MissionType == MissionTypes.RealTimeTracking)
            {
                this.tagConfig.MissionStart = this.userConfig.MissionStart
                    = (long)(System.DateTime.Now.ToUniversalTime() - Packet.start).TotalSeconds;
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.MST, userConfig.MissionStart.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.RT, userConfig.MissionEnd.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            // The structured TXMode goes to the tag as the byte produced by DataTxModeToByte.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.DTM, DataTxModeToByte(userConfig.TXMode).ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.AID, userConfig.Argos_ID), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(ID.ToString(), DataField.ADDC, userConfig.TXDays.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            // SDET and ATXREP go through cmd_SetProtected rather than cmd_Set.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(ID.ToString(), DataField.SDET, userConfig.SurfaceDetect.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_SetProtected(ID.ToString(), DataField.ATXREP, userConfig.ATXrep.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return; //Command failed
            }
            // Only reached after every command succeeds. The read-back runs with verifyingConfig
            // set.
            dock.verifyingConfig = true;
            dock.doReadConfig();
        }
        /// <summary>
        /// Only PSATWithRT and RealTimeTracking missions are checked. Every other mission type
        /// returns true, and true means the caller may go ahead.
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
                    return true; //No checking needed for shelved tags
                case MissionTypes.Unknown:
                    return true; //No checking needed when mission type unknown
                default:
                    return true; //No checking needed when mission type unknown
            }
        }
        /// <summary>
        /// Collects warnings into one message. If there are any, it shows a Yes/No dialog and
        /// returns false only when the user answers No. With no warnings it returns true without a
        /// dialog. Start and end are built from MissionStart and MissionEnd as seconds after
        /// Packet.start.
        /// </summary>
        public bool checkConfigPSATwithRT()
        {
            //Sanity checks
            DateTime start = Packet.start.AddSeconds(userConfig.MissionStart);
            DateTime end = Packet.start.AddSeconds(userConfig.MissionEnd);
            TimeSpan fromShelfToRelease = new TimeSpan(end.Ticks - start.Ticks);
            // Measured from now to the release. An end already in the past gives a negative span,
            // which trips the under-30-day check when an archival mode is set.
            TimeSpan timeOnAnimal = new TimeSpan(end.Ticks - DateTime.Now.Ticks); //Time the tag will be on the animal from now
            String message = "";
            bool ask = false;
            // A rate of 1 to 239 seconds warns. A rate of 0 does not.
            if (basicConfigUser.Srate > 0 && basicConfigUser.Srate < 240)
            {
                ask = true;
                message += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. This is normally only used for short tests. (warning threshold: >0)\r\n";
            }
            // A rate from 240 to 3599 seconds warns only when raw sensor packets are transmitted.
            if (basicConfigUser.Srate >= 240 && basicConfigUser.Srate < 3600 && userConfig.TXMode.TxSensor)
            {
                ask = true;
                message += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. Transmitting raw sensor packets can overload your argos data link\r\n";
            }
            if (userConfig.Argos_ID == "0")
            {
                ask = true;
                message += "# Argos ID set to \"0\"\r\n";
            }
            // Days outside the inherited TX_DAYS_RMIN to TX_DAYS_RMAX range warn.
            if (userConfig.TXDays < TX_DAYS_RMIN || userConfig.TXDays > TX_DAYS_RMAX)
            {
                ask = true;
                message += "# Transmit Days warning: ARGOS transmit days out of typical range. Too few days may limit data recovery unecessarily. Too many days can cause high ultimate transmit charges.\r\n";
            }
            // For example, a start today with an end in 20 days gives 20 < 30. That warns only if
            // Archival or TxArchivalAcq is set.
            if (fromShelfToRelease.TotalDays < 30 || timeOnAnimal.TotalDays < 30)
            {
                if (userConfig.TXMode.Archival || userConfig.TXMode.TxArchivalAcq)
                {
                    ask = true;
                    message += "# Time on animal is set to less than one month (warning threshold: <1 month).\r\n";
                }
            }
            // Either span longer than 365 days warns, whatever the transmit mode.
            if (fromShelfToRelease.TotalDays > 365 || timeOnAnimal.TotalDays > 365)
            {
                ask = true;
                message += "# Time on animal is specified as more than one year.\r\n";
            }
            if (userConfig.MissionStart > userConfig.MissionEnd)
            {
                if (userConfig.TXMode.Archival || userConfig.TXMode.TxArchivalAcq)
                {
                    ask = true;
                    message += "# Mission start date is after mission end date.\r\n";
                }
            }
            // Compared with DateTime.Today, which is midnight, so a start later today also
            // produces this warning.
            if (start > DateTime.Today)
            {
                ask = true;
                message += "# Mission set to start on: " + start.ToShortDateString() + ".\r\n";
            }
            if (userConfig.AVTXd < TX_CURRENT_RMIN || userConfig.AVTXd > TX_CURRENT_RMAX)
            {
                ask = true;
                message += "# Transmit current out of typical range. Currents of more than 400mA can provide better protection against adverse circumstances, but tags should be individually tested. Currents of 200-250mA can maximize number of messages or position fixes, but elevate the risk of signal loss is signal degradation occurs.\r\n";
            }
            // Any repeat value other than TX_REP_DEFAULT warns, whether higher or lower.
            if (userConfig.ATXrep != TX_REP_DEFAULT)
            {
                ask = true;
                message += "# ARGOS transmit repeat period out of normal range. Please set as assigned by Service ARGOS to your program, typically 45 sec.\r\n";
            }
            // The footer is always appended, but the message is shown only when a warning set ask.
            message += "\r\nThis dialog is provided to help ensure your mission success by having you double check values that could cause your mission to be too short etc.\r\n\r\nAre you ok with these settings as they are?";
            if (ask && MessageBox.Show(message, "Config value verification", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same checks as checkConfigPSATwithRT minus the date and duration tests, since
        /// doWriteConfig stamps real-time tracking missions to start at the moment of writing.
        /// </summary>
        public bool checkConfigRTTrack()
        {
            //Sanity checks
            String message = "";
            bool ask = false;
            if (basicConfigUser.Srate > 0 && basicConfigUser.Srate < 240)
            {
                ask = true;
                message += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. This is normally only used for short tests. (warning threshold: >0)\r\n";
            }
            if (basicConfigUser.Srate >= 240 && basicConfigUser.Srate < 3600 && userConfig.TXMode.TxSensor)
            {
                ask = true;
                message += "# Sensor sampling rate is set to " + basicConfigUser.Srate + " seconds. Transmitting raw sensor packets can overload your argos data link\r\n";
            }
            if (userConfig.Argos_ID == "0")
            {
                ask = true;
                message += "# Argos ID set to \"0\"\r\n";
            }
            if (userConfig.TXDays < TX_DAYS_RMIN || userConfig.TXDays > TX_DAYS_RMAX)
            {
                ask = true;
                message += "# Transmit Days warning: ARGOS transmit days out of typical range. Too few days may limit data recovery unecessarily. Too many days can cause high ultimate transmit charges.\r\n";
            }
            if (userConfig.AVTXd < TX_CURRENT_RMIN || userConfig.AVTXd > TX_CURRENT_RMAX)
            {
                ask = true;
                message += "# Transmit current out of typical range. Currents of more than 400mA can provide better protection against adverse circumstances, but tags should be individually tested. Currents of 200-250mA can maximize number of messages or position fixes, but elevate the risk of signal loss is signal degradation occurs.\r\n";
            }
            if (userConfig.ATXrep != TX_REP_DEFAULT)
            {
                ask = true;
                message += "# ARGOS transmit repeat period out of normal range. Please set as assigned by Service ARGOS to your program, typically 45 sec.\r\n";
            }
            message += "\r\nThis dialog is provided to help ensure your mission success by having you double check values that could cause your mission to be too short etc.\r\n\r\nAre you ok with these settings as they are?";
            if (ask && MessageBox.Show(message, "Config value verification", MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Appends one entry to the per-tag log built from basicConfig and tagConfig, the values
        /// read from the tag, not the user's edits. Returns false only when the file cannot be
        /// opened.
        /// </summary>
        public override bool saveConfig()
        {
            Mod.DataTXMode t = getTxMode();
            DateTime releaseTime = new DateTime(Packet.start.Ticks);
            releaseTime = releaseTime.AddSeconds(tagConfig.MissionEnd);
            DateTime startTime = new DateTime(Packet.start.Ticks);
            startTime = startTime.AddSeconds(tagConfig.MissionStart);
            int minutes = 0;
            int hours = 0;
            int seconds = 0;
            System.IO.StreamWriter configLog;
            // Example: an Srate of 3725 gives hours 1 and minutes (3725 % 3600) / 60 = 2. The
            // remainder is 3725 - 3600 - 120 = 5 seconds, written as "1:2:5" without zero padding.
            int t_samplingRate = basicConfig.Srate;

            if (t_samplingRate > 0)
            {
                minutes = (basicConfig.Srate % 3600) / 60;      //get minutes part of srate
                hours = basicConfig.Srate / 3600;               //get hours part of srate
                t_samplingRate = t_samplingRate - (3600 * hours);   //excise hours from model
                t_samplingRate = t_samplingRate - (60 * minutes);   //excise minutes from model
                if (t_samplingRate > 0)
                {
                    seconds = t_samplingRate;                   //whats left is seconds
                }
            }
            try
            {
                // The folder is created on first use. Opening with append true adds to any earlier
                // entries for the same ID and UID.
                String path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Logs\\TagConfigs\\";
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                configLog = new System.IO.StreamWriter(path + ID + "_" + basicConfig.UID + ".txt", true);
            }
            catch
            {
                MessageBox.Show("Failed to save config log");
                return false;
            }
            String output = "";
            output += "GardeVia Systems LLC SeaTag Configuration Log File\r\n\r\n";
            output += "Log from SeaLib version:" + GetType().Assembly.GetName().Version.ToString() + "\r\n";
            // Only this timestamp uses en-US formatting. The other dates in the entry use the
            // current culture.
            output += "Tag configured on(UTC): " + System.DateTime.UtcNow.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "\r\n";
            output += "Tag Serial number: " + ID.ToString() + "\r\n";
            output += "Tag User Identification number: " + basicConfig.UID.ToString() + "\r\n";
            output += "Tag Model: " + Model + "\r\n";
            output += "Tag clock (UTC): " + Packet.start.AddSeconds(basicConfig.Clock).ToString() + "\r\n";
            output += "Tag clock offset from PC clock (in seconds): " + (int)basicConfig.ClockOffset + "\r\n";
            output += "Tag HW version: " + basicConfig.HWRev + "\r\n";
            output += "Tag SW version: ";
            // The revision is split as major.minor with two minor digits. For example, 105 becomes
            // "1.05" and 112 becomes "1.12".
            output += (basicConfig.SWRev / 100) + ".";
            if (basicConfig.SWRev % 100 < 10)
            {
                output += "0" + (basicConfig.SWRev % 100);
            }
            else
            {
                output += (basicConfig.SWRev % 100);
            }
            output += "\r\n";
            output += "Sampling rate(hh:mm:ss): " + hours + ":" + minutes + ":" + seconds + "\r\n";
            output += "Mission start date(UTC): " + startTime.ToString() + "\r\n";
            // The release date is logged only for archival modes. Otherwise a blank line stands in
            // its place.
            if (t.Archival)
            {
                output += "Release date(UTC): " + releaseTime.ToString() + "\r\n";
            }
            else
            {
                output += "\r\n";
            }
            output += "Argos ID: " + tagConfig.Argos_ID + "\r\n";
            output += "Argos mission mode: ";
            // A MissionStart of 0 means the tag is on the shelf, whatever the transmit mode.
            if (tagConfig.MissionStart == 0)  //Tag is on shelf
            {
                output += "On the Shelf\r\n";
            }
            else
            {
                if (t.Archival)
                {
                    output += "PSAT With RT Tracking\r\n";
                }
                else
                {
                    output += "RT Tracking\r\n";
                }
            }
            output += "Argos transmit sensor data: " + t.TxSensor + "\r\n";
            output += "Argos transmit position only on animal: " + t.TXPosOnly + "\r\n";
            output += "Argos transmit days: " + tagConfig.TXDays + "\r\n";
            output += "Argos transmit power: " + tagConfig.TXPower + "\r\n";
            output += "Argos transmit start voltage (mv): " + tagConfig.AVTXs + "\r\n"; ;
            output += "Argos transmit stop voltage (mv): " + tagConfig.AVTXe + "\r\n"; ;
            output += "Argos transmit current(mA): " + tagConfig.AVTXd + "\r\n";
            output += "Argos transmit delay(s): " + tagConfig.ATXrep + "\r\n";
            // Tests the SURF_DET_RF bit of the SurfaceDetect mask, so other bits do not affect
            // this line.
            output += "Transmit using RF surface detection: " + ((tagConfig.SurfaceDetect & SURF_DET_RF) == SURF_DET_RF) + "\r\n";
            output += "Log usage(packets): " + basicConfig.ExpectedPacketCount + "\r\n";
            output += "Log capacity(packets): " + basicConfig.LogTotal + "\r\n";
            output += "------------------------------------------------------------------------------\r\n\r\n";
            configLog.Write(output);
            configLog.Close();
            return true;
        }
        /// <summary>
        /// BackgroundWorker DoWork handler. It sends commands through the shared
        /// IOConnections.dockController and its dock.tag, but names the log file from this object's
        /// ID and UID. It sends erase, waits for a reply, then asks for LOGSIZE. Success is judged
        /// only by a reported log size of 0.
        /// </summary>
        public override void doEraseW(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            DockControl dock = IOConnections.dockController;
            int remaining = -1;
            dock.CmdOut_handshake(dock.tag, dock.protocol.cmd_AD(dock.tag.ID.ToString(), DataField.E), 1, 3000);
            DateTime start = System.DateTime.Now;
            while (!dock.WaitCmd(Command.OK, 500) && ! dock.WaitCmd(Command.NO, 500) && ((DateTime.Now - start).TotalSeconds < ERASE_TIME_SECONDS));   //wait for tag to acknowledge erase, give up after 100 sec
            try
            {
                // Exceptions from the flush or the query are swallowed, so a port error shows up
                // later as a missing RT reply.
                dock.port.Flush(true, true);
                dock.CmdOut(dock.protocol.cmd_Get(dock.tag.ID.ToString(), DataField.LOGSIZE));
            }
            catch { }
            String[] parsedCMD = new String[3];
            // The reply is split on commas and field 1 is taken as the remaining log size. With no
            // reply or an unparsable field, remaining stays -1 and the failure message is shown.
            // For example, data "X,0" gives 0, which counts as success.
            if (dock.WaitCmd(SOLLATRA.SeaTag.SeaLib.Docks.Protocol.Command.RT, 3000))
            {
                char[] delimiterChars = { ',' };
                String temp = dock.LastCmdReceived.Data.Substring(dock.LastCmdReceived.Data.IndexOf(','));
                parsedCMD = dock.LastCmdReceived.Data.Split(delimiterChars);
                try 
                { 
                    remaining = Int32.Parse(parsedCMD[1]); 
                }
                catch {}
            }
            // The dock's state returns to ReadConfig whether or not the erase succeeded.
            dock.opState = DockControl.OperationState.ReadConfig;
            if (remaining == 0)
            {
                System.IO.StreamWriter configLog;
                try
                {
                    String path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Logs\\TagConfigs\\";
                    if (!System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.CreateDirectory(path);
                    }
                    configLog = new System.IO.StreamWriter(path + ID + "_" + basicConfig.UID + ".txt", true);
                }
                catch 
                {
                    // If the log file cannot be opened, the erase is still reported as successful,
                    // but no log entry is written.
                    System.Windows.Forms.MessageBox.Show("Tag successfully erased.");
                    return;
                }
                configLog.WriteLine("GardeVia Systems LLC SeaTag Configuration Log File(Erase event)");
                // This UTC timestamp uses the current culture's format, unlike the en-US one in
                // saveConfig.
                configLog.WriteLine("Tag erased on(UTC): " + System.DateTime.UtcNow.ToString());
                configLog.WriteLine("------------------------------------------------------------------------------\r\n");
                configLog.Close();
                System.Windows.Forms.MessageBox.Show("Tag successfully erased.");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Failed to erase tag.");
            }
        }
    }
}
