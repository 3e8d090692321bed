/*
 * Packet field contract: parent packet and ordinal, typed value access, text parsing, and stream
 * decoding or byte encoding in a chosen byte order.
 */
using System.IO;

namespace GardeVia.Tagging.Packets
{
    public interface IPacketField
    {
        IPacket Parent { get; set; }
        int Ordinal { get; set; }
        string TypeName { get; }
        int Occurance { get; }
        T GetValue<T>();
        bool Parse(string data);
        bool Decode(Stream data, bool isBigEndianStream);
        byte[] GetBytes(bool asBigEndian);
    }
}
