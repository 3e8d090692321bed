/*
 * Decodes the second half of a sensor sample (field magnitude and two raw voltages) from a
 * little-endian frame, and converts it to and from CSV. GeoSNS pairs it with a GeoSNSA.
 */
using System;
namespace SOLLATRA.SeaTag.SeaLib.
Tags
{
	/// <summary>
	/// Description of SDPT_GEOSNSB.
	/// </summary>
	public class GeoSNSB:Packet {
		public Int64		mag_magnitude;
		public UInt16	voltage_solar;
		public UInt16	voltage_cap;

		public const string geoSNSFormat =
			"SDPT_GEOSNSB,"+
			"\"magnetic field magnitude (nT)\","+
			"\"solar panel voltage (V)\","+
			"\"capacitor voltage (V)\"";
		
		public GeoSNSB():base() {
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNSB; 
		}
		//Parsing GEOSNSB packet
		public GeoSNSB(byte[] str):this() {
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNSB; 
			Parse(str,0);
		}


		public GeoSNSB(string[] str) {
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNSB; 
			Parse(str);
		}

		/// <summary>
		/// Column 0 is the packet name; columns 1 to 3 follow ToString's order, and a failed parse
		/// leaves zero.
		/// </summary>
		public void Parse(string[] str) {
			Int64.TryParse(str[1], out mag_magnitude);
			UInt16.TryParse(str[2], out voltage_solar);
			UInt16.TryParse(str[3], out voltage_cap);
		}
		
		public void Parse(byte[] str, int i) {
			if(str[i] != type) error = true;
 			// The magnitude is a signed 16-bit count at offset 10, times ten; the voltages at
 			// offsets 12 and 14 are kept as raw unsigned counts.
 			mag_magnitude = 10*getShort(str,10,true);
 			voltage_solar = getuShort(str,12,true);
 			voltage_cap = getuShort(str,14,true);
 		}
		
 	 	public override string ToString() {
 		 	return "SDPT_GEOSNSB" +","+
 			  	mag_magnitude + ","+
 			  	voltage_solar + ","+
 			  	voltage_cap;        
 	  	}

	}
}
