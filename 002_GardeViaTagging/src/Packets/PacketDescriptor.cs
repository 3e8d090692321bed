/*
 * Describes a packet type: its numeric id, its name, and a Structure list of strings that starts
 * empty so it can be filled without null checks.
 */
using System.Collections.Generic;

namespace GardeVia.Tagging.Packets {
    [System.Diagnostics.DebuggerDisplay( "ID = {TypeId}, Name = {TypeName}" )]   
    public sealed class PacketDescriptor {

        public PacketDescriptor() {
            Structure = new List<string>();
        }

        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public List<string> Structure { get; set; }




    }
}
