/*
 * Converts a comma-separated Argos direct-download export into an in-memory RawLog whose entries
 * carry Argos metadata and a hex packet string. LoadLog and LoadLogAsync both read the rows
 * through a FileHelpers engine into ArgosLogLine records. They then group the rows by Pass, find
 * the earliest MessageDate in each group and pass it to ToEntry for every row of that group.
 * Values captured by the constructor are copied onto the RawLog or each entry. The asynchronous
 * path differs only in reading its batches on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FileHelpers;

namespace GardeVia.Tagging
{
    public class DirectDownloadArgosLogLoader : PacketLogLoader<RawLog>
    {
        /// <summary>
        /// One CSV row, with the file's first line skipped as a header. FileHelpers binds fields in
        /// declaration order, so reordering or inserting members changes which column each one
        /// reads.
        /// </summary>
        [DelimitedRecord(",")]
        [IgnoreFirst]
        class ArgosLogLine
        {
            public int PlatformNumber;
            public string Platform;
            public int ProgramNumber;
            public string Latitude;
            public string Longitude;
            /// <summary>
            /// Empty numeric cells become NaN here (or -1 for the int fields marked below) instead
            /// of failing the read, so test these with double.IsNaN rather than equality.
            /// </summary>
            [FieldNullValue(double.NaN)]
            public double Heading;
            [FieldNullValue(double.NaN)]
            public double Speed;
            public string LocationQuality;
            public DateTime? LocationDate;
            [FieldNullValue(double.NaN)]
            public double Altitude;
            /// <summary>
            /// Rows sharing this value are grouped as one pass when the loaders compute the
            /// earliest message date.
            /// </summary>
            public int Pass;
            public string Sat;
            public decimal Frequency;
            /// <summary>
            /// Parsed with the round-trip "o" pattern rather than a culture default, so a cell in
            /// any other layout fails the read.
            /// </summary>
            [FieldConverter(ConverterKind.Date, "o")]
            public DateTime MessageDate;
            public int Comp;
            public int Msg;
            public int OverN120;
            public int BestLevel;
            [FieldNullValue(double.NaN)]
            public double DeltaFrequency;
            public string LongitudeSol1;
            public string LatitudeSol1;
            public string LongitudeSol2;
            public string LatitudeSol2;
            [FieldNullValue(-1)]
            public int LocationIndex;
            [FieldNullValue(-1)]
            public int NOPC;
            [FieldNullValue(double.NaN)]
            public double ErrorRadius;
            [FieldNullValue(double.NaN)]
            public double SemiMajor;
            [FieldNullValue(double.NaN)]
            public double SemiMinor;
            [FieldNullValue(double.NaN)]
            public double Orientation;
            [FieldNullValue(-1)]
            public int GDOP;
            public string Alarm;
            /// <summary>
            /// The sensor columns are nullable so a row may end its payload early; ToEntry keeps
            /// them only up to the first empty one.
            /// </summary>
            public byte? Sensor01;
            public byte? Sensor02;
            public byte? Sensor03;
            public byte? Sensor04;
            public byte? Sensor05;
            public byte? Sensor06;
            public byte? Sensor07;
            public byte? Sensor08;
            public byte? Sensor09;
            public byte? Sensor10;
            public byte? Sensor11;
            public byte? Sensor12;
            public byte? Sensor13;
            public byte? Sensor14;
            public byte? Sensor15;
            public byte? Sensor16;
            public byte? Sensor17;
            public byte? Sensor18;
            public byte? Sensor19;
            public byte? Sensor20;
            public byte? Sensor21;
            public byte? Sensor22;
            public byte? Sensor23;
            public byte? Sensor24;
            public byte? Sensor25;
            public byte? Sensor26;
            public byte? Sensor27;
            public byte? Sensor28;
            public byte? Sensor29;
            public byte? Sensor30;
            public byte? Sensor31;
            /// <summary>
            /// Builds one entry for this row. minMsgDate is the earliest MessageDate among rows
            /// with the same Pass, which the caller supplies because a single row cannot know it.
            /// </summary>
            public RawLogEntry ToEntry(string username, DateTime minMsgDate)
            {
                var sensorBytes = new byte?[]
                    {
                        Sensor01,
                        Sensor02,
                        Sensor03,
                        Sensor04,
                        Sensor05,
                        Sensor06,
                        Sensor07,
                        Sensor08,
                        Sensor09,
                        Sensor10,
                        Sensor11,
                        Sensor12,
                        Sensor13,
                        Sensor14,
                        Sensor15,
                        Sensor16,
                        Sensor17,
                        Sensor18,
                        Sensor19,
                        Sensor20,
                        Sensor21,
                        Sensor22,
                        Sensor23,
                        Sensor24,
                        Sensor25,
                        Sensor26,
                        Sensor27,
                        Sensor28,
                        Sensor29,
                        Sensor30,
                        Sensor31,

                    };
                // Bytes are taken in column order until the first empty cell, and anything after a
                // gap is dropped. With Sensor01=1, Sensor02=171, Sensor03 empty and Sensor04=5,
                // the list is [1, 171].
                var sensorBytesNonNull = new List<byte>();
                foreach (var b in sensorBytes)
                {
                    if (!b.HasValue)
                    {
                        break;
                    }
                    sensorBytesNonNull.Add(b.Value);
                }
                // CollectionDoppler is fixed at NaN. PacketData is each kept byte as two uppercase
                // hex digits, so [1, 171] becomes "01AB" and an empty list gives an empty string.
                var entry = new RawLogEntry()
                {
                    ArgosData = new RawLogArgosData()
                    {
                        CollectionDoppler = double.NaN,
                        CollectionLevel = this.BestLevel,
                        DiagErrorRadius = this.ErrorRadius,
                        DiagOrientation = this.Orientation,
                        DiagSemiMajor = this.SemiMajor,
                        DiagSemiMinor = this.SemiMinor,
                        LocationQuality = this.LocationQuality,
                        MessageDate = this.MessageDate,
                        PassSatellite = this.Sat,
                        PassMinMessageDate = minMsgDate,
                        Platform = this.PlatformNumber,
                        PlatformName = this.Platform,
                        Program = this.ProgramNumber,
                        Username = username,
                    },
                    PacketData = String.Join("",sensorBytesNonNull.Select(x=>x.ToString("X2")))

                };
                return entry;
            }
        }
        /// <summary>
        /// These values are copied onto each RawLog this loader builds. With the username-only
        /// constructor, the three log-level ones stay at their defaults: null, null and the default
        /// DateTime.
        /// </summary>
        DateTime _generationDate;
        string _source;
        Version _sourceVersion;
        string _username;
        protected DateTime GenerationDate {get {return _generationDate;}}
        protected string Source { get { return _source; } }

        protected Version SourceVersion { get { return _sourceVersion; } }

        public DirectDownloadArgosLogLoader(string username, string source, Version sourceVersion, DateTime generationDate)
        {
            _source = source;
            _username = username;
            _sourceVersion = sourceVersion;
            _generationDate = generationDate;
        }

        public DirectDownloadArgosLogLoader(string username)
        {
            _username = username;
            
        }

        public override RawLog LoadLog(FileInfo filePath)
        {
            var engine = new FileHelperAsyncEngine<ArgosLogLine>();

            // The RawLog gets a sibling path with the .drl extension, so tag1.csv becomes tag1.drl
            // in the same folder; nothing is written to that path here.
            var targetFilePath = Path.GetFileNameWithoutExtension(filePath.FullName);
            targetFilePath = Path.Combine(filePath.Directory.FullName, targetFilePath + ".drl");
            RawLog logCache = new RawLog(targetFilePath) {
                GenerationDate = _generationDate,
                Source = _source,
                SourceVersion = _sourceVersion
            };
            IEnumerable<ArgosLogLine> lines = Enumerable.Empty<ArgosLogLine>();
            // The engine is disposed on leaving this block, after all batches of up to 50 records
            // are read. Reading stops at the first empty batch.
            using (engine.BeginReadFile(filePath.FullName))
            {
                var next = engine.ReadNexts(50);
                while (next.Count() > 0)
                {
                    lines = lines.Concat(next);
                    next = engine.ReadNexts(50);
                }
            }

            // Grouping runs after the file is closed, and each group's minimum MessageDate is
            // stamped on every entry of that group. Pass 3 rows at 10:02, 10:00 and 10:05 all get
            // 10:00. Entries come out grouped by pass, in order of each pass's first appearance,
            // rather than strictly in file order.
            var grps = lines.GroupBy(line => line.Pass);
            foreach (var grp in grps)
            {
                var minDate = grp.Min(x => x.MessageDate);
                foreach (var line in grp)
                {
                    logCache.Entries.Add(line.ToEntry(_username, minDate));
                }
            }
            return logCache;
        }

        /// <summary>
        /// Produces the same result as LoadLog, with one progress report at the start.
        /// </summary>
        public override async Task<RawLog> LoadLogAsync(FileInfo filePath, IProgress<string> progress)
        {
            var engine = new FileHelperAsyncEngine<ArgosLogLine>();
            progress.Report("Loading ARGOS Log");
            var targetFilePath = Path.GetFileNameWithoutExtension(filePath.FullName);
            targetFilePath = Path.Combine(filePath.Directory.FullName, targetFilePath + ".drl");
            RawLog logCache = new RawLog(targetFilePath)
            {
                GenerationDate = _generationDate,
                Source = _source,
                SourceVersion = _sourceVersion
            };
            IEnumerable<ArgosLogLine> lines = Enumerable.Empty<ArgosLogLine>();
            using (engine.BeginReadFile(filePath.FullName))
            {
                // Each batch of up to 50 records is read with ReadNext on a thread-pool task,
                // stopping early at the null that marks end of file. Because each await finishes
                // before the next batch starts, only one task uses the engine at a time.
                var next = await Task.Run(() =>
                    {
                        List<ArgosLogLine> lg = new List<ArgosLogLine>();
                        for (var i = 0; i < 50; i++)
                        {
                            var f = engine.ReadNext();
                            if (f == null)
                            {
                                break;
                            }
                            lg.Add(f);
                        }
                        return lg;
                    });
                
                while (next.Count() > 0)
                {
                    lines = lines.Concat(next);
                    next = await Task.Run(() =>
                    {
                        List<ArgosLogLine> lg = new List<ArgosLogLine>();
                        for (var i = 0; i < 50; i++)
                        {
                            var f = engine.ReadNext();
                            if (f == null)
                            {
                                break;
                            }
                            lg.Add(f);
                        }
                        return lg;
                    });
                }
            }

            // Same pass grouping and minimum-date stamping as LoadLog.
            var grps = lines.GroupBy(line => line.Pass);
            foreach (var grp in grps)
            {
                var minDate = grp.Min(x => x.MessageDate);
                foreach (var line in grp)
                {
                    logCache.Entries.Add(line.ToEntry(_username, minDate));
                }
            }
            return logCache;
        }
    }
}
