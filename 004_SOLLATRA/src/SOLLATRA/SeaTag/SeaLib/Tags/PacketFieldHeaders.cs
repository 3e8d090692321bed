/*
 * Holds fixed header texts for decoded tag packet fields, one string constant per field, with
 * units in parentheses where the field has them. Every value already includes its enclosing double
 * quotes, so the text is used as a ready-quoted label. Two values, GS8 and BIN_X, contain a {0}
 * placeholder and need String.Format with a number before use; all others are complete as given.
 */
namespace SOLLATRA.SeaTag.SeaLib.Tags
{
    /// <summary>
    /// Because these are const fields, C# copies their values into each compiled caller, so a
    /// changed text only takes effect in assemblies that are rebuilt against this class.
    /// </summary>
    public static class PacketFieldHeaders
    {
        #region Constants

        public const string XSUM8 = "\"checksum OK\"";

        /// <summary>
        /// ARGOS_TXSN32 and ARGOS_TXSN16 have identical text, so a header alone does not tell which
        /// of the two constants produced it; the same holds for VSOL24/VSOL16, TEMP24/TEMP32,
        /// TEMP_AVG24/TEMP_AVG16 and DEPTH24/DEPTH16.
        /// </summary>
        public const string ARGOS_TXSN32 = "\"argos transmission number\"";
        public const string ARGOS_TXSN16 = "\"argos transmission number\"";

        public const string ARGOS_DDC16 = "\"argos transmit day countdown\"";
        public const string RFSD_TXSN16 = "\"RFSD transmission attempt serial number\"";
        public const string UTC32 = "\"reference date and time\"";
        public const string NOON_UTC32 = "\"noon date and time\"";
        public const string DAYLENGTH16 = "\"day length\"";
        public const string VSOL24 = "\"solar panel voltage (V)\"";
        public const string VSOL16 = "\"solar panel voltage (V)\"";
        /// <summary>
        /// VSOL8 differs from VSOL16 only by the added "low res" wording, which keeps the two
        /// headers distinct.
        /// </summary>
        public const string VSOL8 = "\"solar panel voltage low res (V)\"";
        public const string VSOL_AVG16 = "\"solar panel voltage daily avg. (V)\"";
        public const string VCAP16 = "\"capacitor voltage (V)\"";
        public const string VCAP8 = "\"capacitor voltage low res (V)\"";
        public const string VCAP_AVG16 = "\"capacitor voltage daily avg. (V)\"";
        public const string TEMP24 = "\"temperature (deg C)\"";
        public const string TEMP32 = "\"temperature (deg C)\"";
        public const string TEMP_AVG24 = "\"temperature daily avg. (deg C)\"";
        public const string TEMP_AVG16 = "\"temperature daily avg. (deg C)\"";

        // GEO CONSTANTS
        public const string MAG_M16 = "\"magnetic field magnitude (nT)\"";
        public const string MAG_MAVG16 = "\"magnetic field magnitude daily avg (nT)\"";
        public const string MAG_X16 = "\"magnetic field X-axis (nT)\"";
        public const string MAG_Y16 = "\"magnetic field Y-axis (nT)\"";
        public const string MAG_Z16 = "\"magnetic field Z-axis (nT)\"";
        public const string ACCEL_M16 = "\"acceleration magnitude (G)\"";
        public const string ACCEL_X16 = "\"acceleration X-axis (G)\"";
        public const string ACCEL_Y16 = "\"acceleration Y-axis (G)\"";
        public const string ACCEL_Z16 = "\"acceleration Z-axis (G)\"";
        public const string ACCEL_DM8 = "\"acceleration delta of magnitude (G)\"";
        public const string ACCEL_DMAG16 = "\"acceleration delta of magnitude daily average (G)\"";

        // GEO EXTRA DATA CONSTANTS
        public const string AXM8 = "\"acceleration X-axis avg (G)\"";
        public const string AXS8 = "\"acceleration X-axis std dev (G)\"";

        public const string AYM8 = "\"acceleration Y-axis avg (G)\"";
        public const string AYS8 = "\"acceleration Y-axis std dev (G)\"";

        public const string AZM8 = "\"acceleration Z-axis avg (G)\"";
        public const string AZS8 = "\"acceleration Z-axis std dev (G)\"";

        /// <summary>
        /// The {0} is a String.Format placeholder and the literal quotes survive formatting, so
        /// String.Format(GS8, 2) gives the quoted text ending in "#2 (G)".
        /// </summary>
        public const string GS8 = "\"accleration magnitude std dev #{0} (G)\"";

        public const string GS_SCALE = "\"acceleration resolution (G)\"";
        
        public const string SFRQ16 = "\"acceleration sample rate (seconds)\"";

        public const string HRA_STAT = "\"HRA Status\"";

        // GEO CONSTANTS END

        public const string DEPTH24 = "\"depth (m)\"";
        public const string DEPTH16 = "\"depth (m)\"";
        public const string DEPTH_AVG16 = "\"depth daily avg. (m)\"";
        public const string DEPTH_AVG8 = "\"depth daily avg. low res (m)\"";
        public const string DEPTH_MAX16 = "\"depth daily maximum (m)\"";
        public const string DEPTH_MAX8 = "\"depth daily maximum low res (m)\"";
        public const string DEPTH_MIN16 = "\"depth daily minimum (m)\"";
        public const string CDR_DEPTH_RANGE = "\"CDR depth range (m)\"";
        public const string CDR_DAY_DOWNCOUNTER = "\"CDR release countdown (days)\"";
        public const string DSTAT8 = "\"tag status bitfield\"";

        /// <summary>
        /// The HST_ constants label the histogram metadata that goes with the BIN_X headers: start
        /// time, duration, and the first-bin value and bin size for depth, acceleration or
        /// temperature.
        /// </summary>
        public const string HST_START_UTC32 = "\"histogram start time\"";
        public const string HST_DUR16 = "\"histogram duration\"";
        public const string HST_DEPTH_MIN16 = "\"first bin depth (m)\"";
        public const string HST_DEPTH_SIZE16 = "\"depth bin size (m)\"";
        public const string HST_ACCEL_MIN16 = "\"first bin acceleration (G)\"";
        public const string HST_ACCEL_SIZE16 = "\"acceleration bin size (G)\"";
        public const string HST_TEMP_MIN16 = "\"first bin temperature (deg C)\"";
        public const string HST_TEMP_SIZE16 = "\"temperature bin size (deg C)\"";

        // filled in with the histogram bin numbers
        public const string BIN_X = "\"bin #{0} (% of time)\"";

        public const string SN16 = "\"tag serial number\"";

        #endregion Constants
    }
}
