/*
 * Keeps a packet's type as one byte and maps it to and from packet names through the parent
 * packet's scope. Parsing upper-cases the name, looks it up and stores its id, while reading from
 * a stream takes one byte as it is. GetStringValue goes the other way and returns "SDPT_UNKNOWN"
 * when there is no scope or no packet with that id, so a TYPE of 239 with no matching descriptor
 * reads back as that name.
 */
using System;
using System.IO;

namespace GardeVia.Tagging.Packets.Neo
{
    [System.Diagnostics.DebuggerDisplay("{TypeName}")]
    public class TypeField : BaseField 
    {
        /// <summary>
        /// Width comes from the descriptor through the base constructor, so a TYPE descriptor with
        /// any width other than 1 fails here.
        /// </summary>
        public TypeField(IPacket parent, int ordinal, PacketFieldDescriptor descriptor) : base(parent,ordinal,descriptor)
        {
            if (this.Width != 1)
                throw new PacketException("TypeField Width must be 1");
        }

        /// <summary>
        /// Needs a parent with a scope to look up the name; type ids from 0xFC up cannot be stored in
        /// one byte.
        /// </summary>
        protected override bool ParseInternal(string data)
        {
            if (this.Parent == null || this.Parent.Scope == null)
                return false;
            // e.g. "sdpt_error" is looked up as "SDPT_ERROR".
            var packetType = this.Parent.Scope.GetPacketByName(data.ToUpperInvariant());
            if (packetType == null)
                return false;
            if (packetType.TypeId >= 0xfc)
                throw new NotSupportedException("MultiByte types");
            this.BytesInternal[0] = (byte)packetType.TypeId;
            
            return true;

           
        }

        protected override bool FillInternal(Stream data, bool isBigEndianStream)
        {
            if (!CheckStream(data, 1))
                return false;
            byte key= (byte)data.ReadByte();
            // Bytes 0xFC and up are rejected when read, as in parsing.
            if ( key >= 0xfc)
                return false;

            this.BytesInternal[0] = key;
            return true;

        }

        /// <summary>
        /// Returns the stored byte boxed as a byte, or null when the field is not a TypeField.
        /// </summary>
        internal static object GetIntegerValue(BaseField field)
        {
            TypeField tf = field as TypeField;
            if (tf == null) return null;
            return tf.BytesInternal[0];
        }

        internal static object GetStringValue(BaseField field)
        {
            TypeField tf = field as TypeField;
            if (tf.Parent == null || tf.Parent.Scope == null)
                return "SDPT_UNKNOWN";
            var packetType = tf.Parent.Scope.GetPacketById(tf.GetValue<int>());
            if (packetType == null)
                return "SDPT_UNKNOWN";
            return packetType.TypeName;
        }
    }
}
