/*
 * Decodes fixed-layout byte buffers from the tag into typed readings and writes them back out as
 * comma-separated lines, with one Packet subclass per layout. Each byte[] Parse reads fields at
 * set offsets through the inherited getters and scales them to units. It then sets CheckSumOK from
 * checkSum over the same buffer, while several parsers instead set error when a read throws. Most
 * ToString overrides write a line led by the type name, and several classes read such a line back
 * by column index through a string[] constructor or Parse. Constructors set format, and usually
 * type and description, before parsing, because some Parse methods compare byte 0 against type.
 */
using System;
using System.Globalization;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// Keeps readings mostly as raw integers: Parse scales only mag, and acceleration is divided
    /// into G only when ToString writes it.
    /// </summary>
    public class ModSNS : Packet
    {
        public uint argosTXSN;
        public uint time;
        public uint depth;
        public double temp;
        public ushort solarV;
        public ushort capV;
        public uint mag;
        public Int16 accelX;
        public Int16 accelY;
        public Int16 accelZ;
        /// <summary>
        /// Header for ToString's columns in the same order; time and depth come before the
        /// transmission number even though Parse reads the transmission number first.
        /// </summary>
        const string MODSNS_FORMAT = "SDPT_MODSNS,\"checksum OK\",\"reference date and time\",\"depth (m)\",\"temperature (deg C)\",\"argos transmission number\",\"solar panel voltage (V)\",\"capacitor voltage (V)\",\"magnetic field magnitude (nT)\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\"";

        /// <summary>
        /// Sets every reading to zero and marks the checksum as not OK, so an unparsed packet still
        /// prints a complete row.
        /// </summary>
        public ModSNS()
        {
            CheckSumOK = false;
            type = (int)Types.SDPT_MODSNS;
            argosTXSN = 0;
            time = 0;
            solarV = 0;
            capV = 0;
            temp = 0;
            mag = 0;
            accelX = 0;
            accelY = 0;
            accelZ = 0;
            depth = 0;
            format = MODSNS_FORMAT;

            
        }

        /// <summary>
        /// Same defaults as the empty constructor, then decodes; if a read fails partway, fields
        /// not yet reached keep these zeros and error is set.
        /// </summary>
        public ModSNS(byte[] str)
        {
            CheckSumOK = false;
            type = (int)Types.SDPT_MODSNS;
            argosTXSN = 0;
            time = 0;
            solarV = 0;
            capV = 0;
            temp = 0;
            mag = 0;
            accelX = 0;
            accelY = 0;
            accelZ = 0;
            depth = 0;
            format = MODSNS_FORMAT;
            Parse(str);
        }

        public void  Parse( byte[] str)
        {
           
            // Byte 0 is skipped, and fields from offset 1 have widths 4, 4, 2, 2, 3, 2, 2, 2, 2
            // and 3, so depth ends at byte 26 and the buffer needs 27 bytes. A read that throws
            // sets error and returns before the checksum, leaving CheckSumOK false.
            try
            {
                argosTXSN = getuInt(str, 1);
                time = getuInt(str, 5);
                solarV = getuShort(str, 9);
                capV = getuShort(str, 11);
                // Stored as the raw signed 24-bit value with no scaling, and ToString prints it as
                // stored.
                temp = getInt24(str, 13);
                // The raw count is multiplied by ten in unsigned arithmetic: 1234 becomes 12340,
                // and the largest raw value 65535 gives 655350, which still fits a uint.
                mag = getuShort(str, 16) * 10u;
                accelX = getShort(str, 18);
                accelY = getShort(str, 20);
                accelZ = getShort(str, 22);
                depth = getuInt24(str, 24);
            }
            catch
            {
                error = true;
                return;
            }
            // Reached only when every field above was read, so the checksum is computed only for
            // buffers long enough to decode.
            this.CheckSumOK = checkSum(str);

        }

        public override string ToString()
        {
            string s = "";
            s += "SDPT_MODSNS";
            s += ",";
            s += CheckSumOK.ToString();
            s += ",";

            // time counts seconds from the inherited start, so 3600 gives one hour after it; the
            // en-US culture fixes the date layout whatever the machine's culture is.
            var SnsTime = start.AddSeconds(time);
            s += SnsTime.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            s += depth.ToString();
            s += ",";

            s += temp.ToString();
            s += ",";

            s += argosTXSN.ToString();
            s += ",";

            s += solarV.ToString();
            s += ",";

            s += capV.ToString();
            s += ",";

            s += mag.ToString();
            s += ",";

            // Acceleration is divided by 256 only here, so a raw 512 prints as 2 and -128 as -0.5.
            s += (accelX / 256.0).ToString();
            s += ",";

            s += (accelY / 256.0).ToString();
            s += ",";

            s += (accelZ / 256.0).ToString();
            

            return s;
        }

    }

    /// <summary>
    /// Converts most values to units while reading and keeps temp as the raw value; it is built
    /// from bytes, from a split text line, or empty.
    /// </summary>
    public class ModSN2 : Packet
    {
        public ushort argosTXSN;
        public DateTime time;
        public double solarV;
        public double solarV8;
        public double capV;
        public double temp;
        public int magX, magY, magZ;
        public double accelX, accelY, accelZ;
        public double accelDM;
        public double depth;
        /// <summary>
        /// Holds the buffer given to the byte constructor, assigned after Parse has run.
        /// </summary>
        private byte[] dataStr;

        /// <summary>
        /// Header for ToString; the string[] constructor indexes columns in this same order.
        /// </summary>
        string modSN2Format = "SDPT_MODSN2,\"checksum OK\",\"argos transmission number\",\"reference date and time\",\"depth (m)\",\"solar panel voltage (V)\",\"capacitor voltage low res (V)\",\"temperature (deg C)\",\"magnetic field X-axis (nT)\",\"magnetic field Y-axis (nT)\",\"magnetic field Z-axis (nT)\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\",\"acceleration delta of magnitude daily average (G)\",\"solar panel voltage low res (V)\"";
        
        public ModSN2()
        {
            CheckSumOK = false;
            format = modSN2Format;
        }
        /// <summary>
        /// Parse runs before dataStr is assigned, so during parsing dataStr is still null.
        /// </summary>
        public ModSN2(byte[] str)
        {
            CheckSumOK = false;
            format = modSN2Format;
            this.Parse(str);
            dataStr = str;
        }

        /// <summary>
        /// Reads a line split on commas, with s[0] being the type tag. The order matches ToString,
        /// and values that fail to parse stay at their defaults.
        /// </summary>
        public ModSN2(string[] s)
        {
            type = (int)Types.SDPT_MODSN2;
            format = modSN2Format;
            // The constructor indexes up to s[15], so a line split into fewer than 16 entries
            // throws IndexOutOfRangeException instead of leaving defaults.
            bool.TryParse(s[1], out CheckSumOK);
            UInt16.TryParse(s[2], out argosTXSN);
            // Parsed with en-US to match the culture ToString writes the time in.
            DateTime.TryParse(s[3], CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out time);
            Double.TryParse(s[4], out depth);
            Double.TryParse(s[5], out solarV);
            Double.TryParse(s[6], out capV);
            // The line holds degrees; the field keeps thousandths, as Parse(byte[]) leaves it.
            Double.TryParse(s[7], out temp);
            temp *= 1000;
            int.TryParse(s[8], out magX);
            int.TryParse(s[9], out magY);
            int.TryParse(s[10], out magZ);
            Double.TryParse(s[11], out accelX);
            Double.TryParse(s[12], out accelY);
            Double.TryParse(s[13], out accelZ);
            Double.TryParse(s[14], out accelDM);
            Double.TryParse(s[15], out solarV8);

        }

        public void Parse(byte[] str)
        {
            // Field widths from offset 1 are 2, 4, 3, 1, 3, 2, 2, 2, 2, 2, 2, 1 and 3, ending at
            // byte 29. A shorter buffer makes a read throw, which sets error and returns with
            // CheckSumOK still false.
            try
            {
                argosTXSN = getuShort(str, 1);
                uint seconds = getuInt(str, 3);
                time = start.AddSeconds(seconds);
                // Divided by one million: a raw 4200000 gives 4.2.
                solarV = getuInt24(str, 7) / 1000000.0;
                // One byte times 16, then in thousandths: 200 gives 3200, so 3.2, and the largest
                // byte 255 gives 4.08.
                capV = (str[10] * 16) / 1000.0;
                temp = getInt24(str, 11);
                // Each axis is a signed 16-bit count times ten, so a raw -150 gives -1500.
                magX = getShort(str, 14) * 10;
                magY = getShort(str, 16) * 10;
                magZ = getShort(str, 18) * 10;
                // Signed thousandths: a raw -981 gives -0.981.
                accelX = getShort(str, 20) / 1000.0;
                accelY = getShort(str, 22) / 1000.0;
                accelZ = getShort(str, 24) / 1000.0;
                // An unsigned byte in hundredths: 45 gives 0.45, with 2.55 the largest.
                accelDM = (str[26] / 100.0);
                // Signed 24-bit hundredths: 1523 gives 15.23, and a negative raw value gives a
                // negative depth.
                depth = getInt24(str, 27) / 100.0;
            }
            catch
            {
                error = true;
                return;
            }
            // Byte 31 is read in its own try, so a 30- or 31-byte buffer still decodes. solarV8
            // then stays 0, and the catch computes the checksum instead.
            try
            {
                // Same byte-times-16 thousandths scaling as capV, so 255 gives 4.08.
                solarV8 = (str[31] * 16) / 1000.0;
                CheckSumOK = checkSum(str);
            }
            catch
            {
                this.CheckSumOK = checkSum(str);
            }
        }

        public override string ToString()
        {
            string s = "";

            s += "SDPT_MODSN2";
            s += ",";
            s += CheckSumOK.ToString();
            s += ",";

            s += argosTXSN;
            s += ",";


            s += time.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            // Fixed decimals match each value's read resolution: depth in hundredths, solarV to
            // six places, and most of the rest to three.
            s += depth.ToString("F2");
            s += ",";

            s += solarV.ToString("F6");
            s += ",";

            s += capV.ToString("F3");
            s += ",";

            // temp holds thousandths, so a stored 21500 prints as 21.500.
            s += (temp / 1000.0).ToString("F3");
            s += ",";

            s += magX;
            s += ",";

            s += magY;
            s += ",";

            s += magZ;
            s += ",";

            s += accelX.ToString("F3");
            s += ",";

            s += accelY.ToString("F3");
            s += ",";

            s += accelZ.ToString("F3");
            s += ",";

            s += accelDM.ToString("F3");
            s += ",";

            s += solarV8.ToString("F3");
            // The line ends with a comma, so splitting it gives an empty 17th entry that the
            // string[] constructor never reads.
            s += ",";
            
            return s;
        }
    }

    /// <summary>
    /// Holds a daily engineering summary. Parse first checks that byte 0 equals this class's type
    /// code, which is why each constructor sets type before calling Parse.
    /// </summary>
    public class ModEng : Packet
    {
        const string MODENG_FORMAT = "SDPT_MODENG,\"checksum OK\",\"tag status bitfield\",\"tag serial number\",\"argos transmission number\",\"reference date and time\",\"noon date and time\",\"day length\",\"solar panel voltage daily avg. (V)\",\"capacitor voltage daily avg. (V)\",\"temperature daily avg. (deg C)\",\"magnetic field magnitude daily avg (nT)\",\"depth daily avg. (m)\",\"depth (m)\"";
        const string MODENG_DESCRIPTION = "SeaTag Mod Engineering Packet";
        /// <summary>
        /// Only the two-argument constructor sets it, after Parse, and ToString doesn't write it.
        /// </summary>
        public int signalStrength;
        public byte status;
        public ushort sn;
        public ushort argosTxSn;
        public DateTime time;
        public DateTime noonTime;
        public TimeSpan dayLength;
        public double vsol_avg;
        public double vcap_avg;
        public double avgTemp;
        public uint avgmag_amplitude;
        public uint mag;
        public double depthAvg;
        public double depth;

        public ModEng() //empty constructor
        {
            description = MODENG_DESCRIPTION;
            // Parse reads through byte 29, so a 30-byte buffer decodes all fields.
            size = 32;
            format = MODENG_FORMAT;
            type = (int)Types.SDPT_MODENG;
        }

        public ModEng(byte[] str)
        {
            size = 32;
            format = MODENG_FORMAT;
            description = MODENG_DESCRIPTION;
            type = (int)Types.SDPT_MODENG;
            Parse(str);
        }

        public ModEng(byte[] str, int SignalStrength)
        {
            size = 32;
            format = MODENG_FORMAT;
            description = MODENG_DESCRIPTION;
            type = (int)Types.SDPT_MODENG;
            Parse(str);
            // Assigned after Parse, so it is kept even when Parse sets error or returns early.
            signalStrength = SignalStrength;
        }

        public void Parse( byte[] str)
        {
           
            try
            {
                //if the first byte is not this type, error
                if (str[0] != (int)type)
                {
                    // Returning here leaves every field at its default and skips the checksum, so
                    // CheckSumOK keeps its prior value.
                    error = true;
                    return;
                }
                // After the type byte come status (1 byte), serial (2), transmission number (2)
                // and two 4-byte second counts from start. Eight 2-byte fields follow at offsets
                // 14 to 28.
                status = str[1];
                sn = getuShort(str, 2);
                argosTxSn = getuShort(str, 4);
                time = start.AddSeconds(getuInt(str, 6));
                noonTime = start.AddSeconds(getuInt(str, 10));
                // The raw count is in two-second units: 21600 gives 43200 seconds, or 12 hours,
                // and the largest raw value 65535 gives about 36.4 hours.
                dayLength = new TimeSpan(0, 0, getuShort(str, 14) * 2);
                vsol_avg = getuShort(str, 16) / 1000.0;
                vcap_avg = getuShort(str, 18) / 1000.0;
                // Signed hundredths: a raw -150 gives -1.5.
                avgTemp = getShort(str, 20) / 100.0;
                // Both magnetic values are raw counts times ten in unsigned arithmetic, so 65535
                // gives 655350.
                avgmag_amplitude = getuShort(str, 22) * 10u;
                mag = getuShort(str, 24) * 10u;
                // Signed tenths: 253 gives 25.3.
                depthAvg = getShort(str, 26) / 10.0;
                depth = getShort(str, 28) / 10.0;
            }
            catch
            {
                // Any read that throws, such as a buffer shorter than 30 bytes, sets error and
                // clears CheckSumOK before returning.
                error = true;
                CheckSumOK = false;
                return;
            }
            this.CheckSumOK = checkSum(str);
        }

        public override string ToString()
        {
            string s = "";

            s += "SDPT_MODENG,";
            s += CheckSumOK;
            s += ",";

            s += status.ToString();
            s += ",";

            s += sn;
            s += ",";

            s += argosTxSn;
            s += ",";

            s += time.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            s += noonTime.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            // Writes the length as a plain number of seconds, for example 43200 for a 12-hour day.
            s += dayLength.TotalSeconds;
            s += ",";

            s += vsol_avg.ToString("F3");
            s += ",";

            s += vcap_avg.ToString("F3");
            s += ",";

            s += avgTemp.ToString("F3");
            s += ",";

            s += avgmag_amplitude;
            s += ",";

            s += mag;
            s += ",";

            // depthAvg prints with one decimal and depth with two, though both were read in
            // tenths.
            s += depthAvg.ToString("F1");
            s += ",";
            
            s += depth.ToString("F2");
            s += "";

            return s;
        }

    }

    /// <summary>
    /// Uses the same layout as ModEng through offset 23. Offsets 24 to 27 hold two single-byte
    /// values and a 16-bit serial, and depth stays at offset 28.
    /// </summary>
    public class ModEn3 : Packet
    {
        const string MODENG3_FORMAT = "SDPT_MODEN3,\"checksum OK\",\"tag status bitfield\",\"tag serial number\",\"argos transmission number\",\"reference date and time\",\"noon date and time\",\"day length\",\"solar panel voltage daily avg. (V)\",\"capacitor voltage daily avg. (V)\",\"temperature daily avg. (deg C)\",\"magnetic field magnitude daily avg (nT)\",\"CDR depth range (m)\",\"CDR release countdown (days)\",\"RFSD transmission attempt serial number\",\"depth (m)\""; 
        const string MODENG3_DESCRIPTION = "SeaTag Mod Engineering Packet #3";
        public int signalStrength;
        public byte status;
        public ushort sn;
        public ushort argosTxSn;
        public DateTime time;
        public DateTime noonTime;
        public TimeSpan dayLength;
        public double vsol_avg;
        public double vcap_avg;
        public double avgTemp;
        public uint avgmag_amplitude;
        public byte cdrRange;
        public byte cdrCountDown;
        /// <summary>
        /// Declared int but filled from an unsigned 16-bit read, so it ranges from 0 to 65535.
        /// </summary>
        public int rfsdSN;
        public double depth;

        public ModEn3() //empty constructor
        {
            description = MODENG3_DESCRIPTION;
            size = 32;
            format = MODENG3_FORMAT;
            type = (int)Types.SDPT_MODEN3;
        }

        public ModEn3(byte[] str)
        {
            size = 32;
            format = MODENG3_FORMAT;
            description = MODENG3_DESCRIPTION;
            type = (int)Types.SDPT_MODEN3;
            Parse(str);
        }

        public ModEn3(byte[] str, int SignalStrength)
        {
            size = 32;
            format = MODENG3_FORMAT;
            description = MODENG3_DESCRIPTION;
            type = (int)Types.SDPT_MODEN3;
            Parse(str);
            signalStrength = SignalStrength;
        }

        public void Parse(byte[] str)
        {

            try
            {
                //if the first byte is not this type, error
                if (str[0] != (int)type)
                {
                    // A wrong type byte returns before any field is read, leaving the fields at
                    // their defaults and CheckSumOK unchanged.
                    error = true;
                    return;
                }
                status = str[1];
                sn = getuShort(str, 2);
                argosTxSn = getuShort(str, 4);
                time = start.AddSeconds(getuInt(str, 6));
                noonTime = start.AddSeconds(getuInt(str, 10));
                dayLength = new TimeSpan(0, 0, getuShort(str, 14) * 2);
                vsol_avg = getuShort(str, 16) / 1000.0;
                vcap_avg = getuShort(str, 18) / 1000.0;
                // Read as signed hundredths of a degree, as ModEng reads the same offset.
                avgTemp = getShort(str, 20) / 100.0;
                avgmag_amplitude = getuShort(str, 22) * 10u;
                // Both are raw bytes with no scaling, 0 to 255, and ToString prints them
                // unchanged.
                cdrRange = str[24];
                cdrCountDown = str[25];
                rfsdSN = getuShort(str, 26);
                depth = getShort(str, 28) / 10.0;
            }
            catch
            {
                // Any read that throws, such as a buffer shorter than 30 bytes, sets error and
                // clears CheckSumOK.
                error = true;
                CheckSumOK = false;
                return;
            }
            this.CheckSumOK = checkSum(str);
        }

        public override string ToString()
        {
            string s = "";

            s += "SDPT_MODEN3,";
            s += CheckSumOK;
            s += ",";

            s += status.ToString();
            s += ",";

            s += sn;
            s += ",";

            s += argosTxSn;
            s += ",";

            s += time.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            s += noonTime.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            s += ",";

            s += dayLength.TotalSeconds;
            s += ",";

            s += vsol_avg.ToString("F3");
            s += ",";

            s += vcap_avg.ToString("F3");
            s += ",";

            s += avgTemp.ToString("F3");
            s += ",";

            s += avgmag_amplitude;
            s += ",";

            s += cdrRange.ToString();
            s += ",";

            s += cdrCountDown.ToString();
            s += ",";

            s += rfsdSN;
            s += ",";

            s += depth.ToString("F2");
            s += "";

            return s;
        }
    }

    /// <summary>
    /// Handles a 19-byte daily summary. Unlike the Mod engineering packets, it keeps the buffer's
    /// last byte in chksum and writes it as its own column before the CheckSumOK flag.
    /// </summary>
    public class SamDaily : Packet
    {
        public const string samDailyFormat = "SDPT_SAMDAILY,\"tag status bitfield\",Noon (ME),Daylength,\"capacitor voltage daily avg. (V)\",\"solar panel voltage daily avg. (V)\",Temp Average,Temp Max,Temp Min,\"checksum OK\"";
        public ushort SN;
        public byte status = 0;
        public double TempAvg = 0;
        public double TempMax = 0;
        public double TempMin = 0;
        public TimeSpan noonTime = TimeSpan.Zero;
        public TimeSpan day_length = TimeSpan.Zero;
        public double vcap_avg = 0.0;
        public double vsol_avg = 0.0;
        public byte chksum;

        public const byte DSTAT8_NONOON= 0x01;

        public SamDaily()
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_SAMDAILY;
            // Parse reads offsets 0 through 18, which matches this size.
            this.size = 19;
            this.format = samDailyFormat;
            this.description = "SeaTag SAM daily packet";
        }

        public SamDaily(byte[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_SAMDAILY;
            this.size = 19;
            this.format = samDailyFormat;
            this.description = "SeaTag SAM daily packet";
            Parse(str);
        }

        /// <summary>
        /// Reads the columns ToString writes: data[1] status through data[8] TempMin, then data[9]
        /// the checksum byte and data[10] the flag. A value that doesn't parse stays at the field's
        /// default.
        /// </summary>
        public SamDaily(string[] data)
        {
            type = (int)Types.SDPT_SAMDAILY;
            this.format = samDailyFormat;
            this.description = "SeaTag Sam daily packet";

            byte.TryParse(data[1], out this.status);
            // TimeSpan.TryParse accepts the hh:mm:ss text ToString writes, such as 12:00:00 for
            // 43200 seconds.
            TimeSpan.TryParse(data[2], out this.noonTime);
            TimeSpan.TryParse(data[3], out this.day_length);
            double.TryParse(data[4], out this.vcap_avg);
            double.TryParse(data[5], out this.vsol_avg);
            double.TryParse(data[6], out this.TempAvg);
            double.TryParse(data[7], out this.TempMax);
            double.TryParse(data[8], out this.TempMin);
            byte.TryParse(data[9], out chksum);
            bool.TryParse(data[10], out this.CheckSumOK);
        }

        public void Parse( byte[] str) 
        {

            try
            {
                //if the first byte is not this type, error
                if (str[0] != (int)type)
                {
                    // With no return here, a mismatched first byte flags error but the fields are
                    // still read and the checksum still computed.
                    error = true;
                }
                status = str[1];
                // noonTime is a duration built from the 4-byte seconds count, not a date offset
                // from start, so 43200 prints as 12:00:00.
                noonTime = TimeSpan.FromSeconds(getuInt(str, 2));
                // Two-second units, as in ModEng: 21600 gives 12 hours.
                day_length = TimeSpan.FromSeconds(2 * getuShort(str, 6));
                // vcap comes from offset 10 and vsol from offset 8, the reverse of the order they
                // are assigned in; both are thousandths, so 4200 gives 4.2.
                vcap_avg = getuShort(str, 10) / 1000.0;
                vsol_avg = getuShort(str, 8) / 1000.0;
                // Temperatures keep the raw signed 16-bit values with no scaling, though ToString
                // prints them with three decimals.
                TempAvg = getShort(str, 12);
                TempMax = getShort(str, 14);
                TempMin = getShort(str, 16);

                // Byte 18 is the last of the 19, kept so ToString can show it next to the
                // CheckSumOK result.
                chksum = getByte(str, 18);


            }
            catch
            {
                // A buffer shorter than 19 bytes throws on one of the reads; error is set and
                // CheckSumOK stays false.
                error = true;
                return;
            }
            this.CheckSumOK = checkSum(str);
        }


        public override string ToString()
        {
            string s = "";

            s += "SDPT_SAMDAILY,";
            s += status.ToString();
            s += ",";
            s += noonTime.ToString();
            s += ",";
            s += day_length.ToString();
            s += ",";
            // vcap_avg is written with one decimal, so 4.236 prints as 4.2, and a line read back
            // through the string constructor carries only that decimal.
            s += vcap_avg.ToString("F1");
            s += ",";
            s += vsol_avg.ToString("F3");
            s += ",";
            s += TempAvg.ToString("F3");
            s += ",";
            s += TempMax.ToString("F3");
            s += ",";
            s += TempMin.ToString("F3");
            s += ",";
            s += chksum.ToString();
            s += ",";
            s += CheckSumOK.ToString();
            // The trailing comma leaves an empty entry after data[10] when the line is split.
            s += ",";

            return s;
        }
    }
    
    ///<sumary>
    ///depth satellite packet
    ///<sumary>
    public class Hst_Depth : Packet
    {
        /// <summary>
        /// Number of histogram bins; it sizes bins, the header, the byte loop and ToString's loop.
        /// </summary>
        const byte BIN_COUNT = 19;

        DateTime histStart;
        int duration; //minutes
        int depthMin;
        double binSize;
        double[] bins;
        
        /// <summary>
        /// Built on each access: five fixed columns after the tag, then bin #1 to bin #19 with
        /// commas only between them.
        /// </summary>
        public static new string HST_DEPTH_FORMAT
        {
            get
            {
            var s = "SDPT_HST_DEPTH,\"checksum OK\",\"histogram start time\",\"histogram duration\",\"depth daily minimum (m)\",\"depth bin size (m)\",";
            for (int index = 1; index <= BIN_COUNT - 1; index++)
            {
                s += string.Format("\"bin #{0} (% of time)\"", index) + ",";
            }
            s += string.Format("\"bin #{0} (% of time)\"", BIN_COUNT);
            return s;
            }
        }

        public Hst_Depth()
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HST_DEPTH;
            bins = new double[BIN_COUNT];
            this.description = "Depth histogram packet";
            this.format = HST_DEPTH_FORMAT;
        }

        public Hst_Depth(byte[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HST_DEPTH;
            bins = new double[BIN_COUNT];
            this.description = "Depth histogram packet";
            this.format = HST_DEPTH_FORMAT;
            Parse(str);
        }

        public Hst_Depth(string[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HST_DEPTH;
            bins = new double[BIN_COUNT];
            this.description = "Depth histogram packet";
            this.format = HST_DEPTH_FORMAT;
            Parse(str);
        }

        public void Parse(byte[] str)
        {
            {
                // No try block here, so a buffer shorter than 30 bytes (bins occupy offsets 11 to
                // 29) lets the exception reach the caller, including the constructor.
                histStart = start.AddSeconds(getuInt(str, 1));
                duration = getuShort(str, 5);
                // Both operands are integers, so the division truncates: a raw 157 gives 15, not
                // 15.7.
                depthMin = getuShort(str, 7) / 10; //non-integer limitation
                // The double divisor keeps the fraction, so a raw 25 gives 2.5.
                binSize = getuShort(str, 9) / 10.0;
                for (int i = 0; i < BIN_COUNT; i++) //keep the fraction
                {
                    // Each byte is a share of 255 turned into a percentage: 255 gives 100, 128
                    // gives about 50.2, and 0 gives 0.
                    bins[i] = 100.0 * ((double)str[i + 11] / 255.0);
                }
            }
            this.CheckSumOK = checkSum(str);
        }

        /// <summary>
        /// Reads the columns ToString writes. The date uses en-US as ToString does, and str[6] to
        /// str[24] fill the 19 bins.
        /// </summary>
        public void Parse(string[] str)
        {
            bool.TryParse(str[1], out CheckSumOK);
            DateTime.TryParse(str[2], CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out histStart);
            try
            {
                // Undoes the hours:minutes text from ToString, so 1:30 gives 90. A missing or
                // non-numeric part lands in the catch and sets duration to 0.
                var a = str[3].Split(':');
                duration = (int)((double.Parse(a[0]) * 60) + double.Parse(a[1]));
            }
            catch
            {
                duration = 0;
            }
            int.TryParse(str[4], out depthMin);
            double.TryParse(str[5], out binSize);
            for (int i = 6; i < 25; i++)
            {
                double.TryParse(str[i], out bins[i - 6]);
            }
        }

        public override string ToString()
        {
            string s = "";
            int hours = 0; int minutes = 0;

            // Splits minutes into hours and minutes without zero-padding, so 65 prints as 1:5,
            // which Parse(string[]) still reads back as 65.
            hours = duration / 60;
            minutes = duration % 60;

            s += "SDPT_HST_DEPTH,";
            s += this.CheckSumOK + ",";
            s += histStart.ToString(CultureInfo.CreateSpecificCulture("en-US")) + ",";
            s += hours + ":" + minutes + ",";
            s += depthMin + ",";
            s += binSize.ToString("F1") + ",";

            for (int i = 0; i < BIN_COUNT; i++)
            {
                s += bins[i].ToString("F1");
                if (i < (BIN_COUNT - 1))
                    s += ",";
            }
            return s;
        }
    }

    public class Hst_Accel : Packet
    {
        public Hst_Accel()
        {
            // Adding the enum value to a string writes its name, so the header starts with that
            // name followed by whatever format held before this line.
            this.format = Packet.Types.SDPT_HST_ACCEL + "," + this.format;
        }

        public void Parse(byte[] str)
        {
              
        }

        public override string ToString()
        {
            return "ToString() not defined for HST_ACCEL";
        }
        
    }

    ///<sumary>
    ///3 Axis acceleration time series packet
    ///<sumary>
    public class Accel3AxisTS : Packet
    {
        /// <summary>
        /// Repeats the three axis columns once for each of the four samples, matching ToString's
        /// loop.
        /// </summary>
        const string _FORMAT = "SDPT_HRA_TS,\"reference date and time\",\"acceleration sample rate (seconds)\",\"tag status bitfield\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\",\"acceleration X-axis (G)\",\"acceleration Y-axis (G)\",\"acceleration Z-axis (G)\"";
        const int SAMPLES = 4;
        DateTime time;
        byte status;
        double sampleRate;
        double[] accelX;
        double[] accelY;
        double[] accelZ;

        public Accel3AxisTS()
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_TS;
            this.description = "3-axis acceleration time series";
            this.format = _FORMAT;

            time = new DateTime();
            sampleRate = 0;
            accelX = new double[SAMPLES];
            accelY = new double[SAMPLES];
            accelZ = new double[SAMPLES];
        }

        /// <summary>
        /// Doesn't allocate the sample arrays; Parse(byte[]) creates them before filling them.
        /// </summary>
        public Accel3AxisTS(byte[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_TS;
            this.description = "3-axis acceleration time series";
            this.format = _FORMAT;

            Parse(str);
        }

        public Accel3AxisTS(string[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_TS;
            this.description = "3-axis acceleration time series";
            this.format = _FORMAT;

            Parse(str);
        }

        public void Parse(byte[] str)
        {
            // Fresh arrays on every call keep a second Parse from mixing old samples with new
            // ones, and the byte constructor depends on this allocation.
            accelX = new double[SAMPLES];
            accelY = new double[SAMPLES];
            accelZ = new double[SAMPLES];

            time = start.AddSeconds(getuInt(str, 1));
            // Thousandths: a raw 500 gives 0.5.
            sampleRate = getuShort(str, 5)/1000.0;
            // Sample i starts at offset 7 + 6i, with x, y and z two bytes each, so the last sample
            // ends at byte 30; these reads sit outside any try.
            for (int i = 0; i < SAMPLES; i++)
            {
                Console.WriteLine("{0} {1} {2}", 6 * i + 7, 6 * i + 9, 6 * i + 11);
                accelX[i] = getShort(str, 6 * i + 7)/1000.0;
                accelY[i] = getShort(str, 6 * i + 9)/1000.0;
                accelZ[i] = getShort(str, 6 * i + 11)/1000.0;
            }
            // Only the status read is guarded, so a buffer that ends at byte 30 still decodes,
            // with status 0.
            try
            {
                status = str[31];
            }
            catch
            {
                status = 0;
            }

            this.CheckSumOK = checkSum(str);
        }

        /// <summary>
        /// Column 0 is the type tag, followed by time, sample rate, status, and then x, y and z for
        /// each sample from column 4 onward, as ToString writes them.
        /// </summary>
        public void Parse(string[] str)
        {
            // Arrays are replaced here too, because the string constructor doesn't allocate them.
            accelX = new double[SAMPLES];
            accelY = new double[SAMPLES];
            accelZ = new double[SAMPLES];

            // Uses the current culture, which ToString also uses for time, so the round trip holds
            // only under the same culture.
            DateTime.TryParse(str[1], out time);
            double.TryParse(str[2], out sampleRate);
            byte.TryParse(str[3], out status);
            for (int i = 0; i < SAMPLES; i++)
            {
                double.TryParse(str[4 + (3 * i)], out accelX[i]);
                double.TryParse(str[5 + (3 * i)], out accelY[i]);
                double.TryParse(str[6 + (3 * i)], out accelZ[i]);
            }
        }

        public override string ToString()
        {
            // CheckSumOK is not written on this line, unlike the other accelerometer packets, and
            // the time and sample rate use default formatting.
            string s = "SDPT_HRA_TS," + time + "," + sampleRate + "," + status;
            for (int i = 0; i < SAMPLES; i++)
            {
                s += "," + accelX[i].ToString("F3") + ",";
                s += accelY[i].ToString("F3") + ",";
                s += accelZ[i].ToString("F3");
            }
            return s;
        }
    }

    ///<sumary>
    ///Accelerometer gforce standard deviation time series packet
    ///<sumary>
    public class AccelGforceTS : Packet
    {
        /// <summary>
        /// Built on each access from SAMPLES; a const declared further down the class is still in
        /// scope here.
        /// </summary>
        static string _FORMAT
        {
            get
            {
                string t = "SDPT_HRA_GS,\"checksum OK\",\"reference date and time\",\"acceleration resolution (G)\",";
                for (int i = 0; i < SAMPLES; i++)
                {
                    t += string.Format("\"accleration magnitude std dev #{0} (G)\"", i) + ",";
                }
                t += string.Format("\"accleration magnitude std dev #{0} (G)\"", SAMPLES+1);
                return t;
            }
        }
        const int SAMPLES = 24;
        DateTime time;
        float scale;
        float[] stdDeviations;

        public AccelGforceTS() {
            this.CheckSumOK=false;
            this.error=false;
            type = (int)Types.SDPT_HRA_GS;
            this.description = "Accelerometer G-Force Standard Deviation Time Series";
            this.format = _FORMAT;

            stdDeviations = new float[SAMPLES];
            time = new DateTime();
        }
        
        public AccelGforceTS(byte[] str) {
            this.CheckSumOK=false;
            this.error=false;
            type = (int)Types.SDPT_HRA_GS;
            this.description = "Accelerometer G-Force Standard Deviation Time Series";
            this.format = _FORMAT;

            stdDeviations = new float[SAMPLES];
            time = new DateTime();

            Parse(str);
        }

        public AccelGforceTS(string[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_GS;
            this.description = "Accelerometer G-Force Standard Deviation Time Series";
            this.format = _FORMAT;

            stdDeviations = new float[SAMPLES];
            time = new DateTime();

            Parse(str);
        }

        public void Parse(byte[] str)
        {
            // No try block: a buffer shorter than 30 bytes (samples occupy offsets 6 to 29) throws
            // out of Parse and the constructor.
            time = start.AddSeconds(getuInt(str, 1));
            // Byte 5 sets the step in thousandths: 5 gives 0.005, so a sample byte of 200 becomes
            // about 1.0.
            scale = (float)(str[5]*0.001);
            for (int i = 0; i < SAMPLES; i++)
            {
                stdDeviations[i] = str[i + 6] * scale;
            }
            this.CheckSumOK = checkSum(str);
        }

        public void Parse(string[] str)
        {
            // str[4] to str[27] hold the 24 values; the time and numbers are parsed with the
            // current culture, as ToString writes them.
            bool.TryParse(str[1], out CheckSumOK);
            DateTime.TryParse(str[2], out time);
            float.TryParse(str[3], out scale);
            for (int i = 0; i < SAMPLES; i++)
            {
                float.TryParse(str[i + 4], out stdDeviations[i]);
            }
        }

        public override string ToString()
        {
            // Floats use default formatting, so each value carries whatever digits float.ToString
            // gives rather than a fixed count.
            string s = "SDPT_HRA_GS," + CheckSumOK + "," + time + "," + scale;
            for (int i = 0; i < SAMPLES; i++)
            {
                s += "," + stdDeviations[i];
            }
            return s;
        }
    }

    ///<sumary>
    ///3 axis acceleration mean and standard deviation time series packet
    ///<sumary>
    public class AccelMeanStdTS : Packet
    {
        /// <summary>
        /// Header with six columns per sample, std dev before mean for each axis, across four
        /// samples; ToString and Parse(string[]) use this order.
        /// </summary>
        const string _FORMAT = "SDPT_HRA_3XMS,\"checksum OK\",\"reference date and time\",\"acceleration resolution (G)\",\"acceleration X-axis std dev (G)\",\"acceleration X-axis avg (G)\",\"acceleration Y-axis std dev (G)\",\"acceleration Y-axis avg (G)\",\"acceleration Z-axis std dev (G)\",\"acceleration Z-axis avg (G)\",\"acceleration X-axis std dev (G)\",\"acceleration X-axis avg (G)\",\"acceleration Y-axis std dev (G)\",\"acceleration Y-axis avg (G)\",\"acceleration Z-axis std dev (G)\",\"acceleration Z-axis avg (G)\",\"acceleration X-axis std dev (G)\",\"acceleration X-axis avg (G)\",\"acceleration Y-axis std dev (G)\",\"acceleration Y-axis avg (G)\",\"acceleration Z-axis std dev (G)\",\"acceleration Z-axis avg (G)\",\"acceleration X-axis std dev (G)\",\"acceleration X-axis avg (G)\",\"acceleration Y-axis std dev (G)\",\"acceleration Y-axis avg (G)\",\"acceleration Z-axis std dev (G)\",\"acceleration Z-axis avg (G)\"";
        const int SAMPLES = 4;
        public DateTime time;
        public float scale;
        public float[] xStdDev;
        public float[] xMean;
        public float[] yStdDev;
        public float[] yMean;
        public float[] zStdDev;
        public float[] zMean;

        public AccelMeanStdTS()
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_3XMS;
            this.description = "3-axis acceleration Mean and Standard Deviation Time Series";
            this.format = _FORMAT;
            time = new DateTime();
            xStdDev = new float[SAMPLES];
            xMean = new float[SAMPLES];
            yStdDev = new float[SAMPLES];
            yMean = new float[SAMPLES];
            zStdDev = new float[SAMPLES];
            zMean = new float[SAMPLES];
        }

        public AccelMeanStdTS(byte[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_3XMS;
            this.description = "3-axis acceleration Mean and Standard Deviation Time Series";
            this.format = _FORMAT;
            time = new DateTime();
            xStdDev = new float[SAMPLES];
            xMean = new float[SAMPLES];
            yStdDev = new float[SAMPLES];
            yMean = new float[SAMPLES];
            zStdDev = new float[SAMPLES];
            zMean = new float[SAMPLES];

            Parse(str);
        }

        public AccelMeanStdTS(string[] str)
        {
            this.CheckSumOK = false;
            this.error = false;
            type = (int)Types.SDPT_HRA_3XMS;
            this.description = "3-axis acceleration Mean and Standard Deviation Time Series";
            this.format = _FORMAT;
            time = new DateTime();
            xStdDev = new float[SAMPLES];
            xMean = new float[SAMPLES];
            yStdDev = new float[SAMPLES];
            yMean = new float[SAMPLES];
            zStdDev = new float[SAMPLES];
            zMean = new float[SAMPLES];

            Parse(str);
        }

        /// <summary>
        /// Each sample takes six one-byte fields after the scale byte (bytes 6 to 29), which are read
        /// as signed before being multiplied by the scale.
        /// </summary>
        public void Parse(byte[] str)
        {
            time = start.AddSeconds(getuInt(str, 1));
            // Byte 5 in tenths: 5 gives 0.5, so a sample byte of 246, read signed as -10, becomes
            // -5.0.
            scale = (float)(str[5] * 0.1);
            for (int i = 0; i < SAMPLES; i++)
            {
                // In the buffer x has mean before std dev, while y and z have std dev before mean;
                // the text columns put std dev first for every axis.
                xMean[i] = (sbyte)str[(6 * i) + 6];
                xMean[i] *= scale;
                xStdDev[i] = (sbyte)str[(6 * i) + 7];
                xStdDev[i] *= scale;
                yStdDev[i] = (sbyte)str[(6 * i) + 8];
                yStdDev[i] *= scale;
                yMean[i] = (sbyte)str[(6 * i) + 9];
                yMean[i] *= scale;
                zStdDev[i] = (sbyte)str[(6 * i) + 10];
                zStdDev[i] *= scale;
                zMean[i] = (sbyte)str[(6 * i) + 11];
                zMean[i] *= scale;
            }
            // No try block above, so a buffer shorter than 30 bytes throws before this line.
            this.CheckSumOK = checkSum(str);
        }

        public void Parse(string[] str)
        {
            bool.TryParse(str[1], out CheckSumOK);
            DateTime.TryParse(str[2], out time);
            float.TryParse(str[3], out scale);
            for (int i = 0; i < SAMPLES; i++)
            {
                // Six columns per sample from str[4], so sample 3 ends at str[27].
                float.TryParse(str[(6 * i) + 4], out xStdDev[i]);
                float.TryParse(str[(6 * i) + 5], out xMean[i]);
                float.TryParse(str[(6 * i) + 6], out yStdDev[i]);
                float.TryParse(str[(6 * i) + 7], out yMean[i]);
                float.TryParse(str[(6 * i) + 8], out zStdDev[i]);
                float.TryParse(str[(6 * i) + 9], out zMean[i]);
            }
        }

        public override string ToString()
        {
            string s = "SDPT_HRA_3XMS," + CheckSumOK + "," + time + "," + scale;
            for (int i = 0; i < SAMPLES; i++)
            {
                // Floats use default formatting, which Parse(string[]) reads back under the same
                // culture.
                s += "," + xStdDev[i] + "," + xMean[i] + "," + yStdDev[i] + "," + yMean[i] + "," + zStdDev[i] + "," + zMean[i];
            }
            return s;
        }
    }

        
}
