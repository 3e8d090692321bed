/*
 * Stores a text field as raw bytes in one of two working layouts: fixed width, where exactly Width
 * ASCII bytes are read or parsed, and size prefix, where a two-byte length comes before the text
 * and Width changes with each value. Stream decoding goes through FillInternal and text input
 * through ParseInternal, and both replace BytesInternal; GetStringValue reads those bytes back and
 * drops the prefix in size-prefix mode. CharSuffix passes the constructor but throws
 * NotImplementedException when parsed, filled or read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace GardeVia.Tagging.Packets.Neo
{
    [System.Diagnostics.DebuggerDisplay("{TypeName}")]
    public class StringField : BaseField, IStringField
    {
        /// <summary>
        /// Settings are checked at creation, so a bad descriptor fails here: CharSuffix needs a
        /// terminator and FixedWidth a positive width.
        /// </summary>
        public StringField(IPacket parent, int ordinal, PacketFieldDescriptor descriptor) : base(parent, ordinal, descriptor)
        {
            if (descriptor.StringSettings == null)
                throw new InvalidOperationException("String Settings required for String behavior");
            this.StringMode = descriptor.StringSettings.StringMode;
            switch (this.StringMode)
            {
                case PacketFieldStringMode.CharSuffix:
                    if (!descriptor.StringSettings.StringTerminator.HasValue)
                        throw new PacketException("StringTerminator not specified for StringField in CharSuffix Mode.");
                    this.TerminationCharacter = descriptor.StringSettings.StringTerminator.Value;
                    break;
                case PacketFieldStringMode.FixedWidth:
                    if (descriptor.Width <= 0)
                        throw new PacketException("Invalid width specified for StringField in FixedWidth Mode.");
                    break;
                case PacketFieldStringMode.SizePrefix:
                    break;
                default:
                    throw new PacketException("Invalid StringMode specified");
            }

        }

        public PacketFieldStringMode StringMode { get; protected set; }

        public char TerminationCharacter { get; protected set; }

        protected override bool ParseInternal(string data)
        {
            if (data == null)
                return false;

            switch (this.StringMode)
            {
                case PacketFieldStringMode.SizePrefix:
                    // ASCII encoding turns characters outside that range into '?' bytes.
                    var dataSegment = System.Text.Encoding.ASCII.GetBytes(data).ToList();
                    // BitConverter writes the length in the machine's byte order, which is
                    // little-endian on common platforms; e.g. "AB" gives {0x02, 0x00, 0x41, 0x42}
                    // and Width 4.
                    dataSegment.InsertRange(0, BitConverter.GetBytes((UInt16)data.Length));
                    if (dataSegment.Count != data.Length + 2) //Extended length not implemented
                    {
                        dataSegment.Insert(0, (byte)0);
                    }
                    this.BytesInternal = dataSegment.ToArray();
                    this.Width = this.BytesInternal.Length;
                    break;
                case PacketFieldStringMode.CharSuffix:
                    throw new NotImplementedException();
                case PacketFieldStringMode.FixedWidth:
                    // Fixed-width text must match Width exactly, with no padding; "AB" for width 3
                    // returns false.
                    if (data.Length > this.Width)
                        return false;
                    if (data.Length < this.Width)
                        return false;
                    this.BytesInternal = System.Text.Encoding.ASCII.GetBytes(data);
                    break;
                default:
                    throw new NotSupportedException();
            }
            return true;
        }

        protected override bool FillInternal(Stream data, bool isBigEndianStream)
        {
            byte[] result;
            switch (this.StringMode)
            {
                case PacketFieldStringMode.SizePrefix:
                    // The two length bytes are combined big-endian when isBigEndianStream is true:
                    // {0x00, 0x05} gives 5 big-endian or 1280 little-endian.
                    result = new byte[2];
                    if (!CheckStream(data, 2))
                        return false;
                    data.Read(result, 0, 2);
                    // The prefix is kept in stream order, so Packet.GetBytes passing false writes it
                    // back as it was read.
                    UInt16 length = isBigEndianStream ? (UInt16)((result[0] << 8) | result[1]) : (UInt16)((result[1] << 8) | result[0]);

                    //By protocol a Length Size of zero is valid.
                    if (!CheckStream(data, length))
                        return false;

                    // The stored bytes are the two prefix bytes followed by the text, so Width
                    // becomes length + 2; e.g. length 3 gives a 5-byte field.
                    byte[] temp = result;
                    result = new byte[length + 2];

                    data.Read(result, 2, length);
                    Buffer.BlockCopy(temp, 0, result, 0, 2);
                    this.Width = result.Length;
                    this.BytesInternal = result;
                    break;
                case PacketFieldStringMode.CharSuffix:
                    throw new NotImplementedException();
                case PacketFieldStringMode.FixedWidth:
                    // Returns false without reading when CheckStream rejects the remaining length.
                    if (!CheckStream(data, this.Width))
                        return false;
                    result = new byte[this.Width];
                    data.Read(result, 0, this.Width);
                    this.BytesInternal = result;
                    break;
                default:
                    throw new NotSupportedException();
            }
            return true;
        }


        /// <summary>
        /// e.g. {0x02, 0x00, 0x41, 0x42} gives "AB"; fewer than two bytes make RemoveRange throw.
        /// </summary>
        private string SizePrefixGetValue(byte[] bytes)
        {
            var byteList = bytes.ToList();
            byteList.RemoveRange(0, 2);
            return System.Text.Encoding.ASCII.GetString(byteList.ToArray());
        }

        /// <summary>
        /// Reads the bytes with the same false flag Packet.GetBytes uses for strings, so the prefix
        /// removed in size-prefix mode is the one stored by FillInternal or ParseInternal.
        /// </summary>
        internal static object GetStringValue(BaseField field)
        {
            StringField strField =field as StringField;

            byte[] result = strField.GetBytes(false);
             

            switch (strField.StringMode)
            {
                case PacketFieldStringMode.SizePrefix:
                    return strField.SizePrefixGetValue(result);
                case PacketFieldStringMode.CharSuffix:
                    throw new NotImplementedException();
                case PacketFieldStringMode.FixedWidth:
                    return Encoding.ASCII.GetString(result);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
