/*
 * Pairs two one-byte depth values from a tag payload, a daily average and a daily maximum stored
 * without scaling, with an Argos fix (date, latitude, longitude, location class) kept as text. Fix
 * strings come from constructor arguments or from a split text line in the column order ToString
 * writes, so a printed line can be parsed back.
 */
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
	public class ArgosPosDepth2 : Packet
	{
        private const string PACKET_FORMAT = "SDPT_POSDP2," +
            "\"date\"," +
            "\"latitude\"," +
            "\"longitude\"," +
            "\"locationClass\"," +
            "\"depth daily avg. low res (m)\"," +
            "\"depth daily maximum low res (m)\"";

		private const string ARGOSPOSDEPTH_DESCRIPTION = "Argos position and depth packet";
		/// <summary>
		/// Three bytes: the type byte at index 0 plus one byte for each depth.
		/// </summary>
		private const short PACKET_SIZE = 3;

		/// <summary>
		/// Both depths hold the raw byte values unscaled, so a byte of 42 means 42 m.
		/// </summary>
		public double AverageDepth = 0;
		public double MaxDepth = 0;
		private string lat = "";
		private string lon = "";
		private string locationClass = "";
		private string date = "";

		public ArgosPosDepth2()
		{
			format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
			type = (byte)Types.SDPT_POSDP2;
		}

		public ArgosPosDepth2(byte[] str)
		{
            format = PACKET_FORMAT;
			size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
            type = (byte)Types.SDPT_POSDP2;

			Parse(str);
		}

		/// <summary>
		/// Parse sets only the two depths, so the fix strings assigned after it are kept alongside
		/// them.
		/// </summary>
		public ArgosPosDepth2(byte[] str, string _lat, string _lon, string _locationClass, string _date)
		{
            format = PACKET_FORMAT;
            size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
            type = (byte)Types.SDPT_POSDP2;

			Parse(str);
			lat = _lat;
			lon = _lon;
			locationClass = _locationClass;
			date = _date;
		}

		public ArgosPosDepth2(string[] str)
		{
            format = PACKET_FORMAT;
            size = PACKET_SIZE;
			description = ARGOSPOSDEPTH_DESCRIPTION;
            type = (byte)Types.SDPT_POSDP2;

			Parse(str);
		}

		public void Parse(byte[] str)
		{
			// No scaling, unlike the 0.1 factor in ArgosPosDepth, so these depths step in whole
			// metres.
			AverageDepth = getByte(str, 1);
			MaxDepth = getByte(str, 2);
		}

		/// <summary>
		/// Expects seven items: the tag at 0, the fix at 1 to 4, average and maximum at 5 and 6. A
		/// non-numeric entry leaves that depth at 0; fewer items throws.
		/// </summary>
		public void Parse(string[] str)
		{
			date = str[1];
			lat = str[2];
			lon = str[3];
			locationClass = str[4];
			double.TryParse(str[5], out AverageDepth);
			double.TryParse(str[6], out MaxDepth);
		}

		public override string ToString()
		{
		    // Both depths are written with two decimals, so a raw 42 prints as 42.00, and the line
		    // ends with a comma.
		    return "SDPT_POSDP2," + date + "," + lat + "," + lon + "," + locationClass + "," + AverageDepth.ToString("F2") + "," + MaxDepth.ToString("F2") + ",";
		}
	}
}
