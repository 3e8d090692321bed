using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GardeVia.Core
{
    /// <summary>
    /// Provides functionality for reading and converting raw hexadecimal data (represented as strings)
    /// </summary>
    public static class HexProvider
    {
        /// <summary>
        /// Fills both tables once. _HexToVal holds only uppercase letters, so parsing uppercases
        /// each character first. _ValToHex covers all 256 values, so its lookups never miss.
        /// </summary>
        static HexProvider()
        {
            _HexToVal = new Dictionary<char, byte>();
            _ValToHex = new Dictionary<byte, string>();
            for (char i = 'A'; i <= 'F'; i++)
            {
                // 'A' maps to 10 through 'F' to 15.
                byte b = (byte)((i - 'A') + 10);
                _HexToVal.Add(i, b);
            }
            for (char i = '0'; i <= '9'; i++)
            {
                byte b = (byte)(i - '0');
                _HexToVal.Add(i, b);
            }

            for (int i = 0; i <= byte.MaxValue; i++)
            {
                _ValToHex.Add((byte)i, i.ToString("X2"));
            }
        }
        private static Dictionary<char, byte> _HexToVal;
        private static Dictionary<byte, string> _ValToHex;

        private static void _validateHexData(string hexData)
        {
            if (hexData == null)
                throw new ArgumentNullException("hexData");
            // Each byte takes two characters, so odd lengths are rejected. An empty string passes
            // and yields an empty array.
            if (hexData.Length % 2 != 0)
                throw new ArgumentException("hexData: Invalid Length");
        }
        private static void _validateBuffer(byte[] buffer, int offset, int requiredLen)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            // A negative offset would pass this check, so callers also check the offset
            // separately.
            if (buffer.Length - offset < requiredLen)
                throw new ArgumentException("buffer: Not enough space");
        }
        private static void _validateOffset(int offset, int bufferLen)
        {
            // Only rejects negative offsets; the upper bound is left to _validateBuffer.
            if (offset < 0)
                throw new ArgumentException("offset: cannot be negative");
        }

        /// <summary>
        /// Converts hexdata represented
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="hexData"></param>
        internal static void GetBytesInternal(string hexData, byte[] buffer, int offset)
        {
            _validateOffset(offset, buffer.Length);
            try
            {
                // Integer division would drop a trailing odd character; the public entry points
                // reject odd lengths first.
                for (int i = 0; i < hexData.Length / 2; i++)
                {
                    buffer[i + offset] = (byte)((_HexToVal[char.ToUpper(hexData[i * 2])] << 4) + _HexToVal[char.ToUpper(hexData[(i * 2) + 1])]);
                }
            }
            catch (KeyNotFoundException ex)
            {
                throw new ArgumentException("Invalid character in hexData", ex);
            }
        }
        /// <summary>
        /// Converts a string of hexadecimal values into a byte array
        /// </summary>
        /// <param name="hexData">String of hexadecimal characters. EX: AE3F</param>
        /// <returns>Byte array of raw data</returns>
        public static byte[] GetBytes(string hexData)
        {
            _validateHexData(hexData);
            byte[] data = null;
            ReadBytes(hexData, out data);
            return data;
        }
        /// <summary>
        /// Converts a string of hexadecimal characters into a byte array
        /// </summary>
        /// <param name="hexData">String of hexadecimal characters. EX: FF32AB</param>
        /// <param name="buffer">Out variable of resulting data</param>
        public static void ReadBytes(string hexData, out byte[] buffer)
        {
            _validateHexData(hexData);
            // The result is sized exactly one byte per character pair.
            buffer = new byte[hexData.Length / 2];
            GetBytesInternal(hexData, buffer, 0);
        }
        /// <summary>
        /// Writes a string of hexadecimal data into a byte array
        /// </summary>
        /// <param name="hexData">Hexadecimal data. EX: "FF32AB"</param>
        /// <param name="buffer">Buffer to write data into</param>
        /// <param name="offset">Buffer offset</param>
        public static void ReadBytes(string hexData, byte[] buffer, int offset)
        {
            _validateHexData(hexData);
            // Capacity is checked before any write, so a buffer that is too small throws without
            // being partly filled.
            _validateBuffer(buffer, offset, hexData.Length / 2);
            GetBytesInternal(hexData, buffer, offset);
        }

        /// <summary>
        /// Provides a string representation of some values in a buffer
        /// </summary>
        /// <param name="data">Buffer of data</param>
        /// <returns>Hexadecimal string of the data</returns>
        public static string GetString(byte[] data)
        {
            return GetString(data, 0, data.Length);
        }
        /// <summary>
        /// Provides a string representation of some values in a buffer
        /// </summary>
        /// <param name="data">Buffer of data</param>
        /// <param name="offset">Start index of where to take data from</param>
        /// <param name="len">Amount of buffer data to process</param>
        /// <returns>Hexadecimal string of the data</returns>
        public static string GetString(byte[] data, int offset, int len)
        {
            // Must run before _validateOffset, which reads data.Length. This way null data raises
            // ArgumentNullException.
            _validateBuffer(data, offset, len);
            _validateOffset(offset, data.Length);
            var sb = new StringBuilder();
            // Example: {0x0A, 0xFF} gives "0AFF"; len 0 gives an empty string.
            foreach (var b in data.Skip(offset).Take(len))
            {
                sb.Append(_ValToHex[b]);
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Provides functionality for reading and converting raw hexadecimal data (represented as strings)
    /// </summary>
    [Obsolete("Replaced With GardeVia.Core.HexProvider")]
    public static class HexConverter
    {
        /// <summary>
        /// Only uppercase letters are mapped, so lowercase input throws KeyNotFoundException.
        /// </summary>
        static HexConverter()
        {
            _hexValue = new Dictionary<char, byte>();
            _valueHex = new Dictionary<byte, char>();
            for (byte i = 0; i < 10; i++)
            {
                _hexValue.Add(i.ToString()[0], i);
                _valueHex.Add(i, i.ToString()[0]);
            }
            _hexValue.Add('A', 10);
            _hexValue.Add('B', 11);
            _hexValue.Add('C', 12);
            _hexValue.Add('D', 13);
            _hexValue.Add('E', 14);
            _hexValue.Add('F', 15);
            _valueHex.Add(10, 'A');
            _valueHex.Add(11, 'B');
            _valueHex.Add(12, 'C');
            _valueHex.Add(13, 'D');
            _valueHex.Add(14, 'E');
            _valueHex.Add(15, 'F');
        }

        private static Dictionary<char, byte> _hexValue;
        private static Dictionary<byte, char> _valueHex;

        /// <summary>
        /// Converts a string of hexadecimal characters into a byte array
        /// </summary>
        /// <param name="hexStr">String of hexadecimal characters. EX: AE3F</param>
        /// <returns>Byte array of raw data</returns>
        public static byte[] GetBytes(string hexStr)
        {
            if (hexStr.Length % 2 != 0)
                throw new ArgumentException();
            // Unlike HexProvider, an empty string is rejected here.
            if (hexStr.Length < 2)
                throw new ArgumentException();

            byte[] buffer = new byte[hexStr.Length / 2];
            for (int i = 0; i < hexStr.Length; i += 2)
            {
                int j = i / 2;
                // A non-hex character surfaces as KeyNotFoundException, not ArgumentException.
                buffer[j] = (byte)((_hexValue[hexStr[i]] << 4) + _hexValue[hexStr[i + 1]]);
            }

            return buffer;
        }

        /// <summary>
        /// Converts the first byte of an array to UInt8
        /// </summary>
        public static byte ToUInt8(byte[] buffer, int startByte)
        {
            // All of these readers are big-endian: the byte at startByte is most significant. The
            // last byte read must lie inside the array.
            if (startByte >= buffer.Length)
                throw new ArgumentException();

            return buffer[startByte];
        }
        /// <summary>
        /// Converts the first 2 bytes of an array to UInt16
        /// </summary>
        /// <param name="data">Array of raw data</param>
        /// <param name="startByte">Beginning byte of data</param>
        public static UInt16 ToUInt16(byte[] buffer, int startByte)
        {
            if (startByte + 1 >= buffer.Length)
                throw new ArgumentException();

            // Example: 12 34 gives 0x1234 = 4660.
            return (ushort)((buffer[startByte] << 8) + buffer[startByte + 1]);
        }
        /// <summary>
        /// Converts the first 3 bytes of an array to UInt24
        /// </summary>
        public static UInt32 ToUInt24(byte[] buffer, int startByte)
        {
            if (startByte + 2 >= buffer.Length)
                throw new ArgumentException();

            return (UInt32)((buffer[startByte] << 16) +
                (buffer[startByte + 1] << 8) +
                buffer[startByte + 2]);
        }
        /// <summary>
        /// Converts the first 4 bytes of an array into UInt32
        /// </summary>
        public static UInt32 ToUInt32(byte[] buffer, int startByte)
        {
            if (startByte + 3 >= buffer.Length)
                throw new ArgumentException();

            // Shifting the first byte by 24 can go negative in int, and the cast to UInt32 keeps
            // the bits. FF 00 00 00 gives 4278190080.
            return (UInt32)((buffer[startByte] << 24) +
                (buffer[startByte + 1] << 16) +
                (buffer[startByte + 2] << 8) +
                buffer[startByte + 3]);
        }
        /// <summary>
        /// Converts the first bytes of an array to Int8
        /// </summary>
        /// <returns></returns>
        public static SByte ToInt8(byte[] buffer, int startByte)
        {
            if (startByte >= buffer.Length)
                throw new ArgumentException();

            return (sbyte)buffer[startByte];
        }
        /// <summary>
        /// Converts the first 2 bytes of an array to Int16
        /// </summary>
        /// <param name="buffer">Array of data</param>
        /// <param name="startByte">Index of data to start from</param>
        /// <returns></returns>
        public static Int16 ToInt16(byte[] buffer, int startByte)
        {
            if (startByte + 1 >= buffer.Length)
                throw new ArgumentException();

            // The int sum is truncated to 16 bits, so FF FE gives -2.
            return (Int16)((buffer[startByte] << 8) + buffer[startByte + 1]);
        }
        /// <summary>
        /// Converts the first 3 bytes of an array to Int24
        /// </summary>
        public static Int32 ToInt24(byte[] buffer, int startByte)
        {
            if (startByte + 2 >= buffer.Length)
                throw new ArgumentException();

            Byte[] data = { 0x00, buffer[startByte], buffer[startByte + 1], buffer[startByte + 2] };
            // Sign-extends from the first byte's high bit. FF FF FE gives -2, while 7F FF FF stays
            // 8388607.
            data[0] = (byte)((data[1] > 0x7F) ? 0xFF : 0x00);

            return ((data[0] << 24) +
                (data[1] << 16) +
                (data[2] << 8) +
                data[3]);
        }
        /// <summary>
        /// Converts the first 4 bytes of an array to Int32
        /// </summary>
        public static Int32 ToInt32(byte[] buffer, int startByte)
        {
            if (startByte + 3 >= buffer.Length)
                throw new ArgumentException();

            // The sum wraps in int, so 80 00 00 00 gives int.MinValue.
            return ((buffer[startByte] << 24) +
                (buffer[startByte + 1] << 16) +
                (buffer[startByte + 2] << 8) +
                buffer[startByte + 3]);
        }
    }
}
