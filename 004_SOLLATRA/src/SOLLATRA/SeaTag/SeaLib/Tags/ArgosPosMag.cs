/*
 * Pairs a daily average magnetic field magnitude decoded from a tag payload with Argos fix
 * strings, using the same constructors and text round trip as the position-and-depth packets. The
 * magnitude is the short at payload index 1, kept unscaled.
 */
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	public class ArgosPosMag : Packet
	{
        private const string PACKET_FORMAT = "SDPT_POSMAG," +
            "\"date\"," +
            "\"latitude\"," +
            "\"longitude\"," +
            "\"locationClass\"," +
            "\"magnetic field magnitude daily avg (nT)\"";

		private const string ARGOSPOSMAG_DESCRIPTION = "Argos position and depth packet";
		/// <summary>
		/// Type byte plus the two bytes read for the magnitude.
		/// </summary>
		private const short PACKET_SIZE = 3;

		/// <summary>
		/// Raw reading taken as nT per PACKET_FORMAT; a raw 30000 stays 30000 and prints as
		/// 30000.00.
		/// </summary>
		public double AvgMag = 0;
		private string lat = "";
		private string lon = "";
		private string locationClass = "";
		private string date = "";

		public ArgosPosMag()
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSMAG_DESCRIPTION;
			type = (byte)Types.SDPT_POSMAG;
		}

		public ArgosPosMag(byte[] str)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSMAG_DESCRIPTION;
			type = (byte)Types.SDPT_POSMAG;

			Parse(str);
		}

		/// <summary>
		/// Fix strings are assigned after Parse, which sets only AvgMag.
		/// </summary>
		public ArgosPosMag(byte[] str, string _lat, string _lon, string _locationClass, string _date)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSMAG_DESCRIPTION;
			type = (byte)Types.SDPT_POSMAG;

			Parse(str);
			lat = _lat;
			lon = _lon;
			locationClass = _locationClass;
			date = _date;
		}

		public ArgosPosMag(string[] str)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSMAG_DESCRIPTION;
			type = (byte)Types.SDPT_POSMAG;

			Parse(str);
		}

		public void Parse(byte[] str)
		{
			AvgMag = getShort(str, 1, false);
		}

		/// <summary>
		/// Index 0 holds the SDPT_POSMAG tag; a non-numeric str[5] leaves AvgMag at 0.
		/// </summary>
		public void Parse(string[] str)
		{
			date = str[1];
			lat = str[2];
			lon = str[3];
			locationClass = str[4];
			double.TryParse(str[5], out AvgMag);
		}

		public override string ToString()
		{
			// Unlike the depth packets, this line has no trailing comma after the last value.
			return "SDPT_POSMAG," + date + "," + lat + "," + lon + "," + locationClass + "," + AvgMag.ToString("F2");
		}
	}
}
