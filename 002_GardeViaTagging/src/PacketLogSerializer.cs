/*
 * Defines the RawLog JSON document: a log with generation metadata and a list of entries, each
 * holding a hex packet string plus optional Argos or tag metadata. One static Json.NET serializer
 * handles both directions. FilePath is left out of the JSON and filled in only when loading from a
 * named file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using GardeVia.Core;
using Newtonsoft.Json.Converters;

namespace GardeVia.Tagging
{
    public class RawLog
    {
        private static JsonSerializer _js;

        static RawLog()
        {
            _js = new JsonSerializer();
        }
        public static void Serialize(RawLog log, TextWriter tw)
        {
            // Disposing the JsonTextWriter also closes tw, since Json.NET's CloseOutput defaults
            // to true.
            using (var writer = new JsonTextWriter(tw) {  })
            {
                _js.Serialize(writer, log);
            }
        }

        /// <summary>
        /// FilePath is set to the full path of the file read, whereas Deserialize(TextReader) alone
        /// leaves it null. A file holding JSON null returns null.
        /// </summary>
        public static RawLog Deserialize(string fileName)
        {
            RawLog raw;
            using (var file = File.OpenText(fileName))
            {
                raw = Deserialize(file);
                if (raw != null)
                {
                    raw.FilePath = (new FileInfo(fileName)).FullName;
                }
            }
            return raw;
        }

        public static RawLog Deserialize(TextReader tr)
        {
            using (var reader = new JsonTextReader(tr))
            {
                return _js.Deserialize<RawLog>(reader);
            }
        }

        /// <summary>
        /// Parameterless constructor used by Json.NET; it starts with an empty Entries list and a
        /// null FilePath.
        /// </summary>
        public RawLog() : this(null)
        {
        }

        public RawLog(string targetPath)
        {
            Entries = new List<RawLogEntry>();
            FilePath = targetPath;
        }
        
        public DateTime GenerationDate
        {
            get;
            set;
        }

        [JsonConverter(typeof(VersionConverter))]
        public Version SourceVersion
        {
            get;
            set;
        }

        public string Source { get; set; }

        public List<RawLogEntry> Entries
        {
            get;
            set;
        }

        /// <summary>
        /// Not serialized; it is set by the constructor or by Deserialize(string) and is read-only
        /// outside the class.
        /// </summary>
        [JsonIgnore]
        public string FilePath
        {
            get;
            private set;
        }
    }

    public class RawLogEntry
    {
        public RawLogEntry()
        {
        }

        public string PacketData {get;set;}
        public RawLogArgosData ArgosData {get;set;}

        public RawLogTagData TagData { get; set; }
    }

    public class RawLogArgosData
    {
        public string Username {get;set;}
        
        public string PlatformName { get; set; }

        public int Program { get; set; }

        public int Platform { get; set; }

        public DateTime PassMinMessageDate { get; set; }

        public DateTime MessageDate { get; set; }

        public double CollectionLevel { get; set; }
        public double CollectionDoppler { get; set; }

        public string PassSatellite { get; set; }

        public string LocationQuality { get; set; }

        public double LocationLongitude { get; set; }

        public double LocationLatitude { get; set; }

        public double DiagLatitude { get; set; }

        public double DiagLongitude { get; set; }

        public double DiagErrorRadius { get; set; }

        public double DiagSemiMajor { get; set; }

        public double DiagSemiMinor { get; set; }

        public double DiagOrientation { get; set; }
    }
}
