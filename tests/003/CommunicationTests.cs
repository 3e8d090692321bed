/*
 * Tests the SOLLATRA serial communication layer. Packets are built with packetize and serialize,
 * then fed byte by byte into a PacketParser; the CRC and a port that fails to open are checked
 * too. Parse keeps only the statuses that finish a frame, each with the parser's packet at that
 * moment. RunMain captures what a type's private static Main prints to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SOLLATRA.Communication;
using SOLLATRA.Communication.Serial;
using Xunit;
using Status = SOLLATRA.Communication.PacketParser.PacketStatus;

namespace Tests.Sollatra
{
    public class CommunicationTests
    {
        static byte[] Serialized(byte[] payload)
        {
            Packet p = new Packet();
            // Source 1234 and destination 5555, as the parser assertions below read them back.
            p.packetize(payload, 1234, 5555);
            byte[] b;
            p.serialize(out b);
            return b;
        }

        // statuses other than NOT_COMPLETE and BAD_SYNC, with the packet of each valid one
        static List<Tuple<Status, Packet>> Parse(IEnumerable<byte> bytes)
        {
            PacketParser pp = new PacketParser();
            List<Tuple<Status, Packet>> r = new List<Tuple<Status, Packet>>();
            foreach (byte b in bytes)
            {
                // The parser is fed one byte at a time, so each finished frame adds exactly one
                // entry.
                Status s = pp.parse(b);
                if (s != Status.PACKET_NOT_COMPLETE && s != Status.PACKET_BAD_SYNC)
                    r.Add(Tuple.Create(s, pp.packet));
            }
            return r;
        }

        static string RunMain(Type t)
        {
            StringWriter w = new StringWriter();
            TextWriter old = Console.Out;
            // Console output goes to the StringWriter and is restored in finally, even if Main
            // throws.
            Console.SetOut(w);
            // Main is looked up as a non-public static method and invoked with no instance and no
            // arguments.
            try { t.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); }
            finally { Console.SetOut(old); }
            return w.ToString();
        }

        [Fact]
        public void SelfTest_PrintsTwoValidPackets()
        {
            // Lines are trimmed, so the expected lines compare without trailing carriage returns
            // or spaces.
            string[] lines = RunMain(typeof(Test)).Split('\n').Select(l => l.Trim()).ToArray();
            int[] valid = Enumerable.Range(0, lines.Length).Where(i => lines[i].Contains("PACKET_VALID")).ToArray();
            Assert.Equal(2, valid.Length);
            foreach (int i in valid)
                Assert.Equal(new[] { "Packet:", "5555", "1234", "3 3", "aa bb cc" }, lines.Skip(i + 1).Take(5));
        }

        [Fact]
        public void PortScan_ReportsNoPortThatDoesNotOpen_AndClosesIt()
        {
            // Mono opens COMn as the path ./COMn; a plain file is no serial port.
            File.WriteAllText("COM249", "");
            try
            {
                Port port = new Port(249, 115200);
                Assert.False(port.Open());
                // Close is called after the failed Open to check that it can still be called
                // without throwing.
                port.Close();
            }
            finally { File.Delete("COM249"); }
        }

        [Fact]
        public void Parser_FindsThePacketAfterAStraySyncByte()
        {
            // 0x11 is noise and the lone 0xaa a sync byte with no frame after it; the parser must
            // resync and report exactly one valid packet.
            List<Tuple<Status, Packet>> r = Parse(new byte[] { 0x11, 0xaa }.Concat(Serialized(new byte[] { 0xaa, 0xbb, 0xcc })));
            Assert.Equal(Status.PACKET_VALID, r.Single().Item1);
            Packet p = r[0].Item2;
            Assert.Equal(5555u, p.dest);
            Assert.Equal(1234u, p.src);
            Assert.Equal(new byte[] { 0xaa, 0xbb, 0xcc }, p.data);
        }

        [Fact]
        public void Parser_RejectsBadChecksumsAndLengths_ThenFindsTheNextPacket()
        {
            byte[] good = Serialized(new byte[] { 0xaa, 0xbb, 0xcc });
            byte[] badPayload = (byte[])good.Clone();
            // The header block is 16 bytes, so index 17 is the middle payload byte; only the
            // payload check fails.
            badPayload[17] ^= 1;
            byte[] badHeader = (byte[])good.Clone();
            // Index 3 lies in the header, so the header check fails.
            badHeader[3] ^= 1;
            byte[] head = { 1, 0, 0, 0, 2, 0, 0, 0, 1, 4, 0, 0 }; // len 1025
            // Even with a correct header CRC, the oversized length is reported as a bad header
            // check, as the third expected status shows.
            byte[] tooLong = new byte[] { 0xaa, 0x55 }.Concat(head).Concat(BitConverter.GetBytes(Checksum.crc16(head))).ToArray();
            // After each bad frame the parser recovers, so the good packet at the end still parses
            // as valid.
            Assert.Equal(new[] { Status.PACKET_BAD_PAYLOAD_HEADER_CHECK, Status.PACKET_BAD_HEADER_CHECK, Status.PACKET_BAD_HEADER_CHECK, Status.PACKET_VALID },
                         Parse(badPayload.Concat(badHeader).Concat(tooLong).Concat(good)).Select(t => t.Item1).ToArray());
        }

        [Fact]
        public void Crc_IsByteSwappedX25_AndFramesTheWireBytes()
        {
            // "123456789" is the usual CRC check input; the expected value is the X.25 result with
            // its two bytes swapped.
            Assert.Equal(0x6E90, Checksum.crc16(Encoding.ASCII.GetBytes("123456789")));
            // Layout: sync AA 55, then destination 5555 (0x15B3), source 1234 (0x04D2) and length
            // 3 as little-endian 32-bit words, a 2-byte header CRC, the payload, then a 2-byte
            // payload CRC.
            Assert.Equal("AA-55-B3-15-00-00-D2-04-00-00-03-00-00-00-B9-A6-AA-BB-CC-68-C7",
                         BitConverter.ToString(Serialized(new byte[] { 0xaa, 0xbb, 0xcc })));
            byte[] empty = Serialized(new byte[0]);
            // With an empty payload, the frame ends in a zero two-byte payload CRC right after the
            // 16-byte header block, and the parser reports length 0.
            Assert.Equal(new byte[] { 0, 0 }, empty.Skip(16));
            Assert.Equal(0u, Parse(empty).Single().Item2.len);
        }
    }
}
