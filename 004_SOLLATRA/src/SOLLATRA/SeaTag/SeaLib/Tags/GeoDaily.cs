/*
 * Decodes a 16-byte daily frame read little-endian with no checksum, and converts it to and from a
 * CSV line laid out as geoFormat. Unlike Geo2Daily, the voltages stay as raw unsigned counts and
 * the day length is in plain seconds.
 */
using System;
namespace SOLLATRA.SeaTag.SeaLib.
Tags
{
	/// <summary>
	/// Description of SDPT_GEODAILY.
	/// </summary>
	public class GeoDaily:Packet
	{
		private const string geoFormat = "SDPT_GEODAILY,"+
			"\"tag status bitfield\","+
			"\"day length\","+
			"\"noon date and time\","+
			"\"temperature daily avg. (deg C)\","+
			"\"magnetic field magnitude (nT)\","+
			"\"capacitor voltage daily avg. (V)\","+
			"\"solar panel voltage daily avg. (V)\"";
		
		public byte status;
		public DateTime noonTime;
		public TimeSpan dayLength;
		public double avgtemp;
		public UInt16 vcap_avg;
		public UInt16 vsol_avg;
		public Int32 avgmag_amplitude;

		public GeoDaily() {
			format = geoFormat;
			size = 16;
			error = false;
			type = (byte)Types.SDPT_GEODAILY;
			status = 0;
			noonTime = new DateTime();
			avgtemp = 0;
			avgmag_amplitude = 0;
			vcap_avg = 0;
			vsol_avg = 0;
			}
		//Parsing geodaily
		public GeoDaily(byte[] str):this() {
			format = geoFormat;
			Parse(str,0);
		}

		public GeoDaily(string[] str) {
			format = geoFormat;
			type = (byte)Types.SDPT_GEODAILY;
			// Columns are read in the order ToString writes them; avgtemp is formatted and parsed
			// in the current culture on both sides.
			Byte.TryParse(str[1],out status);
			TimeSpan.TryParse(str[2],out dayLength);
			DateTime.TryParse(str[3],out noonTime);
			double.TryParse(str[4],out avgtemp);
			Int32.TryParse(str[5],out avgmag_amplitude);
			UInt16.TryParse(str[6],out vcap_avg);
			UInt16.TryParse(str[7],out vsol_avg);
		}
		public void Parse(byte[] str,int i) {
			if(str[i] != type) error = true;
			status = str[i+1];
			// Little-endian reads throughout: bytes C0 A8 give 0xA8C0, which is 43200 s or 12
			// hours; there is no factor of two here.
			dayLength = new TimeSpan(0,0,getuShort(str,i+2,true));
			// Kept as the raw count, with no millivolt scaling; vsol_avg below is treated the same
			// way.
			vcap_avg = getuShort(str,i+4,true);
			noonTime = start.AddSeconds(getuInt(str,i+6,true));
 		 	// Bytes 2C 01 give 300, which is 3.0 deg C.
 		 	avgtemp = getShort(str,i+10,true) / (double)100;
 			vsol_avg = getuShort(str,i+12,true);
 			// Signed 16-bit count times ten.
 			avgmag_amplitude = getShort(str,i+14,true)*10;
		}

	public override string ToString() {	
		// dayLength is written as TimeSpan text, e.g. 12:00:00, which is the form
		// TimeSpan.TryParse in the string[] constructor expects.
		return "SDPT_GEODAILY" +","+
		status + ","+ 
		dayLength + ","+
		noonTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
		avgtemp + ","+
		avgmag_amplitude + ","+
		vcap_avg +","+vsol_avg;

	 }
	}
}
