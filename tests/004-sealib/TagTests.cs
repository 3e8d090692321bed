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
            var b = new byte[32];
            b[0] = type;
            for (int i = 0; i < bytesFrom1.Length; i++) b[i + 1] = (byte)bytesFrom1[i];
            b[31] = (byte)~b.Take(30).Aggregate(0, (s, x) => s + x);
            return b;
        }

        static Mod ReadMod()
        {
            var mod = new Mod { ID = 123 };
            var fields = DeviceDock.TagFields();
            mod.setOptions(mod.SupportedData.Select(f => fields[f.ToString()]).ToArray());
            return mod;
        }

        // L13: a downloaded packet decoded into its CSV line, in a log with its header.
        [Fact]
        public void PacketIsDecodedIntoTheTagLog()
        {
            byte[] daily = Packet32(4, 1, 0x6B, 0x49, 0xD2, 0x00, 0x54, 0x60, 0x0C, 0x33, 0x0B, 0x86,
                0x00, 0x3B, 0x92, 0x11, 0x94, 0x00, 0x0C, 0x00, 0x7D, 0x09, 0xC4, 0xFF, 0xE2, 0x00, 0x64, 5, 0x00, 0x7B);
            string hex = string.Concat(daily.Select(x => x.ToString("X2")));

            var packet = new ModDaily(SOLLATRA.SeaTag.SeaLib.Tags.Packet.hexStrToBytes(hex.ToCharArray()));
            string path = Path.Combine(Path.GetTempPath(), "h004_taglog.txt");
            var mod = ReadMod();
            using (var log = new Log(mod, path))
                log.WritePacket(packet);

            string[] lines = File.ReadAllLines(path);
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
            File.Delete(path);

            Assert.True(mod.saveConfig());
            Assert.True(mod.saveConfig());

            string text = File.ReadAllText(path);
            Assert.Equal(2, text.Split(new[] { "Northwind Oceanics SeaTag Configuration Log File" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Tag Serial number: 123\r\nTag User Identification number: 77\r\nTag Model: SMOD\r\n", text);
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
            row.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            ArgosConfig.data.Radios.Clear();
            ArgosConfig.data.Radios.Add(new Transmitter());
            ArgosConfig.data.Radios.Add(row);

            ArgosConfig.data.TagConfigRead(mod, EventArgs.Empty);
            ArgosConfig.Save();
            ArgosConfig.data = null;
            Assert.True(ArgosConfig.Load());

            Assert.Equal(new[] { "Tag_SN", "Tag_UID", "TX_Days", "Start", "End" }, names);
            var back = ArgosConfig.data.Radios.Single(t => t.Hex_ID == "12AB3CD");
            Assert.Equal(123, back.Tag_SN);
            Assert.Equal(77, back.Tag_UID);
            Assert.Equal(120, back.TX_Days);
            Assert.Equal(SOLLATRA.SeaTag.SeaLib.Tags.Packet.start.AddSeconds(1802600000).ToString(), back.End);
            Assert.Equal("0", ArgosConfig.data.Radios[0].Hex_ID);
        }

        [Fact]
        public void PacketDecodersReadTheirOwnFields()
        {
            byte[] ms = Packet32(19, 0x6B, 0x49, 0xD2, 0x00, 5,
                2, -4, 6, -8, 10, -12, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 3, 3, 3, 3, 3, -6);
            var accel = new AccelMeanStdTS(ms);
            Assert.True(accel.CheckSumOK);
            Assert.Equal(0.5f, accel.scale);
            Assert.Equal(new[] { 1f, -2f, 3f, -4f, 5f, -6f }, new[] { accel.xMean[0], accel.xStdDev[0], accel.yStdDev[0], accel.yMean[0], accel.zStdDev[0], accel.zMean[0] });
            Assert.Equal(-3f, accel.zMean[3]);

            ms[9] ^= 1;
            Assert.False(new AccelMeanStdTS(ms).CheckSumOK);

            Assert.Equal((byte)SOLLATRA.SeaTag.SeaLib.Tags.Packet.Types.SDPT_GEO2ENG, new Geo2Eng("SDPT_GEO2ENG,1,2,3,,1,1,1,1".Split(',')).type);
            Assert.Equal((byte)SOLLATRA.SeaTag.SeaLib.Tags.Packet.Types.SDPT_GEO2SNS, new Geo2Sns("SDPT_GEO2SNS,1,,1,1,1,1,1".Split(',')).type);
        }
    }
}
