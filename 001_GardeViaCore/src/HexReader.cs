/*
 * Wraps the bytes HexConverter.GetBytes yields for a hex string in a MemoryStream and reads
 * fixed-width integers from it in sequence. Each Read method copies its width (1 to 4 bytes) into
 * a reused scratch buffer and passes it to the matching HexConverter decoder, so byte order is
 * whatever HexConverter uses. A short read throws EndOfStreamException.
 */
using System.IO;

namespace GardeVia.Core
{
    public class HexReader : System.IDisposable
    {
        /// <summary>
        /// Owned and disposed by this reader; BaseStream exposes it so callers can check or move
        /// Position between reads.
        /// </summary>
        private Stream _baseStream;
        /// <summary>
        /// Overwritten from index 0 on every read; only the first four bytes are used.
        /// </summary>
        byte[] _buffer;

        public Stream BaseStream { get { return this._baseStream; } }

        public HexReader(string hexString)
        {
            this._baseStream = new MemoryStream(HexConverter.GetBytes(hexString));
            this._buffer = new byte[16];
        }

        public byte ReadByte()
        {
            // MemoryStream.Read returns fewer bytes only near the end, and still consumes them, so
            // after this throws the position is at the end.
            if (this._baseStream.Read(this._buffer, 0, 1) != 1)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToUInt8(this._buffer, 0);
        }
        public ushort ReadUInt16()
        {
            if (this._baseStream.Read(this._buffer, 0, 2) != 2)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToUInt16(this._buffer, 0);
        }
        public uint ReadUInt24()
        {
            // With 5 bytes left, one call succeeds and the next finds only 2 and throws.
            if (this._baseStream.Read(this._buffer, 0, 3) != 3)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToUInt24(this._buffer, 0);
        }
        public uint ReadUInt32()
        {
            if (this._baseStream.Read(this._buffer, 0, 4) != 4)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToUInt32(this._buffer, 0);
        }

        public sbyte ReadSByte()
        {
            if (this._baseStream.Read(this._buffer, 0, 1) != 1)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToInt8(this._buffer, 0);
        }
        public short ReadInt16()
        {
            if (this._baseStream.Read(this._buffer, 0, 2) != 2)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToInt16(this._buffer, 0);
        }
        public int ReadInt32()
        {
            if (this._baseStream.Read(this._buffer, 0, 4) != 4)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToInt32(this._buffer, 0);
        }
        public int ReadInt24()
        {
            if (this._baseStream.Read(this._buffer, 0, 3) != 3)
            {
                throw new EndOfStreamException();
            }

            return HexConverter.ToInt24(this._buffer, 0);
        }

        /// <summary>
        /// From the finalizer disposing is false, so the managed stream, which may already be
        /// finalized, is left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._baseStream.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        ~HexReader()
        {
            this.Dispose(false);
        }
    }
}
