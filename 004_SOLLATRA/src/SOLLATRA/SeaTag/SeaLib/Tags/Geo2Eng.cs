/*
 * Decodes a 19-byte engineering frame (status, serial number, transmission number, a timestamp,
 * and daily averages of voltages, temperature and field magnitude) and converts it to and from a
 * CSV line laid out as geoFormat. The byte[] constructors take defaults from the parameterless one
 * and call Parse. Parse reads big-endian fields through Packet's helpers and ends with
 * Packet.checkSum. The string[] constructor reads back columns 1 to 8 in the order ToString writes
 * them.
 */
using System;
using System.IO;
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	/// <summary>
	/// Description of SDPT_GEOENG.
	/// </summary>
	public class Geo2Eng:Packet	{
		private const string geoFormat = "SDPT_GEO2ENG," +
																"\"tag status bitfield\","+
																"\"tag serial number\","+
                                                                "\"argos transmission number\"," +
                                                                "\"reference date and time\"," +
                                                                "\"solar panel voltage daily avg. (V)\","+
                                                                "\"capacitor voltage daily avg. (V)\","+
                                                                "\"temperature daily avg. (deg C)\","+
                                                                "\"magnetic field magnitude daily avg (nT)\"," +
                                                                 "\"checksum OK\""
                                                               ;
		public byte status;
		/// <summary>
		/// Filled from a big-endian unsigned 16-bit field, so it holds 0 to 65535 even though it is
		/// an int.
		/// </summary>
		public int serialNumber;
        public int ArgoxTxSn;
		public DateTime receptionTime;
		public double vsol_avg;
		public double vcap_avg;
		public double avgtemp;
		public double avgmag_amplitude;
        /// <summary>
        /// Set only by the (byte[], int) constructor, and only after the frame has been parsed.
        /// </summary>
        public int SignalStrength;
		
		public Geo2Eng() { 
            format = geoFormat;
            size = 19;
            error = false;
            type = (byte)Types.SDPT_GEO2ENG; 
            status = 0;
            receptionTime = DateTime.MinValue;
            avgtemp = 0;
            avgmag_amplitude = 0;
            vcap_avg = 0;
            vsol_avg = 0;
        }
		
		public Geo2Eng(byte[] str):this() {
			format = geoFormat;
			Parse(str,0);
		}
        /// <summary>
        /// Chains through the byte[] constructor, so the frame is fully parsed before
        /// SignalStrength is stored.
        /// </summary>
        public Geo2Eng(byte[] str, int SignalStrength)
            : this(str) {
            this.SignalStrength = SignalStrength;
        }

        /// <summary>
        /// The SignalStrength column is never read.
        /// </summary>
        public Geo2Eng(string[] str) {
            format = geoFormat;
            type = (byte)Types.SDPT_GEO2ENG;

			// Column 0 is the packet name and is skipped. Any column that fails to parse leaves
			// its field at zero or default, and the last column, the checksum flag, is not read.
			Byte.TryParse(str[1],out status);
            Int32.TryParse(str[2], out serialNumber);
            Int32.TryParse(str[3], out ArgoxTxSn);
            DateTime.TryParse(str[4],System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), System.Globalization.DateTimeStyles.None, out receptionTime);
            double.TryParse(str[5], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vsol_avg);
            double.TryParse(str[6], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out vcap_avg);
            double.TryParse(str[7], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out avgtemp);
            double.TryParse(str[8], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out avgmag_amplitude);
        }
		
		public void Parse(byte[] str,int i) {
            var ms = new MemoryStream(str, i, str.Length - i);

            var r = new BinaryReader(ms);

            // Only the type byte at offset i is read through the reader; a mismatch sets error,
            // but decoding continues.
            if (r.ReadByte() != type) error = true;
            status = getByte(str, i + 1);
            serialNumber = getuShort(str, i + 2);
            ArgoxTxSn = getuShort(str, i + 4);
            // Seconds since the 1970 UTC epoch in Packet.start, read big-endian from offsets i+6
            // to i+9.
            receptionTime = start.AddSeconds(getuInt(str, i + 6));
            // Millivolts to volts: a raw 12500 gives 12.5 V; the capacitor voltage uses the same
            // scale.
            vsol_avg = getuShort(str, i + 10) * 0.001;
            vcap_avg = getuShort(str, i + 12) * 0.001;
            // Signed hundredths of a degree: a raw -150 gives -1.5 deg C.
            avgtemp = getShort(str, i + 14) * 0.01;
            // A frame ending before offset i+17 throws here: the magnitude is zeroed and the
            // checksum is skipped, leaving CheckSumOK at its initial true.
            try{
                avgmag_amplitude = getuShort(str, i + 16) * 10;
            }
            catch (Exception){
                r.Dispose();
                avgmag_amplitude = 0;
                return;
            }

			// Sums bytes 0 to 17 of a 19-byte array, inverts the sum, and compares it with byte
			// 18.
			CheckSumOK = checkSum(str);
			r.Dispose();
		}
		
		public override string ToString() {
			// Columns follow geoFormat. SignalStrength is not written, and the checksum flag goes
			// in the last column, which the string[] constructor does not read.
			return "SDPT_GEO2ENG,"+
				status + ","+
				serialNumber + ","+
                 ArgoxTxSn+ "," +
				receptionTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + ","+
				vsol_avg.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				vcap_avg.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				avgtemp.ToString(System.Globalization.CultureInfo.InvariantCulture) + ","+
				avgmag_amplitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," +
                (CheckSumOK.ToString())+"\n";
		}
	}
}
