/*
 * Addresses single bits of a byte array through a bit offset, numbering bits from the most
 * significant bit of each byte. It can also repack the viewed bits into a new right-aligned byte
 * array.
 */
namespace GardeVia.Core
{
    public sealed class BitView
    {
        public int BitOffset { get { return _bitOffset; } }
        public int BitLength { get { return _bitLength; } }

        private byte[] _bytes;
        private int _bitOffset;
        private int _bitLength;

        public BitView(byte[] bytes,int bitOffset,int bitLength)
        {
            _bytes = bytes;
            _bitLength = bitLength;
            _bitOffset = bitOffset;
        }

        /// <summary>
        /// Builds a zero-offset view over a new array of size bytes, with every bit set when fill
        /// is true.
        /// </summary>
        public BitView(int size,bool fill)
        {
            _bitOffset = 0;
            _bitLength = size * 8;
            _bytes = new byte[size];
            if (!fill)
                return;

            for(int i =0;i<size;i++)
                _bytes[i] = 0b11111111;
        }
        public bool GetBit(int bit)
        {
            bit = _bitOffset + bit;
            // With offset 3, view bit 2 is absolute bit 5: byte 0, mask 1 << 2 = 0x04.
            return (_bytes[bit / 8] & (1 << (7-(bit % 8)))) != 0;
        }
        public void SetBit(int bit)
        {
            bit = _bitOffset + bit;
            _bytes[bit / 8] |= (byte)(1 << (7-(bit % 8)));
        }
        public void ClearBit(int bit)
        {
            bit = _bitOffset + bit;
            _bytes[bit / 8] &= (byte)~(1 << (7-(bit % 8)));
        }
        public bool this[int bit]
        {
            get
            {
                return this.GetBit(bit);
            }
            set
            {
                if (value)
                    this.SetBit(bit);
                else
                    this.ClearBit(bit);
            }
        }
        /// <summary>
        /// Size 0 picks the fewest bytes that hold BitLength bits. The bits are copied to the end
        /// of the result, so padding sits at the front and is 1s when fill is true. For example, 12
        /// bits with size 0 give 2 bytes, with output bits 4 to 15 holding view bits 0 to 11.
        /// </summary>
        public byte[] GetBytes(int size, bool fill)
        {
            if (size == 0)
                size = (_bitLength + 7) / 8;

            var fixer = new BitView(size, fill);
            for (int j = 0,i = (size * 8) - _bitLength; j < _bitLength && i < size * 8; j++,i++)
            {
                fixer[i] = GetBit(j);
            }
            return fixer._bytes;
        }
    }
}
