/*
 * Keeps an unrecognised frame as a raw byte copy and writes it out as its bytes in decimal,
 * separated by commas.
 */
using System;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	/// <summary>
	/// Undefined packet.
	/// </summary>
	public class Undefined:Packet {
		
		private byte[] data;
		public Undefined(byte[] str) {
		     type=str[0];
		     // Copies the bytes, so later changes to the caller's array do not affect the output.
		     data = new byte[str.Length];
		     str.CopyTo(data,0);
			description = "Undefined packet type";
			format = "Type,byte 1,byte 2,...,byte n";
			}
		public Undefined() {
			description = "Undefined packet type";
			format = "Type,byte 1,byte 2,...,byte n";
			}

		public override String ToString() {
			string s = "";
			// The type byte comes first: {5,16,255} gives "5,16,255". ToString needs data, which
			// only the byte[] constructor sets.
			for(int i=0;i<data.Length;i++) {
				s += data[i];
				if(i<data.Length-1) s += d;
				}
			return s;
			}
	}
}
