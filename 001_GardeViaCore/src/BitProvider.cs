/*
 * Reads fixed-width integers from a byte array by copying the requested bytes into a BigInteger
 * and narrowing it to the target type. Every ToXxx method passes its width to GetVariableByteInt.
 * That method checks the buffer, takes the slice and can reverse it. The BigInteger constructor
 * then reads the slice as little-endian two's complement.
 */
using System;
using System.Linq;
using System.Numerics;

namespace GardeVia.Core
{
    public static class BitProvider
    {
        private static void _validateBuffer(byte[] buffer, int offset, int requiredLength)
        {
            if(buffer == null)
                throw new ArgumentNullException("buffer");
            // A negative offset enlarges this difference and gets through here; GetVariableByteInt
            // rejects it in the offset check that follows.
            if(buffer.Length - offset < requiredLength)
                throw new ArgumentException("buffer: Not enough space");
        }
        private static void _validateOffset(int offset)
        {
            if(offset < 0)
                throw new ArgumentException("offset: cannot be negative");
        }
        private static void _validateLength(int length)
        {
            if(length < 0)
                throw new ArgumentException("length: cannot be negative");
        }
        
        public static BigInteger GetVariableByteInt(byte[] buffer,int offset,int length,bool reverse)
        {
            _validateBuffer(buffer, offset, length);
            _validateOffset(offset);

            // With reverse false the first byte is least significant, and with reverse true it is
            // most significant, so {0x01, 0x00} gives 1 or 256. A length of 0 yields zero.
            var bytes = buffer.Skip(offset).Take(length);
            if(reverse)
                bytes = bytes.Reverse();
            return new BigInteger(bytes.ToArray());
        }

        public static ulong ToUInt64(byte[] buffer,int offset,bool reverse)
        {
            // Eight signed bytes always fit a long. The unchecked cast to ulong keeps the bit
            // pattern, so eight 0xFF bytes give ulong.MaxValue rather than -1.
            return (ulong)((long)GetVariableByteInt(buffer,offset,8,reverse));
        }
        public static long ToInt64(byte[] buffer,int offset,bool reverse)
        {
            return (long)GetVariableByteInt(buffer, offset, 8, reverse);
        }
        public static uint ToUInt32(byte[] buffer,int offset,bool reverse)
        {
            return (uint)((int)GetVariableByteInt(buffer, offset, 4, reverse));
        }
        public static int ToInt32(byte[] buffer,int offset,bool reverse)
        {
            return (int)GetVariableByteInt(buffer, offset, 4, reverse);
        }

        public static uint ToUInt24(byte[] buffer,int offset,bool reverse)
        {
            // Three bytes are read as signed, so FF FF FF becomes -1; the mask drops the
            // sign-extended top byte and leaves 0xFFFFFF.
            return (uint)((int)GetVariableByteInt(buffer, offset, 3, reverse)) & 0xFFFFFF;
        }
        public static int ToInt24(byte[] buffer,int offset,bool reverse)
        {
            // Unlike ToUInt24 the sign is kept, so 80 00 00 read with reverse true gives -8388608.
            return (int)GetVariableByteInt(buffer, offset, 3, reverse);
        }

        public static ushort ToUInt16(byte[] buffer,int offset,bool reverse)
        {
            return (ushort)((short)GetVariableByteInt(buffer, offset, 2, reverse));
        }
        public static short ToInt16(byte[] buffer,int offset,bool reverse)
        {
            return (short)GetVariableByteInt(buffer, offset, 2, reverse);
        }

        public static byte ToUInt8(byte[] buffer,int offset)
        {
            // A single byte has no byte order, so no reverse flag is taken.
            return (byte)((sbyte)GetVariableByteInt(buffer, offset, 1,false));
        }
        public static sbyte ToInt8(byte[] buffer,int offset)
        {
            return (sbyte)GetVariableByteInt(buffer, offset, 1,false);
        }
    }
}
