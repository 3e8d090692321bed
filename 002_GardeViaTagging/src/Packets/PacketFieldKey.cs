/*
 * An immutable name and zero-based occurrence pair that selects one of several same-named fields
 * in StandardPacket.GetField.
 */
namespace GardeVia.Tagging.Packets {
    public class PacketFieldKey {
        public readonly string Name;
        public readonly int Occurance;

        public PacketFieldKey(string name, int occurance) {
            Name = name;
            Occurance = occurance;
        }
    }
}
