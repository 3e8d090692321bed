/*
 * Holds a daily average depth decoded from a tag payload, together with an Argos fix (date,
 * latitude, longitude, location class) supplied as text. It is built from payload bytes,
 * optionally with the fix strings, or from a split text line in the same column order that
 * ToString writes.
 */
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	public class ArgosPosDepth : Packet
	{
        private const string PACKET_FORMAT = "SDPT_POSDPT," +
            "\"date\"," +
            "\"latitude\"," +
            "\"longitude\"," +
            "\"locationClass\"," +
            "\"depth daily avg. (m)\"";

		private const string ARGOSPOSDEPTH_DESCRIPTION = "Argos position and depth packet";
		/// <summary>
		/// Three bytes: the type byte at index 0 and the two bytes read for depth by Parse.
		/// </summary>
		private const short PACKET_SIZE = 3;

		public double depth = 0;
		private string lat = "";
		private string lon = "";
		private string locationClass = "";
		private string date = "";

		public ArgosPosDepth()
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
			type = (byte)Types.SDPT_POSDPT;
		}

		/// <summary>
		/// Only depth is set; the fix strings stay empty, so ToString writes empty columns for
		/// them.
		/// </summary>
		public ArgosPosDepth(byte[] str)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
			type = (byte)Types.SDPT_POSDPT;

			Parse(str);
		}

		public ArgosPosDepth(byte[] str, string _lat, string _lon, string _locationClass, string _date)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
			type = (byte)Types.SDPT_POSDPT;

			Parse(str);
			lat = _lat;
			lon = _lon;
			locationClass = _locationClass;
			date = _date;
		}

		public ArgosPosDepth(string[] str)
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
			type = (byte)Types.SDPT_POSDPT;

			Parse(str);
		}

		public void Parse(byte[] str)
		{
			// Reads the short starting at index 1 and scales it by 0.1, so a raw value of 1234
			// gives a depth of 123.4 m.
			depth = getShort(str, 1, false) * 0.1;
		}

		/// <summary>
		/// Index 0 holds the SDPT_POSDPT tag and is skipped. If str[5] is not a number, TryParse
		/// sets depth to 0; fewer than six items throws.
		/// </summary>
		public void Parse(string[] str)
		{
            date = str[1];
            lat = str[2];
            lon = str[3];
            locationClass = str[4];
            double.TryParse(str[5], out depth);
		}

		public override string ToString()
		{
			// Depth is written with two decimals, so 123.4 becomes 123.40, and the line ends with
			// a comma.
			return "SDPT_POSDPT," + date + "," + lat + "," + lon + "," + locationClass + "," + depth.ToString("F2") + ",";
		}
	}
}
