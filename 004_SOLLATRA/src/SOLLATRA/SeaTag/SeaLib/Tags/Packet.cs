/*
 * Base class for every SeaTag packet. It holds the fields each packet sets in its constructors
 * (type code, size, CSV header, error and checksum flags) and static helpers that decode bytes
 * into numbers at a given offset. Subclass Parse methods read their fields through these helpers,
 * big-endian by default or little-endian when asked, and may then call checkSum. getDefinitions
 * builds each listed packet only to collect its header line.
 */
using System;

namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	/// <summary>
	/// Description of Packet.
	/// </summary>
	public class Packet
	{
		/// <summary>
		/// Comma separator, used by Undefined.ToString.
		/// </summary>
		public const string d=",";
		/// <summary>
		/// Set when the first byte does not match type, or, in ModDaily, when a read fails; it
		/// never stops decoding by itself.
		/// </summary>
		public bool error;
		public byte type;
		public int size;
 		/// <summary> The epoch time start for all the sea tag packets</summary>
 		public static DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public string description;
		public string format;
		/// <summary>
		/// Starts true, so a packet that never runs checkSum reports true.
		/// </summary>
		public bool CheckSumOK=true;


		/// <summary>
		/// Members after unknown take 1, 2, 3 and so on in order, so SDPT_GEOSNS is 10,
		/// SDPT_GEO2ENG is 13 and SDPT_POSMAG is 22; SDPT_SAMDAILY jumps to 26. Packets compare
		/// these values, cast to byte, with a frame's first byte, so inserting or reordering
		/// members changes which frames match.
		/// </summary>
		public enum Types {
			unknown,
			SDPT_GEODAILY,
			SDPT_GEOSNSA,
			SDPT_GEOSNSB,
			SDPT_MODDAILY,
			SDPT_MODSNS,
			SDPT_MODSN2,
			SDPT_HST_DEPTH,
			SDPT_HST_ACCEL,
			SDPT_HST_TEMP,
			SDPT_GEOSNS,
			SDPT_MODENG,
			SDPT_POSDPT,
			SDPT_GEO2ENG,
			SDPT_GEO2DAILY,
			SDPT_GEO2SNS,
			SDPT_MODEN2,
			SDPT_HRA_TS,
			SDPT_HRA_GS,
			SDPT_HRA_3XMS,
			SDPT_MODEN3,
			SDPT_POSDP2,
			SDPT_POSMAG,
			SDPT_HRA_HST,
			SDPT_SAMDAILY=26
		};
	
		public Packet(){
			size = 16;
			description = "Description not defined";
			format = "Format not defined";
			type = 0; 
			error = false;
		}
		/// <summary>
		/// Turns a hex digit string into bytes, two characters per byte, with upper-case letters
		/// only: 'A' minus 55 is 10 and '7' minus 48 is 7. For example, "3F" gives 0x30 | 0x0F =
		/// 63.
		/// </summary>
		public static byte[] hexStrToBytes(char[] str) {
			byte[] pkt = new byte[str.Length/2];
			byte val=0;
			for(int i=0;i<str.Length;i += 2) {
				if(str[i]>'9') {
					val = (byte)(str[i]-55);
				} else {
					val = (byte)(str[i]-48);
				}
				val <<= 4;
				if(str[i+1]>'9') {
					val |= (byte)(str[i+1]-55);
				} else {
					val |= (byte)(str[i+1]-48);
				}
				pkt[i/2] = val;
			}
			return pkt;
		}
		
		/// <summary>
		/// Big-endian by default: bytes 00 00 01 2C give 300; with bEdian true the same bytes are
		/// read least significant first. The shifts happen in int, so a top byte of 0x80 or more
		/// gives a negative result.
		/// </summary>
		public static int getInt(byte[] str,int i,bool bEdian=false)  { 
			int tmp=0;
			if(bEdian == false)
				tmp = (str[i+0]<<24)+ (str[i+1]<<16) + (str[i+2]<<8) + str[i+3];
			else
				tmp = (str[i+0]) + (str[i+1]<<8) + (str[i+2]<<16) + (str[i+3]<<24);
			return tmp;
			}

		/// <summary>
		/// Same as getInt, but each byte is cast to uint before shifting, so a high top byte never
		/// makes the value negative.
		/// </summary>
		public static uint getuInt(byte[] str,int i,bool bEdian=false)
        {
			uint tmp=0;
			if(bEdian == false)
				tmp = ((uint)str[i]<<24)+ ((uint)str[i+1]<<16) + ((uint)str[i+2]<<8) + str[i+3];
			else
				tmp = (str[i]) + ((uint)str[i+1]<<8) + ((uint)str[i+2]<<16) + ((uint)str[i+3]<<24);
			return tmp;
		}
 
		public static int getInt24(byte[] str,int i,bool bEdian=false) {
			int tmp=0;
			if(bEdian == false)
				tmp = (str[i]<<16)+ (str[i+1]<<8) + str[i+2];
			else
				tmp = (str[i]) + (str[i+1]<<8) + (str[i+2]<<16);
			// Sign-extends bit 23: FF FF FE reads as 0xFFFFFE, has 0xFF000000 added, and becomes
			// -2.
			if( (tmp & 0x800000) == 0x800000 ) tmp += unchecked((int)0xFF000000);
			return tmp;
			}
		/// <summary>
		/// Unsigned 24-bit read with no sign extension, giving 0 to 16777215.
		/// </summary>
		public static uint getuInt24(byte[] str,int i,bool bEdian=false) {
			uint tmp=0;
			if(bEdian == false)
				tmp = ((uint)str[i]<<16)+ ((uint)str[i+1]<<8) + str[i+2];
			else
				tmp = (str[i]) + ((uint)str[i+1]<<8) + ((uint)str[i+2]<<16);
			return tmp;
			}
	
		public static byte getByte(byte[] str,int i) {
			return str[i];
			}

		/// <summary>
		/// The int sum is cast to short, which wraps in the default unchecked context: FF 38 is
		/// 65336 and becomes -200.
		/// </summary>
		public static short getShort(byte[] str,int i,bool bEdian=false) {
			short tmp=0;
			if(bEdian == false)
				tmp = (short)((str[i]<<8) + str[i+1]);
			else
				tmp = (short)(str[i] + (str[i+1]<<8));
			return tmp;
			}
 
		/// <summary>
		/// Range 0 to 65535; the same bytes FF 38 give 65336 here.
		/// </summary>
		public static ushort getuShort(byte[] str,int i,bool bEdian=false) {
			ushort tmp=0;
			if(bEdian == false)
				tmp = (ushort)((str[i]<<8) + str[i+1]);
			else
				tmp = (ushort)(str[i] + (str[i+1]<<8));

			return tmp;
			}
		
		/// <summary>
		/// Sums every byte except the last one and index 30 into a byte that wraps at 256, inverts
		/// it, and compares the result with the last byte. Example: frame 01 02 FC sums to 3, whose
		/// inverse is 0xFC, so it passes. An empty or null array returns false through the catch.
		/// </summary>
		public static bool checkSum(byte[] str)  {
			try {
				byte sum = 0;
				for(int i=0;i<str.Length-1;i++) {
					if(i != 30)
						sum += str[i];
				}
				sum = (byte)(~sum);
                if (str[str.Length - 1] != sum)
                {
                    return false;
                }
                
				return true;
			} catch { return false; }
		}
		/// <summary>
		/// Builds each packet with its parameterless constructor only to read format, and joins the
		/// headers with CRLF, one per line, in this order.
		/// </summary>
		public static String getDefinitions(){
			String defs = "";
			defs += new ModDaily().format+"\r\n";
			defs += new ModSN2().format+"\r\n";
			defs += new ModSNS().format+"\r\n";
			defs += new Hst_Depth().format + "\r\n";
			defs += new ModEng().format+"\r\n";
			defs += new ArgosPosDepth().format+"\r\n";
			defs += new ArgosPosDepth2().format + "\r\n";
			defs += new ArgosCSVPacket().format+"\r\n";
			defs += new Hst_Accel().format+"\r\n";
			defs += new Accel3AxisTS().format + "\r\n";
			defs += new AccelGforceTS().format + "\r\n";
			defs += new AccelMeanStdTS().format + "\r\n";
			defs += new ModEn3().format + "\r\n";
			defs += new Geo2Daily().format + "\r\n";
			defs += new Geo2Sns().format + "\r\n";
			defs += new Geo2Eng().format + "\r\n";
			defs += new PosMag().format + "\r\n";

			return defs;
		}
	}
}
