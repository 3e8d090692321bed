/*
 * Packet contract: read-only fields and a scope, filled from bytes or CSV values, and written back
 * to bytes.
 */
using System.Collections.ObjectModel;

namespace GardeVia.Tagging.Packets
{
    public interface IPacket
    {
        ReadOnlyCollection<IPacketField> Fields { get; }
        IPacketScope Scope { get; set; }
        byte[] GetBytes();
        bool Decode(byte[] hexData);
        bool Parse(string[] csvData);
    }
}
