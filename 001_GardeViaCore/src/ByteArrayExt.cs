using System.Linq;

namespace GardeVia.Core
{
    public static class ByteArrayExt
    {
        /// <summary>
        /// Creates a BitView over this byte[]
        /// </summary>
        /// <param name="source">Bytes to view</param>
        /// <param name="bitOffset">Start bit</param>
        /// <param name="bitLength">Amount of bits</param>
        /// <returns></returns>
        public static BitView CreateBitView(this byte[] source, int bitOffset, int bitLength)
        {
            // The view shares source rather than copying it, so writes through it change source.
            return new BitView(source,bitOffset,bitLength);
        }

        /// <summary>
        /// Converts a byte[] to its hexadecimal string representation.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ToHexString(this byte[] source)
        {
            // Two uppercase digits per byte with no separator; an empty array gives an empty
            // string.
            return string.Join("",source.Select(b => b.ToString("X2")));
        }
    }
}
