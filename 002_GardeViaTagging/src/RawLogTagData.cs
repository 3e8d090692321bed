using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeVia.Tagging
{
    /// <summary>
    /// Tag settings at download time, stored with each entry of a raw log.
    /// </summary>
    public class RawLogTagData
    {
        public double ClockOffset { get; set; }

        public DateTime DownloadDate { get; set; }

        public int DownloadInterval { get; set; }

        public int DownloadPacketCount { get; set; }

        public int DownloadStartPacket { get; set; }

        [JsonConverter(typeof(VersionConverter))]
        public Version Firmware { get; set; }

        public string Model { get; set; }

        public int TagSerialNumber { get; set; }

        public int UserId { get; set; }
    }
}
