using System.Collections.Generic;

namespace GardeVia.Tagging.Packets.Retro
{
    /// <summary>
    /// A packet read from one line of a legacy SeaDock text log: its type and its values, named in
    /// column order.
    /// </summary>
    public class Packet
    {
        public Packet(PacketNames packetType)
        {
            PacketType = packetType;
            Fields = new List<PacketField>();
        }

        public PacketNames PacketType { get; private set; }

        public List<PacketField> Fields { get; private set; }
    }

    public class PacketField
    {
        public PacketField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
