/*
 * Builds packets from a scope's descriptors. Create looks up a descriptor by type id, turns each
 * named field in its structure into a field object chosen by behavior, and wraps them in a Packet
 * bound to the scope. CreateFromBytes and CreateFromParts call Create with the type taken from the
 * first byte or the first text value, then fill the packet. Ids with no descriptor become
 * SDPT_UNKNOWN packets whose TYPE byte is set to 239 and whose UNKNOWN_DATA keeps the raw input. A
 * missing field descriptor or a failed fill returns an SDPT_ERROR packet carrying a message, while
 * a missing SDPT_ERROR or SDPT_UNKNOWN definition throws PacketException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NLog;

namespace GardeVia.Tagging.Packets.Neo
{
    public class PacketFactory : IPacketFactory
    {
        private Logger FactoryLogger;
        
        public PacketFactory(IPacketScope scope)
        {
            this.FactoryLogger = NLog.LogManager.GetLogger("FactoryLogger");
            if (scope == null)
                throw new ArgumentNullException("scope");
            this.Scope = scope;
        }

        public IPacketScope Scope { get; set; }

        /// <summary>
        /// Adds one field whose ordinal is its position in the descriptor's structure, except Blank
        /// fields, which get -1 so Packet.Parse skips them while Decode still reads them. The index
        /// still advances past a blank field, so ordinals can skip a value; Parse only sorts them,
        /// so gaps are harmless. Fields start with no parent, which the Packet constructor sets. An
        /// unknown behavior throws NotSupportedException.
        /// </summary>
        private static void CreateField(List<IPacketField> fields, int index, PacketFieldDescriptor fd)
        {
            switch (fd.Behavior)
            {
                case PacketFieldBehavior.Numeric:
                    fields.Add(new NumericField(null, index, fd));
                    break;
                case PacketFieldBehavior.String:
                    fields.Add(new StringField(null, index, fd));
                    break;
                case PacketFieldBehavior.Time:
                    fields.Add(new TimeField(null, index, fd));
                    break;
                case PacketFieldBehavior.Type:
                    fields.Add(new TypeField(null, index, fd));
                    break;
                case PacketFieldBehavior.Blank:
                    fields.Add(new BlankField(null, -1, fd));
                    break;
                case PacketFieldBehavior.DailyStatus:
                    fields.Add(new DailyStatusField(null, index, fd));
                    break;
                case PacketFieldBehavior.SamStatus:
                    fields.Add(new SamStatusField(null, index, fd));
                    break;
                case PacketFieldBehavior.AccelScaled:
                    fields.Add(new AccelScaledField(null, index, fd));
                    break;
                default:
                    throw new NotSupportedException("Behavior not supported");
            }

        }

        /// <summary>
        /// Builds the SDPT_ERROR packet and fills it by parsing the two values "SDPT_ERROR" and the
        /// message, so its structure must have exactly two ordinal fields, the type field lowest. A
        /// missing field here throws instead of building another error packet, which would recurse.
        /// </summary>
        public IPacket CreateError(string message)
        {
            PacketDescriptor pd = this.Scope.GetErrorPacketDescriptor();
            if (pd == null)
                throw new PacketException("Creation Failed: Missing SDPT_ERROR definition");
            List<IPacketField> fields = new List<IPacketField>();
            int index = 0;
            foreach (string fieldname in pd.Structure)
            {
                PacketFieldDescriptor fd = this.Scope.GetFieldByName(fieldname);
                if (fd == null)
                    throw new PacketException(string.Format("Creation Failed: Missing field type {0} required for SDPT_ERROR", fieldname));

                CreateField(fields, index, fd);
                index++;
            }
            IPacket result = new Packet(fields);
            result.Scope = this.Scope;
            string errMessage = string.Format("SDPT_ERROR,{0}", message);
            if (!result.Parse(new string[] { "SDPT_ERROR", message }))
                throw new PacketException(string.Format("Creation Failed: Error packet could not parse {0}", errMessage));
            return result;
        }

        /// <summary>
        /// Unlike Packet.DecodeType this reads bytes[0] directly, so an empty array throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static int DecodeType(byte[] bytes)
        {
            return ((int)bytes[0]);
        }

        /// <summary>
        /// Returns an empty packet of the requested type and falls back to the SDPT_UNKNOWN
        /// descriptor when no packet has that id. A field name missing from the scope yields an
        /// error packet instead of an exception.
        /// </summary>
        public IPacket Create(int typeId)
        {
            IPacket result = null;
            if (this.Scope == null)
                throw new InvalidOperationException("No Scope");
            PacketDescriptor pd = this.Scope.GetPacketById(typeId);
            if (pd == null)
            {
                pd = this.Scope.GetUnknownPacketDescriptor();
                if (pd == null)
                    throw new PacketException("Creation Failed: Missing SDPT_UNKNOWN definition");
            }
            this.FactoryLogger.Trace("Creating {0}", pd.TypeName);
            int index = 0;
            List<IPacketField> fields = new List<IPacketField>();
            foreach (string fieldname in pd.Structure)
            {
                PacketFieldDescriptor fd = this.Scope.GetFieldByName(fieldname);
                if (fd == null)
                    return CreateError(string.Format("Creation Failed: Missing field type {0} for {1}", fieldname, pd.TypeName));
                CreateField(fields, index, fd);
                
                index++;
            }
            result = new Packet(fields);
            // When the fallback served a different id, TYPE is decoded from the single byte 239,
            // the value both CreateFrom methods test to detect an unknown packet. A request for
            // SDPT_UNKNOWN's own id is left unmarked.
            if (pd.TypeName == "SDPT_UNKNOWN" && typeId != pd.TypeId)
            {
                using(var memoryStream = new MemoryStream(new byte[]{ 239 }))
                {
                    result.Fields.First(f => f.TypeName == "TYPE").Decode(memoryStream, true);
                }
            }

            // Error packets built here get TYPE from byte 251; CreateError sets TYPE by parsing
            // the name instead.
            if (pd.TypeName == "SDPT_ERROR")
            {
                using (var memoryStream = new MemoryStream(new byte[] { 251 }))
                {
                    result.Fields.First(f => f.TypeName == "TYPE").Decode(memoryStream, true);
                }
            }


            // Scope must be set before any caller parses or names the TYPE field, because
            // TypeField resolves names through Parent.Scope.
            result.Scope = this.Scope;
            return result;
        }

        /// <summary>
        /// Picks one of three paths from the TYPE of the empty packet. An error packet fills only
        /// its second field from the bytes after the first. An unknown packet stores the whole
        /// input as hex in UNKNOWN_DATA without decoding it. Any other packet decodes every field
        /// and becomes an error packet if that fails.
        /// </summary>
        public IPacket CreateFromBytes(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            FactoryLogger.Trace("Creating packet from bytes: [{0}]", string.Join<byte>(",",bytes));
            int typeId = PacketFactory.DecodeType(bytes);
            IPacket result = this.Create(typeId);

            StandardPacket sPacket = new StandardPacket(result);

            if (sPacket.GetField("TYPE").GetValue<string>( )== "SDPT_ERROR")
            {
                using(MemoryStream memoryStream = new MemoryStream(bytes))
                {
                    // Skips the type byte so that only the field at index 1 reads from the second
                    // byte on.
                    memoryStream.ReadByte();
                    result.Fields[1].Decode(memoryStream, false);
                }
            }
            else if (sPacket.GetField("TYPE").GetValue<int>() == 239 && PacketFactory.DecodeType(bytes) != 239)
            {
                // Each byte becomes two uppercase hex digits with no separator, e.g. {0x0A, 0xFF}
                // gives "0AFF".
                sPacket.GetField("UNKNOWN_DATA").Parse(string.Join("", from b in bytes select b.ToString("X2")));
                return result;
            }
            else
            {
                // The failure message lists the bytes in decimal joined by '-', e.g. {10, 255}
                // gives [10-255].
                if (!result.Decode(bytes))
                    return CreateError(string.Format("Could not fill {0} with [{1}]", sPacket.GetField("TYPE").GetValue<string>(), string.Join<byte>("-", bytes)));
            }

            return result;
            
        }

        /// <summary>
        /// parts[0] is the packet name, and the whole array, name included, is parsed into the
        /// packet's ordinal fields, so its length must equal that field count.
        /// </summary>
        public IPacket CreateFromParts(string[] parts)
        {
            if (parts == null)
                throw new ArgumentNullException("line");
            if (parts.Length < 1)
                throw new ArgumentException("parts");
            FactoryLogger.Trace("Creating packet from parts: [{0}]", string.Join("-",parts));
            PacketDescriptor pd = this.Scope.GetPacketByName(parts[0]);
            // An undefined name asks Create for id -1, which no packet has, so Create falls back to
            // SDPT_UNKNOWN and marks it with 239.
            IPacket result = this.Create(pd == null ? -1 : pd.TypeId);

            StandardPacket sPacket = new StandardPacket(result);

            // An SDPT_ERROR name returns the packet from Create without parsing the remaining
            // parts.
            if (sPacket.GetField("TYPE").GetValue<string>()== "SDPT_ERROR")
            {
                return result; // Return the unparsed SDPT_ERROR.
            }
            else if (sPacket.GetField("TYPE").GetValue<int>() == 239)
            {
                // The unknown packet keeps every part rejoined with commas, e.g. {"FOO","1","2"}
                // stores "FOO,1,2".
                sPacket.GetField("UNKNOWN_DATA").Parse(string.Join(",", parts));

                return result;
            }
            else
            {
                // A count mismatch or a field that rejects its text turns into an error packet
                // naming parts[0].
                if (!result.Parse(parts))
                    return CreateError(string.Format("Could not fill {0} with [{1}]", parts[0], string.Join("-", parts)));
            }
            return result;
        }
    }
}
