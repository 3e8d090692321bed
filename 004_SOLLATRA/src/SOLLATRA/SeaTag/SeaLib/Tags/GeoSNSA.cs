/*
 * Decodes the first half of a sensor sample (a timestamp, a temperature and three magnetic axes)
 * from a little-endian frame, and converts it to and from CSV. GeoSNS pairs it with a GeoSNSB to
 * form one full record.
 */
using System;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
/// <summary>
/// Description of SDPT_GEOSNSA.
/// </summary>
public class GeoSNSA:Packet
{
	public DateTime time;
	public double   temp;
	public Int64       mag_x;
	public Int64		mag_y;
	public Int64		mag_z;

	public const string geoSNSFormat = 
			"SDPT_GEOSNSA,"+
			"\"reference date and time\","+
			"\"temperature (deg C)\","+
			"\"magnetic field X-axis (nT)\","+
			"\"magnetic field Y-axis (nT)\","+
			"\"magnetic field Z-axis (nT)\"";

	public GeoSNSA():base() {
		format = geoSNSFormat;
		type = (byte)Types.SDPT_GEOSNSA;
		}
	//Parsing GEOSNSA packets
	public GeoSNSA(byte[] str):this() {
		format = geoSNSFormat;
		type = (byte)Types.SDPT_GEOSNSA;
		Parse(str,0);
		}

	public GeoSNSA(string[] str) {
		format=geoSNSFormat;
		type = (byte)Types.SDPT_GEOSNSA;
		Parse(str);
	}

	public void Parse(byte[] str, int i) {
		if(str[i] != type) error = true;
		// Reads at fixed offsets from the start of the array: seconds since 1970 at 2 to 5,
		// temperature at 6 to 9, and the axes at 10, 12 and 14. Byte 1 is not read.
		time = start.AddSeconds(getuInt(str,2,true));
			// Signed thousandths of a degree: bytes 10 27 00 00 give 10000, which is 10.0 deg C.
			temp = (getInt(str,6,true))/(double)1000;
			// Each axis is a signed 16-bit count times ten, in nT: bytes 9C FF read as -100 and
			// give -1000 nT. The product is computed as an int and then widened to Int64.
			mag_x = 10*getShort(str,10,true);
			mag_y = 10*getShort(str,12,true);
			mag_z = 10*getShort(str,14,true);
			}
	/// <summary>
	/// Expects the packet name in column 0 and the five values in the order ToString writes them;
	/// unparsable text leaves zero or default values.
	/// </summary>
	public void Parse(string[] str) {

		DateTime.TryParse(str[1], System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), System.Globalization.DateTimeStyles.None, out time);
		double.TryParse(str[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out temp);
		Int64.TryParse(str[3], out mag_x);
		Int64.TryParse(str[4],out mag_y);
		Int64.TryParse(str[5],out mag_z);
	}

	public override string ToString() {
 			return "SDPT_GEOSNSA" +","+
 			time.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
 			temp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
 			mag_x + ","+
 			mag_y + ","+
 			mag_z;        
 	}
}


}
