/*
 * Time field settings: an optional reference date and a display type read from JSON by enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace GardeVia.Tagging.Packets {
    public class PacketFieldTimeDescriptor {
        public DateTime? ReferenceDate { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public PacketFieldTimeType TimeDisplayType { get; set; }
    }
}
