/*
 * Decodes a 19-byte daily summary frame into scaled physical values, and converts the record to
 * and from one CSV line laid out as geoFormat. The byte[] constructor chains to the parameterless
 * one for defaults and then calls Parse. Parse reads big-endian fields at fixed offsets through
 * Packet's static helpers and finishes with Packet.checkSum over the whole array. The string[]
 * constructor reads back columns 1 to 8 in the order ToString writes them, so a written line can
 * be loaded into a new instance.
 */
using System;
using System.IO;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	/// <summary>
	/// Description of SDPT_GEO2DAILY.
	/// </summary>
	public class Geo2Daily:Packet
	{
		/// <summary>
		/// Header line for the CSV output; its column order must match both ToString and the
		/// string[] constructor, which index the same positions.
		/// </summary>
		private const string geoFormat = "SDPT_GEO2DAILY,"+
							"\"tag status bitfield\","+
                            "\"day length\","+
                             "\"capacitor voltage daily avg. (V)\","+
                             "\"noon date and time\","+
                             "\"temperature daily avg. (deg C)\","+
                             "\"solar panel voltage (V)\","+
                             "\"magnetic field magnitude (nT)\","+
                             "\"argos transmission number\"," +
                             "\"checksum OK\""
                            ;
        
		public byte status;
		public DateTime noonTime;
		public TimeSpan dayLength;
		public double avgtemp;
		public double vcap_avg;
		public double vsol_avg;
		public double avgmag_amplitude;
		public UInt16 argosTxSns;

        public Geo2Daily(){
            format = geoFormat;
            size = 19;
            error = false;
            type = (byte)Types.SDPT_GEO2DAILY;
            status = 0;
            noonTime = new System.DateTime();
            avgtemp = 0;
            avgmag_amplitude = 0;
            vcap_avg = 0;
            vsol_avg = 0;
        }
		
		public Geo2Daily(byte[] str):this() {
            format = geoFormat;
			Parse(str,0);
		}
		// bounds checking is absence
        public Geo2Daily(string[] str) {
            type = (byte)Types.SDPT_GEO2DAILY;
            format = geoFormat;

			// Column 0 holds the packet name and is not read. Each TryParse leaves its field at
			// zero or default when the text does not parse, so a bad column gives a zero value
			// rather than an exception.
			Byte.TryParse(str[1],out status);
            Int32 seconds = 0;
            // ToString writes the day length as whole seconds, e.g. "43200"; TimeSpan text such as
            // "12:00:00" is accepted as a fallback, and anything else gives zero.
            if (Int32.TryParse(str[2], out seconds) == true)
            {

                dayLength = new TimeSpan(0, 0, seconds);
            }
            else
            {
                TimeSpan tmp;
                if (TimeSpan.TryParse(str[2], out tmp))
                {
                    dayLength = tmp;
                }
                else
                    dayLength = TimeSpan.FromSeconds(0);
            }
            double.TryParse(str[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vcap_avg);
            // The en-US culture here matches the one ToString formats noonTime with, so month and
            // day order survive the round trip.
            DateTime.TryParse(str[4],System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), System.Globalization.DateTimeStyles.None, out noonTime);
            double.TryParse(str[5],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out avgtemp);
            double.TryParse(str[6], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vsol_avg);
			double.TryParse(str[7],System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out avgmag_amplitude);
            UInt16.TryParse(str[8],out argosTxSns);
           
        }
		
		public void Parse(byte[] str,int i) {
            var ms = new MemoryStream(str, i, str.Length - i);
            var r = new BinaryReader(ms);

            // The reader only supplies the type byte at offset i; every other field is read
            // straight from the array by offset. A mismatched type only sets error, and decoding
            // still goes on.
            if (r.ReadByte() != type) error = true;
			status = getByte(str,i+1);
            // Stored in units of two seconds: a raw 21600 gives 43200 s, which is 12 hours.
            dayLength = new TimeSpan(0, 0, getuShort(str, i + 2) * 2);
            // Millivolts to volts: a raw 3300 gives 3.3 V.
            vcap_avg = (getuShort(str, i + 4)) * 0.001;
            // Seconds counted from the 1970 UTC epoch held in Packet.start.
            noonTime = start.AddSeconds(getuInt(str, i + 6));
            // Signed hundredths of a degree: bytes FF 38 read as -200 and give -2.0 deg C.
            avgtemp = getShort(str, i + 10) * 0.01;
            vsol_avg = getuShort(str, i + 12) * 0.001;
            // The raw count times ten gives nT.
            avgmag_amplitude = getuShort(str, i + 14)*10;

            // A frame that ends before offset i+17 throws here: argosTxSns is then zeroed and the
            // checksum step is skipped, so CheckSumOK keeps its initial true. Shorter frames throw
            // from the reads above, outside this handler.
            try{
                argosTxSns = getuShort(str, i + 16);
            }
            catch (Exception){
                r.Dispose();
                argosTxSns = 0;
                return;
            }
            // For a 19-byte frame this sums bytes 0 to 17, inverts the sum, and compares it with
            // byte 18; it is given the whole array, not the slice starting at i.
            CheckSumOK = checkSum(str);
            r.Dispose();
        }
		
		public override string ToString() {
            // The enum name gives the same leading tag as geoFormat; day length is written as
            // whole seconds so the string[] constructor's integer parse reads it back.
            return Geo2Daily.Types.SDPT_GEO2DAILY.ToString() + ","+

				status + ","+
                dayLength.TotalSeconds + ","+
				vcap_avg.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
                noonTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
				avgtemp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				vsol_avg.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				avgmag_amplitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				argosTxSns+ "," +
                CheckSumOK.ToString() +"\n";
		}
	}
}
