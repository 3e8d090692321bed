/*
 * Joins a GeoSNSA part (time, temperature and three axes) and a GeoSNSB part (magnitude and
 * voltages) into one record, and writes or reads it as a single CSV line. It has no binary Parse:
 * the two parts are decoded on their own and passed in together.
 */
using System;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	/// <summary>
	/// Description of SDPT_GEOSNS.
	/// </summary>
	public class GeoSNS:Packet {
		/// <summary>
		/// ToString dereferences both parts, so they must be set; only the two-argument and
		/// string[] constructors set them.
		/// </summary>
		private GeoSNSA a;
		private GeoSNSB b;

		private const string geoSNSFormat = 
			"SDPT_GEOSNS,"+
			"\"reference date and time\","+
			"\"temperature (deg C)\","+
			"\"magnetic field X-axis (nT)\","+
			"\"magnetic field Y-axis (nT)\","+
			"\"magnetic field Z-axis (nT)\","+
			"\"magnetic field magnitude (nT)\","+
			"\"solar panel voltage (V)\","+
			"\"capacitor voltage (V)\"";
		
		public GeoSNS():base() {
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNS; //#define SDPT_GEOSNS      10
			}
		//Parsing GEOSNS packets
		public GeoSNS(GeoSNSA partA,GeoSNSB partB) {
			a = partA;
			b = partB;
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNS; //#define SDPT_GEOSNS      10

		}

		public GeoSNS(string[] str) {
			format = geoSNSFormat;
			type = (byte)Types.SDPT_GEOSNS;
			a = new GeoSNSA();
			b = new GeoSNSB();
			// Columns 1 to 5 fill the A part and columns 6 to 8 fill the B part, in the order
			// ToString writes them. Failed parses leave zero or default values.
			DateTime.TryParse(str[1], System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), System.Globalization.DateTimeStyles.None, out a.time);
			double.TryParse(str[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out a.temp);
			Int64.TryParse(str[3], out a.mag_x);
			Int64.TryParse(str[4], out a.mag_y);
			Int64.TryParse(str[5], out a.mag_z);
			Int64.TryParse(str[6],out b.mag_magnitude);
			UInt16.TryParse(str[7],out b.voltage_solar);
			UInt16.TryParse(str[8],out b.voltage_cap);
		}


		public override string ToString() {
			return "SDPT_GEOSNS" +","+
				a.time.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
				a.temp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				a.mag_x + ","+
				a.mag_y + ","+
				a.mag_z + ","+
				b.mag_magnitude + ","+
				b.voltage_solar + ","+
				b.voltage_cap;
		}
	}
}
