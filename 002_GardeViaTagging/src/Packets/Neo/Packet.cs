/*
 * Holds an ordered list of packet fields and moves data into or out of them in three forms: raw
 * bytes read in sequence from one stream, comma-separated text assigned by each field's ordinal,
 * and a byte array built by joining each field's bytes. The constructor takes the field list as
 * its own by copying it and setting each field's Parent to this packet, which lets fields such as
 * the type field reach Scope. Scope is set by the caller after construction, as the factory does.
 */
using GardeVia.Core;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


namespace GardeVia.Tagging.Packets.Neo
{
    public class Packet : IPacket
    {
        public NLog.Logger PacketLogger;
        /// <summary>
        /// Returns the first byte as the type id, or -1 for a null or empty array; for example
        /// {0x05, 0x10} gives 5.
        /// </summary>
        public static int DecodeType(byte[] bytes)
        {
            if (bytes == null)
                return (-1);

            if (bytes.Length == 0)
                return (-1);

            return (int)bytes[0];
        }

        public Packet(IEnumerable<IPacketField> fields)
        {
            PacketLogger = NLog.LogManager.GetLogger("PacketLogger");
            if (fields == null)
                throw new ArgumentNullException("fields");

            PacketLogger.Debug("Creating Packet [{0}]", string.Join(",",fields.Select(field=>field.TypeName)));

            // The list is copied, so later changes to the caller's sequence do not change this
            // packet's fields.
            this.FieldsInternal = new List<IPacketField>(fields);

            foreach (IPacketField field in this.FieldsInternal)
                field.Parent = this;
            
        }

        public IPacketScope Scope { get; set; }

        protected List<IPacketField> FieldsInternal;

        public ReadOnlyCollection<IPacketField> Fields
        {
            get
            {
                // AsReadOnly wraps the internal list, so callers see the field order but cannot
                // add or remove fields.
                return this.FieldsInternal.AsReadOnly();
            }
        }

        public bool Decode(string hexData)
        {
            return this.Decode(HexProvider.GetBytes(hexData));
        }

        /// <summary>
        /// Fields read one after another from a single stream, each taking its own bytes, so field
        /// order must match the byte layout. Decoding stops at the first field that fails and
        /// returns false, leaving earlier fields filled; bytes left after the last field are
        /// ignored.
        /// </summary>
        public bool Decode(byte[] hexData)
        {
            bool error = false;
            PacketLogger.Debug("Filling Packet: {0}", HexProvider.GetString(hexData));

            using (var memoryStream = new MemoryStream(hexData))
            {
                foreach (IPacketField field in this.FieldsInternal)
                {
                    error = !field.Decode(memoryStream, true);
                    if (error)
                    {
                        PacketLogger.Warn("Failed: {0}", field.TypeName);
                        break;
                    }
                }
            }
            return !error;
        }

        public bool Parse(string csvData)
        {
            if (csvData == null)
                throw new ArgumentNullException();

            return this.Parse(csvData.Split(','));
        }

        /// <summary>
        /// Only fields with Ordinal 0 or above take text, in ordinal order, so blank fields built
        /// with ordinal -1 are skipped. The value count must equal that field count exactly; for
        /// example TYPE plus two data fields needs three values, and any other count returns false
        /// before any field is touched.
        /// </summary>
        public bool Parse(string[] csvData)
        {
            PacketLogger.Debug("Parsing Data [{0}]", string.Join(",", csvData));

            var fields = from f in this.FieldsInternal where f.Ordinal >= 0 orderby f.Ordinal select f;
            if (fields.Count() != csvData.Length)
                return false;

            int i = 0;
            foreach (IPacketField field in fields)
            {
                if (!field.Parse(csvData[i]))
                {
                    PacketLogger.Warn("Failed: {0}", field.TypeName);
                    return false;
                }
                i++;
            }
            return true;
        }

        /// <summary>
        /// Fields are written in list order, blank fields included, so the result follows the same
        /// layout that Decode reads.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> result = new List<byte>();
            foreach (IPacketField field in this.Fields)
            {
                // String fields pass false and every other field passes true; StringField relies
                // on this to write its size prefix back unchanged.
                if (field is StringField)
                    result.AddRange(field.GetBytes(false));
                else
                    result.AddRange(field.GetBytes(true));
            }

            return result.ToArray();
        }

    }
}
