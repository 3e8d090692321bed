using System;

namespace GardeVia.Tagging.Packets
{
    /// <summary>
    /// Adds a settable display type and an optional, nullable reference date to IPacketField.
    /// </summary>
    public interface ITimeField : IPacketField
    {
        PacketFieldTimeType DisplayType { get; set; }
        DateTime? ReferenceDate { get; set; }
    }
}
