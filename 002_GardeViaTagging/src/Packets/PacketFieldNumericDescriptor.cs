/*
 * Numeric field scaling, where displayed value = raw × Multiplier + Offset, plus whether raw bytes
 * are signed.
 */
namespace GardeVia.Tagging.Packets {
    public class PacketFieldNumericDescriptor {
        public bool IsSigned { get; set; }
        public decimal Offset { get; set; }
        public decimal Multiplier { get; set; }
    }
}
