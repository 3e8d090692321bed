/*
 * Contract for a set of packet and field descriptors. Callers can look up packets by Int32 type id
 * or by name, look up fields and groups by name, list every name and group, get fixed unknown and
 * error descriptors, and run a Boolean Validate.
 */
using System;
using System.Collections.Generic;

namespace GardeVia.Tagging.Packets
{
    public interface IPacketScope
    {
        PacketDescriptor GetUnknownPacketDescriptor();
        PacketDescriptor GetErrorPacketDescriptor();

        PacketGroup GetPacketGroup(string name);
        PacketFieldGroup GetFieldGroup(string name);
        IEnumerable<PacketGroup> GetPacketGroups();
        IEnumerable<PacketFieldGroup> GetFieldGroups();
        PacketDescriptor GetPacketById(Int32 typeId);
        PacketDescriptor GetPacketByName(string typeName);
        PacketFieldDescriptor GetFieldByName(string typeName);
        IEnumerable<string> GetFieldNames();
        IEnumerable<string> GetPacketNames();
        Boolean Validate();
    }
}
