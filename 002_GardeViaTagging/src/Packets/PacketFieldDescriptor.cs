/*
 * Configuration for one field type, read from JSON, with enum properties read by name. Width sizes
 * the field's byte buffer, the settings objects configure numeric, string or time behaviour, and
 * TypeDescription builds column headers in StandardPacket.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GardeVia.Tagging.Packets {
    [System.Diagnostics.DebuggerDisplay( "Name = {TypeName}, Behavior = {Behavior}" )]   
    public sealed class PacketFieldDescriptor {

        public string TypeName { get; set; }
        public string TypeDescription { get; set; }
        [JsonConverter( typeof( StringEnumConverter ) )]
        public PacketFieldBehavior Behavior { get; set; }
        public int Width { get; set; }
        [JsonConverter( typeof( StringEnumConverter ) )]
        public PacketFieldDescriptionArguments? TypeDescriptionArgument { get; set; }
        public PacketFieldNumericDescriptor NumericSettings { get; set; }
        public PacketFieldStringDescriptor StringSettings { get; set; }
        public PacketFieldTimeDescriptor TimeSettings { get; set; }
    }
}
