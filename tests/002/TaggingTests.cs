/*
 * Exercises the tagging library on fixture files in the data folder beside this source file. It
 * covers .drl raw logs written and read back, Argos CSV exports and legacy SeaDock text turned
 * into raw logs, packets decoded from bytes into named fields and encoded again, and the status
 * types formatted and parsed. Factory loads packets.json into a PacketScope, asserts that it
 * validates, and builds the PacketFactory that several tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GardeVia.Core;
using GardeVia.Tagging;
using GardeVia.Tagging.Packets;
using GardeVia.Tagging.Packets.Neo;
using Xunit;

namespace Tests.Tagging
{
    public class TaggingTests
    {
        /// <summary>
        /// CallerFilePath makes the data folder relative to this test file, not to the working
        /// directory.
        /// </summary>
        static string Data(string name, [CallerFilePath] string here = "")
        {
            return Path.Combine(Path.GetDirectoryName(here), "data", name);
        }

        static PacketFactory Factory()
        {
            var scope = PacketScope.Load(Data("packets.json"));
            // A packets.json that fails validation makes every test that builds a factory fail
            // here, before any decoding is checked.
            Assert.True(scope.Validate());
            return new PacketFactory(scope);
        }

        // L4
        [Fact]
        public void RawLogRoundTripsThroughDrlFile()
        {
            // A fixed temp name, so each run overwrites the previous file.
            var path = Path.Combine(Path.GetTempPath(), "h002_roundtrip.drl");
            var log = new RawLog(path) { Source = "SeaDock", SourceVersion = new Version(3, 1, 0, 0) };
            log.Entries.Add(new RawLogEntry { PacketData = "1A05", TagData = new RawLogTagData { Firmware = new Version(2, 5), TagSerialNumber = 1024, ClockOffset = -3 } });
            // The writer is disposed before loading, so the contents are flushed to disk.
            using (var sw = File.CreateText(path))
                RawLog.Serialize(log, sw);

            var back = new GardeViaRawLogLoader().LoadLog(new FileInfo(path));

            // Checks that the file on disk holds the firmware version as the JSON string "2.5",
            // not only that it survives the round trip.
            Assert.Contains("\"Firmware\":\"2.5\"", File.ReadAllText(path));
            Assert.Equal(new Version(3, 1, 0, 0), back.SourceVersion);
            // The loader records the full path of the file it read.
            Assert.Equal(new FileInfo(path).FullName, back.FilePath);
            var tag = back.Entries.Single().TagData;
            Assert.Equal(new Version(2, 5), tag.Firmware);
            Assert.Equal(1024, tag.TagSerialNumber);
            Assert.Equal(-3.0, tag.ClockOffset);
        }

        // L5
        [Fact]
        public void ArgosCsvExportBecomesRawLogPerPass()
        {
            var log = new DirectDownloadArgosLogLoader("user1").LoadLog(new FileInfo(Data("argos.csv")));

            // The PacketData of the three entries is checked in order.
            Assert.Equal(new[] { "1A010203", "1A040506", "1A0708" }, log.Entries.Select(e => e.PacketData));
            // The log gets a .drl path named after the CSV file.
            Assert.EndsWith("argos.drl", log.FilePath);
            var first = log.Entries[0].ArgosData;
            Assert.Equal("user1", first.Username);
            Assert.Equal(123456, first.Platform);
            // ToUniversalTime leaves a Utc value unchanged and converts a Local or Unspecified
            // one, so both sides compare as UTC instants.
            Assert.Equal(new DateTime(2016, 5, 1, 11, 59, 0), first.PassMinMessageDate.ToUniversalTime());
            Assert.Equal(new DateTime(2016, 5, 2, 8, 0, 0), log.Entries[2].ArgosData.PassMinMessageDate.ToUniversalTime());
        }

        // L6
        [Fact]
        public void LegacyLogIsReencodedAsPackets()
        {
            var scope = PacketScope.Load(Data("packets.json"));
            var log = new LegacySeaDockCSVLoader(scope, "test", new Version(1, 0)).LoadLog(new FileInfo(Data("legacy.txt")));

            // The first of the three entries is the well-formed packet; the other two are checked
            // by the next test.
            Assert.Equal(3, log.Entries.Count);
            // Values re-encoded, checksum recomputed over the new bytes.
            Assert.Equal("1A050000A8C054600C800C1C00140019000FD4", log.Entries[0].PacketData);
            var tag = log.Entries[0].TagData;
            Assert.Equal(1024, tag.TagSerialNumber);
            Assert.Equal(7, tag.UserId);
            Assert.Equal(new Version(2, 5), tag.Firmware);
            Assert.Equal(-3.0, tag.ClockOffset);
            // DateTime equality compares ticks only and ignores Kind, so the UTC kind needs its
            // own assert.
            Assert.Equal(DateTimeKind.Utc, tag.DownloadDate.Kind);
            Assert.Equal(new DateTime(2016, 5, 1, 12, 0, 0), tag.DownloadDate);
        }

        [Fact]
        public void LegacyLinesOfUnknownTypeOrWrongLengthBecomeUnknownAndErrorPackets()
        {
            var factory = Factory();
            var log = new LegacySeaDockCSVLoader(factory.Scope, "test", new Version(1, 0)).LoadLog(new FileInfo(Data("legacy.txt")));

            // Entries hold hex text, so each is turned back into bytes and decoded to see which
            // packet type the loader wrote.
            var unknown = new StandardPacket(factory.CreateFromBytes(HexProvider.GetBytes(log.Entries[1].PacketData)));
            Assert.Equal("SDPT_UNKNOWN", unknown.GetField("TYPE").GetValue<string>());
            var error = new StandardPacket(factory.CreateFromBytes(HexProvider.GetBytes(log.Entries[2].PacketData)));
            Assert.Equal("SDPT_ERROR", error.GetField("TYPE").GetValue<string>());
            // The error text starts with the expected type and the number of values the line had.
            Assert.StartsWith("SDPT_SAMDAILY has 3 values", error.GetField("ERROR_MSG").GetValue<string>());
        }

        // L7
        [Fact]
        public void PacketBytesDecodeToNamedFieldsAndBack()
        {
            var factory = Factory();
            var bytes = HexProvider.GetBytes("010557264C0009C411");

            var packet = new StandardPacket(factory.CreateFromBytes(bytes));
            // The string holds the type name, the status as [value]=description, the date as a
            // round-trip UTC string, the temperature with two decimals and the checksum, separated
            // by commas.
            var line = packet.GetOrderedPacketString();

            Assert.Equal("SDPT_TEST,[5]=no noon-storage error,2016-05-01T18:33:36.0000000Z,25.00,17", line);
            Assert.Equal(new[] { "<SDPT_TEST>", "\"tag status bitfield\"", "\"reference date and time\"", "\"temperature (deg C)\"", "\"checksum\"" }, packet.GetOrderedPacketFieldHeaders());
            // Splitting the text form and building from its parts must give back the original
            // bytes, checksum included.
            Assert.Equal(bytes, factory.CreateFromParts(line.Split(',')).GetBytes());
        }

        [Fact]
        public void UndefinedPacketsBecomeUnknownAndShortOnesErrors()
        {
            var factory = Factory();

            // An unknown type name keeps the whole joined line in UNKNOWN_DATA.
            var fromParts = new StandardPacket(factory.CreateFromParts(new[] { "SDPT_NOPE", "1", "2" }));
            Assert.Equal("SDPT_NOPE,1,2", fromParts.GetField("UNKNOWN_DATA").GetValue<string>());

            // An unknown type byte becomes SDPT_UNKNOWN, with the raw bytes as hex text.
            var fromBytes = new StandardPacket(factory.CreateFromBytes(new byte[] { 0x63, 0xAB }));
            Assert.Equal("SDPT_UNKNOWN", fromBytes.GetField("TYPE").GetValue<string>());
            Assert.Equal("63AB", fromBytes.GetField("UNKNOWN_DATA").GetValue<string>());

            // A known type byte with too few bytes after it becomes an SDPT_ERROR packet rather
            // than an exception.
            var tooShort = new StandardPacket(factory.CreateFromBytes(new byte[] { 0x01, 0x05 }));
            Assert.Equal("SDPT_ERROR", tooShort.GetField("TYPE").GetValue<string>());
            Assert.StartsWith("Could not fill SDPT_TEST", tooShort.GetField("ERROR_MSG").GetValue<string>());
        }

        [Theory]
        [InlineData("FA00024142", "AB")]
        [InlineData("FA0000", "")]
        public void SizePrefixedStringsAreWrittenBackAsRead(string hex, string text)
        {
            var packet = Factory().CreateFromBytes(HexProvider.GetBytes(hex));

            Assert.Equal(text, new StandardPacket(packet).GetField("UNKNOWN_DATA").GetValue<string>());
            Assert.Equal(hex, HexProvider.GetString(packet.GetBytes()));
        }

        // L8
        [Fact]
        public void StatusBytesAreDescribed()
        {
            var sam = new SamStatus(166);
            Assert.True(sam.NoDeltaTemp);
            Assert.Equal(TriggerState.Time, sam.Trigger);
            // ToString puts the packed value in brackets, then its parts joined by hyphens.
            Assert.Equal("[166]=5-Time-No Delta Temp", sam.ToString());

            // With no flags set the text is just "ok" after the value.
            Assert.Equal("[0]=ok", ((DailyStatusFlags)0).GetDescription());
            // Each set flag adds its own description, joined by hyphens after the combined value.
            Assert.Equal("[66]=aborted-constant depth release requested", (DailyStatusFlags.Abort | DailyStatusFlags.CDR_Request).GetDescription());
        }

        [Fact]
        public void StatusTextParsesOnlyInTheDescribedForm()
        {
            SamStatus sam;
            // Only the bracketed number is read; the text after = does not need to match.
            Assert.True(SamStatus.TryParse("[166]=anything", out sam));
            Assert.Equal(166, sam.PackedValue);
            Assert.False(SamStatus.TryParse("[300]=x", out sam));
            Assert.False(SamStatus.TryParse("166", out sam));

            DailyStatusFlags flags;
            Assert.True(DailyStatusFlagsExtensions.TryParse("[5]=no noon-storage error", out flags));
            Assert.Equal(DailyStatusFlags.NoNoon | DailyStatusFlags.LogError, flags);
            // A bare number and a number without brackets are both rejected, so only the [n]=text
            // form parses.
            Assert.False(DailyStatusFlagsExtensions.TryParse("5", out flags));
            Assert.False(DailyStatusFlagsExtensions.TryParse("5=lost clock", out flags));
        }
    }
}
