/*
 * String field settings: a mode read from JSON by enum name and an optional terminator character.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeVia.Tagging.Packets {
    public class PacketFieldStringDescriptor {
        [JsonConverter(typeof(StringEnumConverter))]
        public PacketFieldStringMode StringMode { get; set; }
        public char? StringTerminator { get; set; }
    }
}
