/*
 * Checks PacketParser against noise by building a 3-byte packet, embedding two serialized copies
 * in random bytes and feeding everything to the parser one byte at a time. It prints every status
 * other than PACKET_NOT_COMPLETE, along with the fields and payload of each valid packet.
 */
using System;

using SOLLATRA.Communication;

namespace SOLLATRA.Communication
{
    public class Test
    {
       [MTAThread]
       private static void Main()
        {

        Console.WriteLine("Testing Packet class");
		
	    byte[] msg = {0xaa, 0xbb, 0xcc};

		Packet p = new Packet();

		p.packetize(msg, 1234, 5555);
		
		byte[] p_serialized;

		p.serialize(out p_serialized);
		
		uint noise = 31;
		// The frame is 21 bytes, so the buffer is 31 + 21 + 31 + 21 = 104 bytes, with copies at
		// offsets 31 and 83.
		byte[] mixed = new byte[noise + p_serialized.Length + noise + p_serialized.Length];
		
		// The random noise may itself contain 0xaa, so some BAD_SYNC lines can appear before the
		// valid packets.
		new Random().NextBytes(mixed);

		for (int i = 0; i < p_serialized.Length; i++) {
			mixed[i + noise] = p_serialized[i];
			mixed[i + noise + p_serialized.Length + noise] = p_serialized[i];
		}

		PacketParser pp = new PacketParser();
		for (int i = 0; i < mixed.Length; i++) {
		    PacketParser.PacketStatus	t_status = pp.parse(mixed[i]);
		    if (t_status != PacketParser.PacketStatus.PACKET_NOT_COMPLETE)
		        Console.WriteLine(i + ": " + t_status + " " + pp.stat);
		
		    if (t_status == PacketParser.PacketStatus.PACKET_VALID) {
			Console.WriteLine("Packet: ");
			Console.WriteLine(pp.packet.dest);
			Console.WriteLine(pp.packet.src);
			Console.WriteLine(pp.packet.len + " " +
					  pp.packet.data.Length);
			for (int j = 0; j < pp.packet.data.Length; j++) {
				Console.Write(pp.packet.data[j].ToString("x") + " ");
			}
			Console.WriteLine("\n\n");
		    }
		}
        }
    }
}
