/*
 * Models one geomagnetic sensor packet: status byte, reception time, temperature, three magnetic
 * field axes and solar panel voltage. The byte[] constructor decodes a fixed binary record through
 * Parse, while the string[] constructor rebuilds the packet from the comma-separated fields that
 * ToString writes, in the column order of geoFormat. Decoding relies on byte-reading helpers and a
 * start time from the Packet base class.
 */
using System;
using System.IO;
namespace SOLLATRA.SeaTag.SeaLib.
Tags
{
	/// <summary>
	/// Description of SDPT_GEOSNS.
	/// </summary>
	public class Geo2Sns:Packet
	{
		/// <summary>
		/// Header row for CSV output; its eight columns follow the field order that ToString
		/// writes.
		/// </summary>
		private const string geoFormat = "SDPT_GEO2SNS,"+
			"\"tag status bitfield\","+ 
			"\"reference date and time\","+
			"\"temperature (deg C)\","+
			"\"magnetic field X-axis (nT)\","+
			"\"magnetic field Y-axis (nT)\","+
			"\"magnetic field Z-axis (nT)\","+
			"\"solar panel voltage (V)\"" + "," +
			"\"checksum OK\"";

		public byte status;
		public DateTime receptionTime;
		public double temp;
		public double magX;
		public double magY;
		public double magZ;
		public double vSolar;
		
		public Geo2Sns() {
			format = geoFormat;
			size = 19;
			error = false;
			type = (byte)Types.SDPT_GEO2SNS;
			status = 0;
			receptionTime = new System.DateTime();
			temp = 0;
			magX = 0;
			magY = 0;
			magZ = 0;
			vSolar = 0;
			}
		
		public Geo2Sns(byte[] str):this() {
			format = geoFormat;
			Parse(str,0);
		}

		/// <summary>
		/// str[0] holds the tag name and is skipped. Any field that fails to parse is left at its
		/// default, which is 0 or DateTime's default value.
		/// </summary>
		public Geo2Sns(string[] str) {
			format = geoFormat;
			type = (byte)Types.SDPT_GEO2SNS;
			Byte.TryParse(str[1],out status);
			// Uses en-US, the same culture ToString writes dates with, so a written row reads
			// back.
			DateTime.TryParse(str[2],System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), System.Globalization.DateTimeStyles.None, out receptionTime);
			double.TryParse(str[3],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out temp);
			double.TryParse(str[4],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out magX);
			double.TryParse(str[5],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out magY);
			double.TryParse(str[6],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out magZ);
			double.TryParse(str[7],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vSolar);
		}

		public void Parse(byte[] str,int i) {
			
			var ms = new MemoryStream(str,i,str.Length-i);
		
			var r = new BinaryReader(ms);
		
			if(getByte(str,i+0) != type) error = true;
			status = getByte(str,i+1);   
			// Bytes 2 to 5 hold an unsigned count of seconds added to the base start time.
			receptionTime = start.AddSeconds(getuInt(str,i+2));
			// Temperature is a signed 32-bit value in thousandths of a degree.
			temp = getInt(str,i+6)*0.001;
			// Each axis is signed, in 10 nT units.
			magX = getShort(str,i+10)*10;
			magY = getShort(str,i+12)*10;
			magZ = getShort(str,i+14)*10;
			try{
				// The raw value is in thousandths of a volt, so 3300 gives 3.3 V. If this read
				// throws, Parse returns before setting CheckSumOK.
				vSolar = getuShort(str,i+16)*0.001;
			}catch(Exception) {
				r.Dispose();
				return;
			}
			CheckSumOK = checkSum(str);
			r.Dispose();
	 	}
		
		public override string ToString() {
			return "SDPT_GEO2SNS,"+
				status + ","+
				receptionTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
				temp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				magX.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				magY.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				magZ.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				vSolar.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                (CheckSumOK.ToString()) + "\n";
		}
	}
}
