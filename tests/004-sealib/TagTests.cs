/*
 * Tests how tags decode, log and read back their data. Packet32 builds 32-byte packets with a
 * valid checksum, and ReadMod builds a Mod configured from DeviceDock's field table. Packets are
 * decoded into CSV lines and written to the tag log. saveConfig appends to a configuration log,
 * and ArgosConfig saves the Argos ID file and loads it back. Packet lines are parsed back from
 * their own ToString text, some under other cultures through InCulture, which swaps the thread
 * culture and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SOLLATRA.SeaTag.SeaLib.Tags;
using Xunit;

namespace Tests.SeaLib
{
    public class TagTests
    {
        // A packet as the tag sends it: big-endian fields, byte 31 the complement of the sum of
        // bytes 0 to 29.
        static byte[] Packet32(byte type, params int[] bytesFrom1)
        {
            // Bytes with no value passed stay zero, and each int is cast to a byte, so -4 becomes
            // 0xFC.
            var b = new byte[32];
            b[0] = type;
            for (int i = 0; i < bytesFrom1.Length; i++) b[i + 1] = (byte)bytesFrom1[i];
            // The int sum of bytes 0 to 29 is complemented and cut to a byte; byte 30 is not
            // summed. For Packet32(6, 0, 7) the sum is 13, ~13 is -14, and the checksum byte is
            // 242.
            b[31] = (byte)~b.Take(30).Aggregate(0, (s, x) => s + x);
            return b;
        }

        static Mod ReadMod()
        {
            var mod = new Mod { ID = 123 };
            var fields = DeviceDock.TagFields();
            // Values go to setOptions in SupportedData order, each looked up by the field's name
            // in the table. A supported field missing from the table would throw.
            mod.setOptions(mod.SupportedData.Select(f => fields[f.ToString()]).ToArray());
            return mod;
        }

        // L13: a downloaded packet decoded into its CSV line, in a log with its header.
        [Fact]
        public void PacketIsDecodedIntoTheTagLog()
        {
            byte[] daily = Packet32(4, 1, 0x6B, 0x49, 0xD2, 0x00, 0x54, 0x60, 0x0C, 0x33, 0x0B, 0x86,
                0x00, 0x3B, 0x92, 0x11, 0x94, 0x00, 0x0C, 0x00, 0x7D, 0x09, 0xC4, 0xFF, 0xE2, 0x00, 0x64, 5, 0x00, 0x7B);
            // The packet goes to uppercase hex text and back through hexStrToBytes, so ModDaily is
            // built from that method's output.
            string hex = string.Concat(daily.Select(x => x.ToString("X2")));

            var packet = new ModDaily(SOLLATRA.SeaTag.SeaLib.Tags.Packet.hexStrToBytes(hex.ToCharArray()));
            string path = Path.Combine(Path.GetTempPath(), "h004_taglog.txt");
            var mod = ReadMod();
            using (var log = new Log(mod, path))
                log.WritePacket(packet);

            string[] lines = File.ReadAllLines(path);
            // The serial number is on the log's third line and the decoded packet on the fourth.
            Assert.Equal("Tag Serial Number: 123", lines[2]);
            Assert.Equal("SDPT_MODDAILY,True,123,1,12.5,250.0,-3.0,0.120,15.250,45000,43200,1/15/2027 8:00:00 AM,2.950,3.123,100,5", lines[3]);
            string header = mod.header();
            Assert.Contains(" Tag Serial number: 123\r\n", header);
            Assert.Contains(ModDaily.modDailyFormat + "\r\n", header);
        }

        // L13, P11: the configuration log a verified write appends.
        [Fact]
        public void ConfigLogIsAppended()
        {
            var mod = ReadMod();
            string path = Path.GetDirectoryName(typeof(Tag).Assembly.Location) + @"\Logs\TagConfigs\123_77.txt";
            // Deleted first, so the file holds only what these two saves write. Its name is the
            // serial and UID, 123_77.
            File.Delete(path);

            Assert.True(mod.saveConfig());
            Assert.True(mod.saveConfig());

            string text = File.ReadAllText(path);
            // Splitting on the title line counts its occurrences: two saves give two headers, so
            // saveConfig appends and does not overwrite.
            Assert.Equal(2, text.Split(new[] { "Northwind Oceanics SeaTag Configuration Log File" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Tag Serial number: 123\r\nTag User Identification number: 77\r\nTag Model: SMOD\r\n", text);
            // SW version 2.05 comes from FIRMWARE 205, and the sampling rate 0:5:0 from SRATE 300
            // seconds.
            Assert.Contains("Tag SW version: 2.05\r\nSampling rate(hh:mm:ss): 0:5:0\r\n", text);
            Assert.Contains("Argos ID: 12AB3CD\r\n", text);
            Assert.Contains("Argos transmit days: 120\r\n", text);
        }

        // L13, P15: the Argos ID file keeps the row of the tag that was read.
        [Fact]
        public void ArgosIdFileKeepsTheTagsRow()
        {
            var mod = ReadMod();
            var names = new List<string>();
            var row = new Transmitter { Hex_ID = "12AB3CD" };
            // Records, in order, the names of the properties that change on the row whose Hex_ID
            // matches the tag's Argos ID.
            row.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            ArgosConfig.data.Radios.Clear();
            // A blank row comes first, so the final assert shows TagConfigRead changed only the
            // matching row.
            ArgosConfig.data.Radios.Add(new Transmitter());
            ArgosConfig.data.Radios.Add(row);

            ArgosConfig.data.TagConfigRead(mod, EventArgs.Empty);
            ArgosConfig.Save();
            // With the data cleared, Load must rebuild the rows from the saved file.
            ArgosConfig.data = null;
            Assert.True(ArgosConfig.Load());

            Assert.Equal(new[] { "Tag_SN", "Tag_UID", "TX_Days", "Start", "End" }, names);
            var back = ArgosConfig.data.Radios.Single(t => t.Hex_ID == "12AB3CD");
            Assert.Equal(123, back.Tag_SN);
            Assert.Equal(77, back.Tag_UID);
            Assert.Equal(120, back.TX_Days);
            // End is Packet.start plus the RT value 1802600000 from the field table.
            Assert.Equal(SOLLATRA.SeaTag.SeaLib.Tags.Packet.start.AddSeconds(1802600000).ToString(), back.End);
            Assert.Equal("0", ArgosConfig.data.Radios[0].Hex_ID);
        }

        [Fact]
        public void PacketDecodersReadTheirOwnFields()
        {
            // Negative values go in as their byte complements. Each decoded mean and deviation is
            // the byte times the scale of 0.5, so bytes 2, -4, 6, -8, 10, -12 give 1, -2, 3, -4,
            // 5, -6.
            byte[] ms = Packet32(19, 0x6B, 0x49, 0xD2, 0x00, 5,
                2, -4, 6, -8, 10, -12, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 3, 3, 3, 3, -6);
            var accel = new AccelMeanStdTS(ms);
            Assert.True(accel.CheckSumOK);
            Assert.Equal(0.5f, accel.scale);
            Assert.Equal(new[] { 1f, -2f, 3f, -4f, 5f, -6f }, new[] { accel.xMean[0], accel.xStdDev[0], accel.yStdDev[0], accel.yMean[0], accel.zStdDev[0], accel.zMean[0] });
            Assert.Equal(-3f, accel.zMean[3]);

            // Flipping one bit of a byte in the summed range breaks the checksum.
            ms[9] ^= 1;
            Assert.False(new AccelMeanStdTS(ms).CheckSumOK);

            // Lines with empty fields still parse, and type comes from the line's type name.
            Assert.Equal((byte)SOLLATRA.SeaTag.SeaLib.Tags.Packet.Types.SDPT_GEO2ENG, new Geo2Eng("SDPT_GEO2ENG,1,2,3,,1,1,1,1".Split(',')).type);
            Assert.Equal((byte)SOLLATRA.SeaTag.SeaLib.Tags.Packet.Types.SDPT_GEO2SNS, new Geo2Sns("SDPT_GEO2SNS,1,,1,1,1,1,1".Split(',')).type);

            // A full-length MODSN2 has its checksum checked.
            byte[] sn2 = Packet32(6, 0, 7);
            Assert.True(new ModSN2(sn2).CheckSumOK);
            sn2[9] ^= 1;
            Assert.False(new ModSN2(sn2).CheckSumOK);

            // Temperatures below zero: -150 hundredths (MODEN3) and -1500 thousandths (GEO2SNS).
            Assert.Equal(-1.5, new ModEn3(Packet32(20, new int[19].Concat(new[] { 0xFF, 0x6A }).ToArray())).avgTemp);
            var geo2Sns = new byte[19];
            geo2Sns[0] = 15;
            geo2Sns[6] = geo2Sns[7] = 0xFF;
            geo2Sns[8] = 0xFA;
            geo2Sns[9] = 0x24;
            Assert.Equal(-1.5, new Geo2Sns(geo2Sns).temp, 6);

            // A buffer longer than 256 bytes.
            var big = new byte[300];
            big[299] = 0xFF;
            // Run in a task with a five-second limit, so a checksum that does not finish on a
            // 300-byte buffer fails the test instead of hanging it.
            var sum = System.Threading.Tasks.Task.Run(() => SOLLATRA.SeaTag.SeaLib.Tags.Packet.checkSum(big));
            Assert.True(sum.Wait(5000) && sum.Result);
        }

        static void InCulture(string name, Action run)
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
            try { run(); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        // L13: a GEO line read back on a machine that writes day-first dates and decimal commas.
        [Fact]
        public void GeoLinesReadBackAsWritten()
        {
            // de-DE writes dates day first and uses a decimal comma. The round trips below hold
            // only if these classes write and parse their comma-separated lines the same way under
            // this culture.
            InCulture("de-DE", () =>
            {
                var time = new DateTime(2027, 1, 15, 8, 0, 0);
                var a = new GeoSNSA { time = time, temp = 21.5, mag_x = -10 };
                var back = new GeoSNSA(a.ToString().Split(','));
                // Compared as boxed objects, so mag_x must come back as a long and temp as a
                // double, not merely equal values.
                Assert.Equal(new object[] { time, 21.5, -10L }, new object[] { back.time, back.temp, back.mag_x });

                string sns = new GeoSNS(a, new GeoSNSB { mag_magnitude = 45000 }).ToString();
                Assert.Equal(sns, new GeoSNS(sns.Split(',')).ToString());
                Assert.Equal((byte)SOLLATRA.SeaTag.SeaLib.Tags.Packet.Types.SDPT_GEOSNS, new GeoSNS(sns.Split(',')).type);

                string g2 = new Geo2Sns { receptionTime = time, temp = -1.5, vSolar = 3.25 }.ToString();
                Assert.Equal(g2, new Geo2Sns(g2.Split(',')).ToString());
                string daily = new Geo2Daily { noonTime = time, vcap_avg = 3.1, avgtemp = 12.25 }.ToString();
                Assert.Equal(daily, new Geo2Daily(daily.Split(',')).ToString());
                string eng = new Geo2Eng { receptionTime = time, vsol_avg = 3.3, avgtemp = -0.5 }.ToString();
                Assert.Equal(eng, new Geo2Eng(eng.Split(',')).ToString());
                Assert.Equal(48000.0, new PosMag(new PosMag { m_avg = 48000 }.ToString().Split(',')).m_avg);
            });
        }

        // L13: MOD and high-rate lines, and an Argos CSV row, read back as they were written.
        [Fact]
        public void ModLinesReadBackAsWritten()
        {
            // These lines are written in the run's current culture, and the first two are then
            // parsed under en-GB.
            var lines = new[]
            {
                new ModSN2(Packet32(6, 0, 7, 0x6B, 0x49, 0xD2, 0x00, 0x31, 0x96, 0x10, 200, 0x00, 0x5B, 0x9A,
                    0, 1, 0xFF, 0xFF, 0, 2, 0x03, 0xE8, 0xFC, 0x18, 0, 0, 50, 0, 0x30, 0x39)).ToString(),
                new Hst_Depth(Packet32(7, 0x6B, 0x49, 0xD2, 0x00, 0, 150, 0, 57, 0, 25, 51, 255, 0, 10)).ToString(),
                new Accel3AxisTS(Packet32(17, 0x6B, 0x49, 0xD2, 0x00, 0, 250, 0xFC, 0x2B, 0, 1, 0x03, 0xE8)).ToString(),
                new AccelGforceTS(Packet32(18, 0x6B, 0x49, 0xD2, 0x00, 5, 40, 0, 200)).ToString(),
                new AccelMeanStdTS(Packet32(19, 0x6B, 0x49, 0xD2, 0x00, 5, 2, -4, 6, -8, 10, -12, 1, 1, 1, 1, 1, 1, 3)).ToString(),
            };
            InCulture("en-GB", () =>
            {
                Assert.Equal(lines[0], new ModSN2(lines[0].Split(',')).ToString());
                Assert.Equal(lines[1], new Hst_Depth(lines[1].Split(',')).ToString());
            });
            Assert.Equal(lines[2], new Accel3AxisTS(lines[2].Split(',')).ToString());
            Assert.Equal(lines[3], new AccelGforceTS(lines[3].Split(',')).ToString());
            Assert.Equal(lines[4], new AccelMeanStdTS(lines[4].Split(',')).ToString());

            // Twenty-seven columns c0 to c26 and then "0400" as the twenty-eighth. The row's text
            // must keep c20 to c22 together and in order.
            var row = Enumerable.Range(0, 27).Select(i => "c" + i).Concat(new[] { "0400" }).ToList();
            Assert.Contains(",c20,c21,c22,", new ArgosCSVPacket(row).ToString());
        }
    }
}
