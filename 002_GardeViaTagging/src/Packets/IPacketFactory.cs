/*
 * Maps an integer type id to an IPacket instance.
 */
namespace GardeVia.Tagging.Packets
{
    public interface IPacketFactory
    {
        IPacket Create(int typeId);
    }
}
