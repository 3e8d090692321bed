/*
 * Computes an 8-bit additive checksum and a 16-bit CRC over a byte array prefix or an ASCII
 * string. Both overload sets funnel into the (data, length) form, which validates with
 * _ensureValid and processes only the first length bytes.
 */
using System;
using System.Text;

namespace GardeVia.Core
{
    public static class ChecksumProvider
    {
        internal static void _ensureValid(byte[] data, int length)
        {
            if (data == null)
                throw new ArgumentNullException("null data");
            if (length < 0)
                throw new ArgumentException("length < 0");
            if (data.Length < length)
                throw new ArgumentOutOfRangeException("length > data.Length");
        }

        public static class SimpleChecksum
        {
            public static byte Compute(byte[] data)
            {
                return Compute(data, data.Length);
            }
            public static byte Compute(string data)
            {
                return Compute(Encoding.ASCII.GetBytes(data));
            }
            public static byte Compute(byte[] data,int length)
            {
                ChecksumProvider._ensureValid(data, length);
                byte sum = 0;
                for (int i = 0; i < length; i++)
                    sum += data[i];
                // The sum wraps modulo 256 and is then inverted, so {0x01, 0x02} sums to 0x03 and
                // returns 0xFC.
                return (byte)~sum;
            }
        }
        public static class CRC16
        {
            /// <summary>
            /// The bit-reversed form of polynomial 0x1021, matching the loop below, which shifts
            /// right and feeds each byte least significant bit first.
            /// </summary>
            const ushort CRC16_POLY = 0x8408;
            public static ushort Compute(byte[] data_p)
            {
                return Compute(data_p, data_p.Length);
            }
            public static ushort Compute(string data)
            {
                return Compute(Encoding.ASCII.GetBytes(data));
            }
            public static ushort Compute(byte[] data_p, int length)
            {
                ChecksumProvider._ensureValid(data_p, length);
                byte i;
                ushort data;
                ushort crc = 0xFFFF;
                uint index = 0;

                // The do-while below would read one byte even for zero length, so empty input
                // returns the complemented start value, 0.
                if (length == 0)
                    return (ushort)~crc;

                do
                {
                    for (i = 0, data = (ushort)(0xff & data_p[index++]);
                         i < 8;
                         i++, data >>= 1)
                    {
                        // The XOR of the CRC's low bit with the next data bit decides whether the
                        // polynomial is applied after the shift.
                        if (((crc & 0x0001) ^ (data & 0x0001)) == 0x0001)
                            crc = (ushort)((crc >> 1) ^ CRC16_POLY);
                        else crc >>= 1;
                    }
                } while (--length > 0);

                crc = (ushort)~crc;
                data = crc;
                // Swaps the two bytes of the complemented CRC, so 0x1234 becomes 0x3412; the cast
                // to ushort drops the bits shifted above 16.
                crc = (ushort)((crc << 8) | ((data >> 8) & 0xff));

                return crc;
            }
        }

    }
}
