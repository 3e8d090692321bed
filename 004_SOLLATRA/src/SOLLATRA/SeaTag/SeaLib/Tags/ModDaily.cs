/*
 * Decodes a 32-byte daily summary frame (depth statistics, acceleration, temperature, field
 * magnitude, day length, noon time, voltages, a countdown and a serial number) and converts it to
 * and from a CSV line laid out as modDailyFormat. Parse reads big-endian fields at fixed offsets
 * from the start of the array, sets error instead of throwing on a short frame, and only runs
 * Packet.checkSum when every read succeeded.
 */
using System;
 
namespace SOLLATRA.SeaTag.SeaLib.
Tags
{
	/// <summary>
	/// Description of ModDaily.
	/// </summary>
	public class ModDaily:Packet	{
		public const string modDailyFormat =
			"SDPT_MODDAILY,"+
			"\"checksum OK\","+
			"\"tag serial number\","+
			"\"tag status bitfield\","+
			"\"depth daily avg. (m)\","+
			"\"depth daily maximum (m)\","+
			"\"depth daily minimum (m)\","+
			"\"acceleration delta of magnitude daily average (G)\","+
			"\"temperature (deg C)\","+
			"\"magnetic field magnitude daily avg (nT)\","+
			"\"day length\","+
			"\"noon date and time\","+
            "\"capacitor voltage daily avg. (V)\"," + 
            "\"solar panel voltage daily avg. (V)\","+
			"\"argos transmit day countdown\"," +
			"\"CDR depth range (m)\"";

		public const byte DSTAT8_NONOON = 1;
		public UInt16 SN;
		public byte status;
		public double depthAvg;
		public double depthMax;
		public double depthMin;
		public double avgTemp;
		public double accelAvg;
		public Int32 avgmag_amplitude;
		public DateTime noonTime;
		public UInt32 day_length;
		public double vcap_avg;
		public double vsol_avg;
		public UInt16 argosDayCountDown;
		public byte cdr_depthRange;
		/// <summary>
		/// Raw copy of byte 30; Packet.checkSum leaves index 30 out of its sum.
		/// </summary>
		public byte chksum;

		public ModDaily() {
			CheckSumOK = false;
			error = false;
			type = (byte)Types.SDPT_MODDAILY;
			status = 0;
			day_length = 0;
			noonTime = new DateTime();
			avgTemp = 0;
			avgmag_amplitude = 0;
			vcap_avg = 0;
			vsol_avg = 0;
			depthAvg = 0;
			depthMax = 0;
			depthMin = 0;
			accelAvg = 0;
			size = 32;
			format = modDailyFormat;
			description = "SeaTag Mod daily packet";
			}

		public ModDaily(byte[] str):this() {
			CheckSumOK = false;
			error = false;
			type = (byte)Types.SDPT_MODDAILY;
			status = 0;
			day_length = 0;
			noonTime = new DateTime();
			avgTemp = 0;
			avgmag_amplitude = 0;
			vcap_avg = 0;
			vsol_avg = 0;
			depthAvg = 0;
			depthMax = 0;
			depthMin = 0;
			accelAvg = 0;
			size = 32;
			format = modDailyFormat;
			description = "SeaTag Mod daily packet";
			// Parses from offset 0; a full frame holds 32 bytes, with the checksum in the last
			// one.
			Parse(str);
			}

		public ModDaily(string[] data) {
			type = (byte)Types.SDPT_MODDAILY;
			format = modDailyFormat;
			description = "SeaTag Mod daily packet";
			// Column 1 is the checksum flag, so the value columns sit one place later than in most
			// other packets; the order matches ToString. Numbers and the date are parsed in the
			// current culture.
			Boolean.TryParse(data[1], out CheckSumOK);
			UInt16.TryParse(data[2],out SN);
			Byte.TryParse(data[3],out status);
			double.TryParse(data[4],out depthAvg);
			double.TryParse(data[5],out depthMax);
			double.TryParse(data[6],out depthMin);
			double.TryParse(data[7],out accelAvg);
			double.TryParse(data[8],out avgTemp);
			Int32.TryParse(data[9],out avgmag_amplitude);
			UInt32.TryParse(data[10],out day_length);
			DateTime.TryParse(data[11],out noonTime);
			double.TryParse(data[12],out vcap_avg);
			double.TryParse(data[13],out vsol_avg);
			UInt16.TryParse(data[14],out argosDayCountDown);
			Byte.TryParse(data[15],out cdr_depthRange);
		}

 		public void Parse(byte[] str) {
 			try {
				// Big-endian layout: type 0, status 1, noon 2-5, day length 6-7, solar 8-9,
				// capacitor 10-11, temperature 12-14, magnetic 15-16, acceleration 17-18, depths
				// 19-24, countdown 25-26, range 27, serial 28-29.
				if(str[0] != type) error = true;
				status= str[1];
				noonTime = start.AddSeconds(getuInt(str,2));
				// Two-second units: a raw 30000 gives 60000 s.
				day_length = 2u*(getuShort(str,6));
				vsol_avg = (getuShort(str,8)) / (double)1000;
				vcap_avg = (getuShort(str, 10)) / (double)1000;
				// Signed 24-bit thousandths: bytes FF FF FE sign-extend to -2, giving -0.002 deg
				// C.
				avgTemp = (getInt24(str,12)) / (double)1000; 
				avgmag_amplitude = getShort(str,15)*10;	
				accelAvg = getuShort(str,17) / (double)100;
				// Signed tenths of a metre: a raw 1234 gives 123.4 m; the maximum and minimum use
				// the same scale.
				depthAvg = getShort(str, 19) / (double)10;
				depthMax = getShort(str, 21) / (double)10;
				depthMin = getShort(str, 23) / (double)10;
				argosDayCountDown = getuShort(str,25);
				cdr_depthRange = getByte(str,27);
				SN = getuShort(str,28);
				chksum = str[30];
			} catch {
				error = true; return; 
				}
			// For a 32-byte frame this sums bytes 0 to 29, inverts the sum, and compares it with
			// byte 31.
			CheckSumOK = checkSum(str);
			}

	public override string ToString() {
			// A char constant that hides Packet.d; concatenating it with strings gives the same
			// comma.
			const char d = ',';
		 	// F1 matches depth's tenths and F3 matches temperature's thousandths. Formatting uses
		 	// the current culture, the same culture the string[] constructor parses with, except
		 	// noonTime, which is written in en-US form.
		 	return "SDPT_MODDAILY,"+
			CheckSumOK.ToString()+d+SN+d+status+d+
			depthAvg.ToString("F1")+d+depthMax.ToString("F1")+d+depthMin.ToString("F1")+d+accelAvg.ToString("F3")+d+
			avgTemp.ToString("F3")+d+ avgmag_amplitude+d+day_length+d+
            noonTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + d + vcap_avg.ToString("F3") + d + vsol_avg.ToString("F3") + d +
		 	argosDayCountDown+d+cdr_depthRange;
	  	}
    }
}
