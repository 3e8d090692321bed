/*
 * Reads a text SeaTag log into a RawLog: a title line, then "label: value" header lines ending at
 * a BEGINNING OF LOG line, then one comma-separated packet per line. LoadLog and LoadLogAsync
 * follow the same steps. Header values are collected in a LegacyLogHeader, which becomes one
 * RawLogTagData object referenced by every entry. Each packet line goes through
 * _parseLegacyPacket, which decodes it with the Retro parser, copies its fields into a packet
 * built by the Neo factory and returns it so its bytes can be stored as hex. Null results, from
 * blank lines, are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GardeVia.Core;
using GardeVia.Tagging.Packets;
using GardeVia.Tagging.Packets.Retro;
using NLog;

namespace GardeVia.Tagging
{
    /// <summary>
    /// Holds header values while a log's header block is parsed. Unset fields keep their defaults
    /// (0, null, default DateTime), and FirmwareVersion stays null when no TAG SW line appears.
    /// </summary>
    public class LegacyLogHeader
    {
        private bool _isValid;
        private DateTime _dlDate;
        private int _sn;
        private int _uid;
        private string _model;
        private int _co;
        private string _hw;
        private string _fw;
        private string _libraryVersion;

        public int DownloadStartingPacket { get; set; }

        public int DownloadCount { get; set; }

        public int SampleInterval { get; set; }

        public bool IsValid { get { return _isValid; } set { _isValid = value; } }

        public string LibraryVersion { get {
            return _libraryVersion;
        } set {
            _libraryVersion = value;
        } }

        public DateTime DownloadDate { get { return _dlDate; } set { _dlDate = value; } }

        public int SerialNumber { get { return _sn; } set { _sn = value; } }

        public int UserId { get { return _uid; } set { _uid = value; } }

        public string Model { get { return _model; } set { _model = value; } }

        public int ClockOffset { get { return _co; } set { _co = value; } }

        public string HardwareVersion { get { return _hw; } set { _hw = value; } }

        public string FirmwareVersion { get { return _fw; } set { _fw = value; } }
    }

    /// <summary>
    /// Loader for the legacy CSV format; the Source and SourceVersion given to the constructor are
    /// stamped on each log it produces.
    /// </summary>
    public class LegacySeaDockCSVLoader : PacketLogLoader<RawLog>
    {
        private IPacketScope _scope;
        private IPacketFactory _factory;

        protected readonly string Source;
        protected readonly Version SourceVersion;

        string source;

        Version _sourceVersion;
        public LegacySeaDockCSVLoader(IPacketScope scope, string source, Version sourceVersion)
        {
            _scope = scope;
            // Output packets are built through the Neo factory for the given scope, while the text
            // line itself is parsed by the static Retro factory.
            _factory = new Packets.Neo.PacketFactory(scope);
            SourceVersion = sourceVersion;
            Source = source;
            
           
        }

        /// <summary>
        /// Turns one data line into a packet, or returns null for a blank or all-comma line so
        /// callers can skip it.
        /// </summary>
        internal IPacket _parseLegacyPacket(string packetLine)
        {
            var _logger = LogManager.GetCurrentClassLogger();
            _logger.Trace("Reading Packet");
            _logger.Trace("Parsing {0}", packetLine);

            if (String.IsNullOrWhiteSpace(packetLine))
            {
                return null;
            }
            // Empty items are dropped, so consecutive commas produce no empty fields and ",,,"
            // gives an empty array.
            var splitLine = packetLine.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (splitLine.Length == 0)
            {
                return null;
            }

            var packetTag = Packets.Retro.PacketFactory.ParsePacket(splitLine, PacketVersions.SEALIB);

            IPacket packet = null;

            // Unknown lines yield a type-250 packet with no fields filled. Error lines copy tag
            // field 1 into packet field 1 and overwrite field 0 with a fixed label. Both return
            // before the general field copy and the checksum handling.
            switch (packetTag.PacketType)
            {
                case PacketNames.UNKNOWN:

                    packet = _factory.Create(250);

                    return packet;
                case PacketNames.ERROR:

                    packet = _factory.Create((int)PacketNames.ERROR);
                    packet.Fields[1].Parse(packetTag.Fields[1].Value);
                    packet.Fields[0].Parse("SDPT_ERROR");
                    return packet;
                default:
                    packet = _factory.Create((int)packetTag.PacketType);
                    break;
            }


            var packetProxy = new StandardPacket(packet);
            // Counts how often each target field name has appeared, so repeated names go to
            // successive instances. With three BIN_ fields, all renamed to BIN8, the first sets
            // BIN8 #0, the next #1, then #2.
            var fieldDupes = new Dictionary<string, int>();

            bool hasChecksum = false;
            bool validChecksum = false;

            // Source field names are mapped to the names the new packet layout uses. HEADER is
            // skipped, and CHECKSUMVALID is not copied but records whether the stored checksum
            // should match.
            foreach (var t in packetTag.Fields)
            {
                var fn = t.Name;

                if (t.Name == "TYPE8")
                {
                    fn = "TYPE";
                }

                if (t.Name == "HEADER")
                {
                    continue;
                }

                if (t.Name == "SFREQ16")
                {
                    fn = "SFRQ16";
                }

                if (t.Name == "HST_START_UTC")
                {
                    fn = "HST_START_UTC32";
                }

                if (t.Name.Contains("BIN_"))
                {
                    fn = "BIN8";
                }

                if (!fieldDupes.ContainsKey(fn))
                {
                    fieldDupes[fn] = -1;
                }

                fieldDupes[fn]++;

                if (t.Name == "CHECKSUMVALID")
                {
                    // Boolean.Parse throws on anything other than true or false in any letter
                    // case, so a malformed flag aborts the whole load.
                    validChecksum = Boolean.Parse(t.Value.ToString());
                    if (validChecksum)
                    {
                        _logger.Trace("Packet requires true checksum");
                    }
                    else
                    {
                        _logger.Trace("Packet requires false checksum");
                    }
                    hasChecksum = true;
                    continue;
                }

                // GetField looks up the n-th instance of the mapped name, where n comes from
                // fieldDupes.
                packetProxy.GetField(fn, fieldDupes[fn]).Parse(t.Value.ToString());
            }

            // The checksum is recomputed only after every field is copied, because it depends on
            // the final packet bytes.
            if (hasChecksum)
            {
                var tb = packetProxy.Packet.GetBytes();
                int c = 0;
                // The length passed to Compute leaves out the last byte, or the last two when the
                // packet ends in a BLANK field, so those trailing bytes do not feed the sum.
                if (packetProxy.Packet.Fields.Last().TypeName == "BLANK")
                {
                    c = ChecksumProvider.SimpleChecksum.Compute(tb, tb.Length - 2);
                    _logger.Trace("Checksum is {0}", c);
                }
                else
                {
                    c = ChecksumProvider.SimpleChecksum.Compute(tb, tb.Length - 1);
                    _logger.Trace("Checksum is {0}", c);
                }
                
                var xsum = packetProxy.GetField("XSUM8", 0);

                // When the source flagged a valid checksum, the computed value is stored;
                // otherwise one less is stored, so the field does not match the computed sum. A
                // computed 90 is stored as 90 or 89.
                if (validChecksum)
                {
                    xsum.Parse(c.ToString());
                    _logger.Trace("stored checksum is {0}", xsum.GetValue<decimal>());
                }
                else
                {
                    xsum.Parse((c - 1).ToString());
                    _logger.Trace("stored checksum is {0}", xsum.GetValue<decimal>());
                }
            }

            return packet;
        }

        /// <summary>
        /// Reads the whole file synchronously: the title check first, then the header block up to
        /// BEGINNING OF LOG, then packet lines to end of file.
        /// </summary>
        public override RawLog LoadLog(FileInfo filePath)
        {
            var targetFilePath = Path.GetFileNameWithoutExtension(filePath.FullName);
            targetFilePath = Path.Combine(filePath.Directory.FullName, targetFilePath + ".drl");

            var logCache = new RawLog(targetFilePath);
            var header = new LegacyLogHeader();

            using (var lr = new StreamReader(new FileStream(filePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read) ))
            {
                // The first line must contain the title text in any letter case; otherwise the
                // load throws before any header is read.
                var line = lr.ReadLine();
                line = line.ToUpperInvariant();
                if (!line.Contains("GARDEVIA SYSTEMS LLC SEATAG LOG FILE"))
                {
                    throw new Exception("Not a valid log file");
                }

                do
                {
                    // Every header line is upper-cased, so labels match in any case, and string
                    // values such as Model and the versions are stored upper-cased.
                    line = lr.ReadLine();
                    line = line.ToUpperInvariant();
                    var kv = line.Split(':');
                    //Fix for sample interval label with : in it

                    if (kv.Length > 2)
                    {
                        // Only the first colon separates label and value and the rest are put
                        // back, so "LABEL: A:B" becomes ["LABEL", " A:B"].
                        var value = String.Join(":", kv.Skip(1).ToArray());
                        kv = new string[] { kv[0], value };
                    }

                    if (kv.Length == 2)
                    {
                        // Commas are stripped from the value, so " 1,200" parses as 1200. Lines
                        // with no colon are ignored.
                        kv[1] = kv[1].Replace(",", "");
                        
                        // Labels are found with Contains on the whole line and checked
                        // independently, so a line holding two labels sets both fields. An integer
                        // value that does not parse throws.
                        if (line.Contains("LOG FROM"))
                        {
                            header.LibraryVersion = kv[1];
                        }

                        if (line.Contains("LOG DOWNLOADED"))
                        {
                            header.DownloadDate = DateTime.Parse(kv[1], null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                        }

                        if (line.Contains("TAG SERIAL"))
                        {
                            header.SerialNumber = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG USER"))
                        {
                            header.UserId = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG MODEL"))
                        {
                            header.Model = kv[1];
                        }

                        if (line.Contains("TAG CLOCK"))
                        {
                            header.ClockOffset = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG HW"))
                        {
                            header.HardwareVersion = kv[1];
                        }

                        if (line.Contains("TAG SW"))
                        {
                            header.FirmwareVersion = kv[1];
                        }

                        if (line.Contains("STARTING PACKET"))
                        {
                            header.DownloadStartingPacket = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("NUMBER OF PACKETS"))
                        {
                            header.DownloadCount = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("SAMPLING INTERVAL"))
                        {
                            header.SampleInterval = Int32.Parse(kv[1]);
                        }
                    }
                } while (!lr.EndOfStream && !line.Contains("BEGINNING OF LOG")
                         && logCache.Entries.Count <= 100000);

                header.IsValid = true;

                // Reaching end of stream here means no packet lines follow, so the file is
                // rejected even if its last line was BEGINNING OF LOG.
                if (lr.EndOfStream)
                {
                    throw new Exception("Not a valid log file");    
                }

                // GenerationDate records the time of this load in UTC, not a value read from the
                // file.
                logCache.GenerationDate = DateTime.UtcNow;
                logCache.Source = Source;
                logCache.SourceVersion = SourceVersion;

                // One RawLogTagData instance is shared by every entry from this file, so changing
                // it through one entry changes it for all. Missing firmware falls back to 0.0.0.0.
                var tagData = new RawLogTagData()
                {
                    ClockOffset = header.ClockOffset,
                    DownloadDate = header.DownloadDate,
                    DownloadInterval = header.SampleInterval,
                    DownloadPacketCount = header.DownloadCount,
                    DownloadStartPacket = header.DownloadStartingPacket,
                    Firmware = Version.Parse(header.FirmwareVersion ?? "0.0.0.0"),
                    Model = header.Model,
                    TagSerialNumber = header.SerialNumber,
                    UserId = header.UserId
                };

                var count = 0;
                // Each remaining line becomes one entry holding the packet bytes as hex; lines
                // that parse to null are skipped without error.
                while (!lr.EndOfStream)
                {
                    var parsableLine = lr.ReadLine();
                    var packet = _parseLegacyPacket(parsableLine);
                    if (packet != null)
                    {
                        logCache.Entries.Add(new RawLogEntry { PacketData = string.Join("", HexProvider.GetString(packet.GetBytes())), TagData = tagData });
                        count++;
                    }
                }
            }
            return logCache;
        }

        /// <summary>
        /// Same steps as LoadLog, with asynchronous line reads and progress reported at the start,
        /// after each packet and at completion. Packet parsing itself runs on the calling context.
        /// </summary>
        public override async Task<RawLog> LoadLogAsync(FileInfo filePath, IProgress<string> progress)
        {
            progress.Report("Loading Legacy Log");
            var targetFilePath = Path.GetFileNameWithoutExtension(filePath.FullName);
            targetFilePath = Path.Combine(filePath.Directory.FullName, targetFilePath + ".drl");

            var logCache = new RawLog(targetFilePath);
            var header = new LegacyLogHeader();

            using (var lr = new StreamReader(new FileStream(filePath.FullName, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                var line = await lr.ReadLineAsync();
                line = line.ToUpperInvariant();
                if (!line.Contains("GARDEVIA SYSTEMS LLC SEATAG LOG FILE"))
                {
                    throw new Exception("Not a valid log file");
                }

                do
                {
                    line = await lr.ReadLineAsync();
                    line = line.ToUpperInvariant();
                    var kv = line.Split(':');
                    //Fix for sample interval label with : in it

                    if (kv.Length > 2)
                    {
                        var value = String.Join(":", kv.Skip(1).ToArray());
                        kv = new string[] { kv[0], value };
                    }

                    if (kv.Length == 2)
                    {
                        kv[1] = kv[1].Replace(",", "");

                        if (line.Contains("LOG FROM"))
                        {
                            header.LibraryVersion = kv[1];
                        }

                        if (line.Contains("LOG DOWNLOADED"))
                        {
                            header.DownloadDate = DateTime.Parse(kv[1], null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal);
                        }

                        if (line.Contains("TAG SERIAL"))
                        {
                            header.SerialNumber = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG USER"))
                        {
                            header.UserId = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG MODEL"))
                        {
                            header.Model = kv[1];
                        }

                        if (line.Contains("TAG CLOCK"))
                        {
                            header.ClockOffset = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("TAG HW"))
                        {
                            header.HardwareVersion = kv[1];
                        }

                        if (line.Contains("TAG SW"))
                        {
                            header.FirmwareVersion = kv[1];
                        }

                        if (line.Contains("STARTING PACKET"))
                        {
                            header.DownloadStartingPacket = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("NUMBER OF PACKETS"))
                        {
                            header.DownloadCount = Int32.Parse(kv[1]);
                        }

                        if (line.Contains("SAMPLING INTERVAL"))
                        {
                            header.SampleInterval = Int32.Parse(kv[1]);
                        }
                    }

                } while (!lr.EndOfStream && !line.Contains("BEGINNING OF LOG")
                     && logCache.Entries.Count <= 100000);

                header.IsValid = true;

                if (lr.EndOfStream)
                {
                    throw new Exception("Not a valid log file");
                }

                logCache.GenerationDate = DateTime.UtcNow;
                logCache.Source = Source;
                logCache.SourceVersion = SourceVersion;

                var tagData = new RawLogTagData()
                {
                    ClockOffset = header.ClockOffset,
                    DownloadDate = header.DownloadDate,
                    DownloadInterval = header.SampleInterval,
                    DownloadPacketCount = header.DownloadCount,
                    DownloadStartPacket = header.DownloadStartingPacket,
                    Firmware = Version.Parse(header.FirmwareVersion ?? "0.0.0.0"),
                    Model = header.Model,
                    TagSerialNumber = header.SerialNumber,
                    UserId = header.UserId
                };

                var count = 0;
                while (!lr.EndOfStream)
                {
                    var parsableLine = await lr.ReadLineAsync();
                    var packet = _parseLegacyPacket(parsableLine);
                    if (packet != null)
                    {
                        logCache.Entries.Add(new RawLogEntry { PacketData = string.Join("", HexProvider.GetString(packet.GetBytes())), TagData = tagData });
                        count++;
                        // One report per packet, carrying the running count of packets added so
                        // far.
                        progress.Report($"Reassembled {count} packets");
                    }
                }
            }
            progress.Report("Reassembly Complete.");
            return logCache;
        }
    }
}
