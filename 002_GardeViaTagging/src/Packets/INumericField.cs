/*
 * Marker interface that adds no members to IPacketField and tags numeric fields.
 */
namespace GardeVia.Tagging.Packets
{
    public interface INumericField : IPacketField
    {
    }
}
