/*
 * Frames payloads for the serial link as sync bytes 0xaa 0x55, a 14-byte header (dest, src, len,
 * header CRC), the payload and a 2-byte payload CRC, and parses such frames back one byte at a
 * time. Packet builds outgoing frames through packetize then serialize. PacketParser fills a
 * Packet through SetHeader, AllocateDataBuf and direct writes into its data array. The parser
 * keeps its position in cRead and headerBuffer between calls, and flush rewinds it after every
 * finished or rejected frame. The packet field still holds the result after PACKET_VALID, but the
 * next byte parsed in no_sync clears it, so callers must read it first.
 */
using System;
using System.IO;

namespace SOLLATRA.Communication
{
    public class PacketParser
    {
        public enum SyncState 
        {
            no_sync      = 0,
            phase1_sync  = 1,
            header       = 2,
            data         = 3,
            data_chksum  = 4,
        };
        
        public enum PacketStatus
        {
            PACKET_NOT_COMPLETE              = 0x00,
            PACKET_VALID                     = 0x01,
            PACKET_BAD_SYNC                  = 0x02,
            PACKET_BAD_HEADER_CHECK          = 0x04,
            PACKET_BAD_PAYLOAD_HEADER_CHECK  = 0x08,
        };
        
        public Packet packet;
        
        private SyncState syncState;
        private uint cRead; // index of current read position in array
        private byte[] headerBuffer;
        private ushort dataChecksum;
        
        public PacketParser()
        {
            flush();
            headerBuffer = new byte[Packet.PACKET_HEADER_SIZE];
        }

        /// <summary>
        /// Feeds one byte through the state machine and returns PACKET_NOT_COMPLETE until a frame
        /// ends or is rejected; after any other status the parser is back in no_sync.
        /// </summary>
        public PacketParser.PacketStatus parse(byte data)
        {
            switch (syncState)
            {
                case SyncState.no_sync: 
                    this.packet = null; // SetNULL
                    
                    if (data == Packet.SYNC_CHAR_1)
                    {
                        this.syncState = SyncState.phase1_sync;
                    }
                    break;
                    
                case SyncState.phase1_sync: 
                    if (data == Packet.SYNC_CHAR_2)
                    {
                        this.syncState = SyncState.header;
                        this.packet = new Packet();
                    }
                    else if (data != Packet.SYNC_CHAR_1) // a second 0xaa may start the sync
                    {
                        flush();
                        return (PacketStatus.PACKET_BAD_SYNC);
                    }
                    break;
                    
                // cRead counts bytes after the sync pair, so header bytes land at 0..13, and the
                // same counter goes on through payload and checksum.
                case SyncState.header: 
                    headerBuffer[cRead] = data;
                    this.cRead++;
                    if (this.cRead == Packet.PACKET_HEADER_SIZE)
                    {
                        this.packet = new Packet();
                        this.packet.SetHeader(headerBuffer);
                        if (this.packet.headerCksum != this.packet.calcHeaderChecksum())
                        {
                            flush();
                            return (PacketStatus.PACKET_BAD_HEADER_CHECK);
                        }
                        // An oversized length is rejected with the same status as a header CRC
                        // mismatch, before any buffer is sized from it.
                        if (this.packet.len > Packet.MAX_PACKET_SIZE)
                        {
                            flush();
                            return (PacketStatus.PACKET_BAD_HEADER_CHECK);
                        }
                        this.packet.AllocateDataBuf();
                        // A zero-length payload skips the data state and goes straight to the two
                        // checksum bytes.
                        if (this.packet.len == 0)
                        {
                            this.syncState = SyncState.data_chksum;
                            this.dataChecksum = 0;
                        }
                        else
                        {
                            this.syncState = SyncState.data;
                        }
                    }
                    break;
                    
                case SyncState.data: 
                    // The payload index is the offset past the header: with len 3, bytes arrive at
                    // cRead 14, 15 and 16, and cRead 17 equals 14 + 3, which ends the data state.
                    this.packet.data[cRead - Packet.PACKET_HEADER_SIZE] = data;
                    this.cRead++;
                    if (this.cRead == (Packet.PACKET_HEADER_SIZE + this.packet.len))
                    {
                        this.syncState = SyncState.data_chksum;
                        this.dataChecksum = 0;
                    }
                    break;
                    
                case SyncState.data_chksum: 
                    // Shifts in the two checksum bytes first-byte-high: 0x12 then 0x34 gives
                    // 0x1234.
                    this.dataChecksum <<= 8;
                    this.dataChecksum += data;
                    this.cRead++;
                    if (this.cRead == (Packet.PACKET_HEADER_SIZE + this.packet.len + Packet.CHECKSUM_SIZE))
                    {	// The whole packet has been received
                        // Swaps to the little-endian order BinaryWriter used when writing chksum:
                        // 0x1234 becomes 0x3412, which is compared with the recomputed payload
                        // CRC.
                        ushort temp = (ushort)(this.dataChecksum >> 8);
                        temp |= (ushort)(this.dataChecksum << 8);
                        if (this.packet.calcDataChecksum() != temp)
                        {
                            flush();
                            return (PacketStatus.PACKET_BAD_PAYLOAD_HEADER_CHECK);
                        }
                        this.packet.chksum = temp;
                        flush();
                        return (PacketStatus.PACKET_VALID);
                    }
                    break;
            }
            return (PacketStatus.PACKET_NOT_COMPLETE);
        }
        
        /// <summary>
        /// Exposes the current state, which the test prints next to each status.
        /// </summary>
        public SyncState stat { 
            get { return this.syncState; } 
        }
        
        public void flush()
        { 
            this.cRead = 0;
            this.syncState = SyncState.no_sync;
        }
    }
    
    /// <summary>
    /// Holds one frame's header fields, payload, payload CRC and creation time, and converts it to
    /// and from the wire layout.
    /// </summary>
    public class Packet : ICloneable
    {
        public const uint SURFACE_ID    = 0;
        public const uint BROADCAST_ID  = 0xffffffff;

        public const int  SYNC_CNT      = 2;
        public const byte SYNC_CHAR_1   = 0xaa; 
        public const byte SYNC_CHAR_2   = 0x55; 
        public const int  MAX_PACKET_SIZE = 1024;
        public const int  PACKET_HEADER_SIZE = 14;
        public const int  CHECKSUM_SIZE = 2;
        
        
        private PacketHeader header;
        private byte[] _data;
        private ushort _chksum;
        private DateTime _timestamp;

        public Packet()
        {
            this._data = null; // SetNULL
            // The parser creates its Packet once the header is complete, so for received frames
            // this time marks when the last header byte arrived.
            this._timestamp = DateTime.UtcNow;
        }   
        
        /// <summary>
        /// The header CRC is computed after dest, src and len are set, because calcHeaderChecksum
        /// reads them. The payload is copied, so later changes to the caller's array do not change
        /// the packet.
        /// </summary>
        public void packetize(byte[] data, uint src, uint dest)
        {
            this.header.src = src;
            this.header.dest = dest;
            this.header.len = (uint)data.Length;
            this._data = (byte[])data.Clone();
            this.header.chksum = this.calcHeaderChecksum();
            this._chksum = Checksum.crc16(data);
        }
        
        /// <summary>
        /// BinaryReader reads little-endian, in the order dest, src, len, chksum, matching
        /// serialize; buf must hold at least 14 bytes.
        /// </summary>
        public void SetHeader(byte[] buf)
        {
            MemoryStream ms = new MemoryStream(buf);
            BinaryReader br = new BinaryReader(ms);
            this.header.dest = br.ReadUInt32();
            this.header.src  = br.ReadUInt32();
            this.header.len  = br.ReadUInt32();
            this.header.chksum = br.ReadUInt16();
        }
        
        /// <summary>
        /// Covers only the 12 bytes of dest, src and len, in the same little-endian order as on the
        /// wire, so the header CRC never covers itself.
        /// </summary>
        public ushort calcHeaderChecksum()
        {
            byte[] temp = new byte[12];
            MemoryStream ms = new MemoryStream(temp);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(this.header.dest);
            bw.Write(this.header.src);
            bw.Write(this.header.len);
            return Checksum.crc16(temp);
        }
        
        public ushort calcDataChecksum()
        {
            return Checksum.crc16(this.data);
        }


        /// <summary>
        /// Buffer size is 2 + 14 + len + 2, so a 3-byte payload gives 21 bytes. The payload must
        /// already exist, from packetize or from parsing.
        /// </summary>
        public uint serialize(out byte[] outBuf)
        {	
            outBuf = new byte[(Packet.SYNC_CNT + Packet.PACKET_HEADER_SIZE + this.header.len
                                                     + Packet.CHECKSUM_SIZE)];
            MemoryStream ms = new MemoryStream(outBuf);
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(Packet.SYNC_CHAR_1);
            bw.Write(Packet.SYNC_CHAR_2);
            bw.Write(this.header.dest);
            bw.Write(this.header.src);
            bw.Write(this.header.len);
            bw.Write(this.header.chksum);
            bw.Write(this.data);
            bw.Write(this.chksum);
            return (uint)outBuf.Length;
        }
        
        /// <summary>
        /// Sized from the parsed header length; the parser calls it only after that length has
        /// passed the 1024-byte limit.
        /// </summary>
        public void AllocateDataBuf()
        {
            this._data = new byte[this.header.len];
        }

        #region Accessors
        public uint src 
        {
            get { return this.header.src; }
        }

        public uint dest 
        {
            get { return this.header.dest; }
        }
            
        public uint len 
        {
            get { return this.header.len; }
        }
        
        public ushort headerCksum 
        {
            get { return this.header.chksum; }
        }
        public        ushort chksum 
        {
            get { return this._chksum; }
            set { this._chksum = value; }
        }
        public DateTime timestamp 
        {
            get { return _timestamp; }
        }
        
        public byte[] data 
        {
            get { return _data; }
        }
        #endregion
        
        #region ICloneable Members

        /// <summary>
        /// The payload array is copied so the clone's data is independent of the original. The
        /// original timestamp is kept rather than taking a new one.
        /// </summary>
        public object Clone()
        {
            Packet p = new Packet();
            p.header = this.header;
            p._data = (byte[])this.data.Clone();
            p._chksum = this.chksum;
            p._timestamp = this.timestamp;
            return (p);
        }

        #endregion
    }
}
