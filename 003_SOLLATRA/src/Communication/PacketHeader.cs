/*
 * Value type with three uint fields, dest, src and len, and a ushort chksum.
 */
namespace SOLLATRA.Communication
{
    public struct PacketHeader
    {
        public uint dest;
        public uint src;
        public uint len;
        public ushort chksum;
    }
}
