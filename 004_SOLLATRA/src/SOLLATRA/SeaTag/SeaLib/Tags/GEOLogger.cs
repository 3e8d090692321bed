/*
 * Keeps an XML-saved list of Argos transmitters and fills in a transmitter's tag details when a
 * tag whose Argos ID matches has been read, and defines the Geo tag type's settings, parsing and
 * write-back. ArgosConfig holds one shared ArgosConfigData instance, loads it when the class is
 * first used and saves it next to the executable. TagConfigRead copies serial, UID, transmit days
 * and mission window into the matching transmitter and raises radiosChanged. Geo turns the dock's
 * reply fields into basicConfig and sends UID, sample rate and clock back to the tag.
 */
using SOLLATRA.SeaTag.SeaLib.Docks;
using SOLLATRA.SeaTag.SeaLib.Tags.UI;
using static SOLLATRA.SeaTag.SeaLib.Docks.Protocol;
using System;
using System.IO;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// XmlSerializer writes only the public Radios field, so the event, handler and tag reference
    /// are not kept in the file.
    /// </summary>
    [Serializable()]
    [XmlRoot("Argos_Radio_List")]
    public class ArgosConfigData
    {
        public delegate void UpdatedArgosConfig(EventArgs e);
        private UpdatedArgosConfig UpdatedConfigHandler;

        public List<Transmitter> Radios;

        /// <summary>
        /// Holds the most recent sender passed to TagConfigRead.
        /// </summary>
        private Mod tag;

        #region Events
        public event EventHandler radiosChanged;

        public void On_radiosChanged(EventArgs e)
        {
                EventHandler handler = radiosChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
        }
        #endregion

        public ArgosConfigData()
        {
            Radios = new List<Transmitter>();
        }

        /// <summary>
        /// Only the first transmitter whose Hex_ID equals the tag's Argos_ID is updated. Null
        /// entries are skipped, and when nothing matches, no event is raised.
        /// </summary>
        public void TagConfigRead(Object sender, EventArgs e)
        {
            tag = sender as Mod;

            //try to match by the Argos ID
            foreach (Transmitter t in Radios)
            {
                int seaID = tag.ID;
                if (t != null)
                {
                    if (t.Hex_ID == tag.tagConfig.Argos_ID)
                    {
                            t.Tag_SN = seaID;
                            t.Tag_UID = tag.basicConfig.UID;
                            t.TX_Days = tag.tagConfig.TXDays;
                            // Mission times are seconds counted from Packet.start. For example, a
                            // MissionStart of 86400 gives one day after Packet.start, stored as a
                            // string in the current culture's format.
                            t.Start = new DateTime(Packet.start.Ticks).AddSeconds(tag.tagConfig.MissionStart).ToString();
                            t.End = new DateTime(Packet.start.Ticks).AddSeconds(tag.tagConfig.MissionEnd).ToString();
                            On_radiosChanged(EventArgs.Empty);
                            // Returning here means duplicate Hex_IDs further down the list are
                            // left untouched.
                            return;
                    }
                }
            }
        }
    }

    /// <summary> Saves Argos ID numbers as XML</summary>
    [Serializable()]
    [XmlRoot("Argos_Radio_List")]
    public static class ArgosConfig
    {
        #region Members
        public static ArgosConfigData data;
        #endregion

        #region Constructor
        /// <summary>
        /// After loading, the list holds at least one transmitter even on a first run or a failed
        /// load, so an editor bound to it has a row to show.
        /// </summary>
        static ArgosConfig()
        {
            data = new ArgosConfigData();
            Load();
            if (data.Radios.Count == 0)
            {
                data.Radios.Add(new Transmitter());
            }
        }
#endregion

        #region Load

        /// <summary> Load </summary>
        public static bool Load()
        {
            bool returnVal = true;
            string filename;
            System.IO.StreamReader tr = null;
            filename = ConfigFileName;

            // Any failure other than a missing file leaves data as it was and returns false.
            try
            {
                XmlSerializer xmlDoc = new XmlSerializer(typeof(ArgosConfigData));
                tr = new System.IO.StreamReader(filename);
                ArgosConfigData temp = (ArgosConfigData)xmlDoc.Deserialize(tr);
                tr.Close();
                // Replacing data swaps in a new instance, so radiosChanged handlers attached to
                // the previous instance stay on that instance.
                if (temp != null)
                    data = temp;
            }
            catch (System.IO.FileNotFoundException)
            {
                //Try to load from the 1.02 location
                try
                {
                    XmlSerializer xmlDoc = new XmlSerializer(typeof(ArgosConfigData));
                    // Reached only when the Settings file is missing. The older per-user file is
                    // read instead and, on success, saved straight to the Settings location so
                    // later loads find it there.
                    tr = new System.IO.StreamReader((Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SeaTag\") + "ArgosIDs.config");
                    ArgosConfigData temp = (ArgosConfigData)xmlDoc.Deserialize(tr);
                    tr.Close();
                    if (temp != null)
                    {
                        data = temp;
                        Save();
                    }
                }
                catch
                {
                    returnVal = false;
                }
            }
            catch
            {
                returnVal = false;
            }

            // Closes the reader if an exception was thrown before the Close calls inside the try
            // blocks.
            if (tr != null)
                tr.Close();

            return returnVal;

        }
        #endregion

        #region Save

        /// <summary>Save </summary>
        public static bool Save()
        {
            // As Load, returns false when the file could not be written (a read-only program
            // folder, a write error), so the caller can tell the changes were not saved.
            try
            {
                string filename = ConfigFileName;
                XmlSerializer xmlDoc = new XmlSerializer(typeof(ArgosConfigData));
                System.IO.StreamWriter tw = new System.IO.StreamWriter(filename);
                xmlDoc.Serialize(tw, ArgosConfig.data);
                tw.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion

        // Property for overall configuration filename
        private static string ConfigFileName
        {
            get
            {
                // Every read of this property creates the Settings folder beside the running
                // assembly if it is not already there.
                string loc = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Settings\";

                // Create path if it doesn't exist
                if (!System.IO.Directory.Exists(loc))
                    System.IO.Directory.CreateDirectory(loc);

                return loc + "ArgosIDs.config";
            }
        }
    }

    /// <summary>
    /// Configures which fields, options and packet types a Geo tag supports, and turns the dock's
    /// replies and the user's entries into basicConfig and basicConfigUser.
    /// </summary>
    public class Geo : Tag
    {
        public Log log;

        public Geo()
        {
            // No turbo download support
            Turbo.Supported = false;

            // Configurations
            this.SupportedData = new DataField[] { DataField.MODEL, DataField.REV, DataField.FIRMWARE, DataField.UID, DataField.SRATE, DataField.LOGSIZE, DataField.LOGTOTAL, DataField.DPSIZE, DataField.SPSIZE, DataField.CLOCK };
            // Only UID and sample rate can be set by the user. Clock is also written, but always
            // from the host time.
            this.SupportedOptions = new DataField[] { DataField.UID, DataField.SRATE };

            this.SupportedPackets = new Packet[] { new GeoDaily(), new GeoSNS() };

            // Defaults
            basicConfig.LogTotal = 0;
            basicConfig.DailyPacketSize = 0;
            basicConfig.ExpectedPacketCount = 0;
            basicConfig.Clock = 0L;
            basicConfig.ClockOffset = 0;
            // IDFactorySet is taken from the default ID.
            ID = Default_ID;

            // Set default user configuration
            basicConfig.IDFactorySet = basicConfigUser.IDFactorySet = ID.ToString();
            basicConfig.UID = basicConfigUser.UID = 0;
            basicConfig.Srate = basicConfigUser.Srate = 0;
            basicConfig.HWRev = basicConfigUser.HWRev = 0;
            basicConfig.SWRev = basicConfigUser.SWRev = 0;
        }

        // Set user config data
        public override void UpdateBasicConfig(object sender, EventArgs e)
        {
            int hours, mins, secs;
            // The sender must be the BasicTagConfig panel, or the cast throws.
            BasicTagConfig bt = (BasicTagConfig)sender;

            basicConfigUser.UID = 0;
            basicConfigUser.Srate = 0;
            hours = mins = secs = 0;

            // TryParse writes 0 when the text is not a number, so a bad entry becomes 0 rather
            // than keeping the old value.
            Int32.TryParse(bt.UID.Text, out basicConfigUser.UID);
            Int32.TryParse(bt.SrateHours.Text, out hours);
            Int32.TryParse(bt.SrateMins.Text, out mins);
            Int32.TryParse(bt.SrateSeconds.Text, out secs);
            // The sample rate is stored in seconds. For example, 1 h 30 min 15 s gives 3600 + 1800
            // + 15 = 5415.
            basicConfigUser.Srate = (3600 * hours) + (60 * mins) + secs;
        }

        /// <summary>
        /// Expects at least ten reply fields in a fixed order: model, hardware rev, firmware rev,
        /// UID, sample rate, expected packets, log total, daily packet size, sensor packet size,
        /// clock.
        /// </summary>
        public override void setOptions(string[] data)
        {
            bool fail = false;
            double tagTimeS = 0;

            DateTime tagTime;
            tagTime = DateTime.Now;
            tagTime = tagTime.ToUniversalTime();
            // Host time is taken in UTC, as seconds since Packet.start, to match the scale of the
            // tag clock.
            tagTimeS = (tagTime.Subtract(Packet.start)).TotalSeconds;

            // Store model 
            this.Model = data[0];

            // Store configurations
            fail |= !Double.TryParse(data[1], out basicConfig.HWRev);
            // Every field is still parsed after one fails. fail only records whether any of them
            // did.
            fail |= !Int32.TryParse(data[2], out basicConfig.SWRev);
            fail |= !Int32.TryParse(data[3], out basicConfig.UID);
            fail |= !Int32.TryParse(data[4], out basicConfig.Srate);
            fail |= !Int32.TryParse(data[5], out basicConfig.ExpectedPacketCount);
            fail |= !Int32.TryParse(data[6], out basicConfig.LogTotal);
            fail |= !Int32.TryParse(data[7], out basicConfig.DailyPacketSize);
            fail |= !Int32.TryParse(data[8], out basicConfig.SensorPacketSize);
            fail |= !Int64.TryParse(data[9], out basicConfig.Clock);
            // A positive offset means the tag clock is ahead. For example, a tag clock of 1000
            // against a host value of 990 gives +10 s.
            basicConfig.ClockOffset = basicConfig.Clock - tagTimeS;


            // Report validity
            validConfigFlag = !fail;

            // The change events fire only when all fields parsed, though the values and offset are
            // stored either way.
            if (validConfigFlag)
            {
                OnBasicDataChanged(new EventArgs());
                OnBasicSettingsChanged(new EventArgs());
            }
        }


        public override void doWriteConfig(DockControl dock)
        {
            // Settings are sent in the order UID, sample rate, clock. The first failed handshake
            // marks the config invalid and stops, so the remaining settings are not sent.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.UID, basicConfigUser.UID.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return;
            }

            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.SRATE, basicConfigUser.Srate.ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return;
            }

            // The clock is set to the current UTC seconds since Packet.start, truncated to an int.
            if (!dock.CmdOut_handshake(this, dock.protocol.cmd_Set(this.ID.ToString(), DataField.CLOCK, (((int)(DateTime.Now.ToUniversalTime() - Packet.start).TotalSeconds)).ToString()), 3, 3000))
            {
                validConfigFlag = false;
                return;
            }

            // Flag to wait for a response to the command just sent
            dock.verifyingConfig = true;

            // Check configuration to verify it was properly set
            dock.doReadConfig();
        }

        /// <summary>
        /// Adds nothing to the base read.
        /// </summary>
        public override void doReadConfig(DockControl sender, BackgroundWorker worker, DoWorkEventArgs e)
        {
            base.doReadConfig(sender, worker, e);
        }
    }
}
