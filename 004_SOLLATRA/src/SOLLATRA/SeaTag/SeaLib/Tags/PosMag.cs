/*
 * Decodes a short frame holding one raw magnitude value and writes it as a two-column CSV line.
 * status and receptionTime are not filled from the frame; only the byte[] constructor sets them to
 * defaults.
 */
using System;
using System.IO;
namespace SOLLATRA.SeaTag.SeaLib.
Tags
{
	/// <summary>
	/// Description of SDPT_GEOSNS.
	/// </summary>
	public class PosMag:Packet
	{
		/// <summary>
		/// The header lists one column, ToString writes its one value and the string[]
		/// constructor reads it back.
		/// </summary>
		private const string geoFormat = "SDPT_POSMAG,"+
			"\"magnetic field magnitude daily avg (nT)\"";
		public byte status;
		public DateTime receptionTime;
		public double m_avg;
		
		public PosMag() {
			format = geoFormat;
			size = 19;
			error = false;
			type = (byte)Types.SDPT_POSMAG;
			m_avg = 0;
			}
		
		public PosMag(byte[] str):this() {
			size = 19;
			error = false;
			type = (byte)Types.SDPT_POSMAG;
			status = 0;
			receptionTime = new System.DateTime();
			m_avg = 0;
			format = geoFormat;
			Parse(str,0);

			}
		public PosMag(string[] str) {
			format = geoFormat;
			type = (byte)Types.SDPT_POSMAG;
			double.TryParse(str[1],out m_avg);
		}
		
		public void Parse(byte[] str,int i) {
			
			var ms = new MemoryStream(str,i,str.Length-i);
		
			var r = new BinaryReader(ms);
		
			if(getByte(str,i+0) != type) error = true;
			// Big-endian unsigned 16-bit value at i+1 to i+2, kept unscaled: bytes 01 F4 give 500.
			m_avg = getuShort(str,i+1);
            r.Dispose();	
		}
		
		public override string ToString() {

            // Ends the line with CRLF; m_avg is formatted in the current culture, which is also
            // the culture the string[] constructor parses with.
            return "SDPT_POSMAG," + m_avg.ToString()+"\r\n";
		}
	}
}
