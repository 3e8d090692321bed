/*
 * Adds a string layout mode and a termination character to IPacketField.
 */
namespace GardeVia.Tagging.Packets
{
    public interface IStringField:IPacketField
    {
        PacketFieldStringMode StringMode { get; }
        char TerminationCharacter { get; } 
    }
}
