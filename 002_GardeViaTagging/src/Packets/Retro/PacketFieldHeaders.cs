/*
 * Holds header text for packet fields as string constants. Each constant is named after a
 * PacketFieldNames member, and each value is wrapped in literal double-quote characters. Several
 * constants with different numeric suffixes share identical text. Four of them hold a {0} slot to
 * be filled with string.Format.
 */
namespace GardeVia.Tagging.Packets.Retro
{
    public static class PacketFieldHeaders
    {

        /// <summary>
        /// The quote characters are part of the value, so XSUM8 has length 10: the eight letters of
        /// checksum plus two quotes.
        /// </summary>
        public const string XSUM8 = "\"checksum\"";
        /// <summary>
        /// The 32, 16 and 8 ARGOS_TXSN constants carry identical text, so the header alone does not
        /// show which variant produced a column.
        /// </summary>
        public const string ARGOS_TXSN32 = "\"argos transmission number\"";
        public const string ARGOS_TXSN16 = "\"argos transmission number\"";
        public const string ARGOS_TXSN8 = "\"argos transmission number\"";
        public const string ARGOS_DDC16 = "\"argos transmit day countdown\"";
        public const string RFSD_TXSN16 = "\"RFSD transmission attempt serial number\"";
        public const string UTC32 = "\"reference date and time\"";
        public const string NOON_UTC32 = "\"noon date and time\"";
        public const string DAYLENGTH16 = "\"day length\"";

        /// <summary>
        /// VSOL24 and VSOL16 share one text; VSOL8 differs only by its low res wording.
        /// </summary>
        public const string VSOL24 = "\"solar panel voltage (V)\"";
        public const string VSOL16 = "\"solar panel voltage (V)\"";
        public const string VSOL8 = "\"solar panel voltage low res (V)\"";
        public const string VSOL_AVG16 = "\"solar panel voltage daily avg. (V)\"";
        public const string VCAP16 = "\"capacitor voltage (V)\"";
        public const string VCAP8 = "\"capacitor voltage low res (V)\"";
        public const string VCAP_AVG16 = "\"capacitor voltage daily avg. (V)\"";
        /// <summary>
        /// TEMP24 and TEMP32 share one text, as do TEMP_AVG24 and TEMP_AVG16 below.
        /// </summary>
        public const string TEMP24 = "\"temperature (deg C)\"";
        public const string TEMP32 = "\"temperature (deg C)\"";

        public const string TEMP_AVG24 = "\"temperature daily avg. (deg C)\"";
        public const string TEMP_AVG16 = "\"temperature daily avg. (deg C)\"";
        public const string MAG_M16 = "\"magnetic field magnitude (nT)\"";
        public const string MAG_MAVG16 = "\"magnetic field magnitude daily avg (nT)\"";
        /// <summary>
        /// A composite format with one slot: string.Format(MAG_C16, "X") returns magnetic field
        /// X-axis (nt), still wrapped in its quote characters.
        /// </summary>
        public const string MAG_C16 = "\"magnetic field {0}-axis (nt)\"";
        public const string MAG_X16 = "\"magnetic field X-axis (nT)\"";
        public const string MAG_Y16 = "\"magnetic field Y-axis (nT)\"";
        public const string MAG_Z16 = "\"magnetic field Z-axis (nT)\"";
        public const string ACCEL_M16 = "\"acceleration magnitude (G)\"";
        /// <summary>
        /// Same one-slot form as MAG_C16; passing Y yields acceleration Y-axis (G) inside quotes.
        /// </summary>
        public const string ACCEL_C16 = "\"acceleration {0}-axis (G)\"";

        public const string ACCEL_X16 = "\"acceleration X-axis (G)\"";
        public const string ACCEL_Y16 = "\"acceleration Y-axis (G)\"";
        public const string ACCEL_Z16 = "\"acceleration Z-axis (G)\"";
        public const string ACCEL_DM8 = "\"acceleration delta of magnitude (G)\"";
        public const string ACCEL_DMAVG16 = "\"acceleration delta of magnitude daily average (G)\"";
        public const string AXM8 = "\"acceleration X-axis avg (G)\"";
        public const string AXS8 = "\"acceleration X-axis std dev (G)\"";
        public const string AYM8 = "\"acceleration Y-axis avg (G)\"";
        public const string AYS8 = "\"acceleration Y-axis std dev (G)\"";
        public const string AZM8 = "\"acceleration Z-axis avg (G)\"";

        public const string AZS8 = "\"acceleration Z-axis std dev (G)\"";
        /// <summary>
        /// The slot takes an index, so string.Format(GS8, 2) yields text ending in std dev #2 (G),
        /// inside quotes.
        /// </summary>
        public const string GS8 = "\"accleration magnitude std dev #{0} (G)\"";
        public const string GS_SCALE = "\"acceleration resolution (G)\"";
        public const string SFRQ16 = "\"acceleration sample rate (seconds)\"";
        public const string HRA_STAT = "\"HRA Status\"";
        /// <summary>
        /// DEPTH24 and DEPTH16 share one text; the AVG8 and MAX8 variants are set apart by low res.
        /// </summary>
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
        public const string HST_START_UTC32 = "\"histogram start time\"";
        public const string HST_DUR16 = "\"histogram duration\"";
        public const string HST_DEPTH_MIN16 = "\"first bin depth (m)\"";
        public const string HST_DEPTH_SIZE16 = "\"depth bin size (m)\"";
        public const string HST_ACCEL_MIN16 = "\"first bin acceleration (G)\"";
        public const string HST_ACCEL_SIZE16 = "\"acceleration bin size (G)\"";

        public const string HST_TEMP_MIN16 = "\"first bin temperature (deg C)\"";
        public const string HST_TEMP_SIZE16 = "\"temperature bin size (deg C)\"";
        /// <summary>
        /// Built once per bin with string.Format: an index of 0 gives bin #0 (% of time) inside
        /// quotes, and composite formatting keeps the percent sign as literal text.
        /// </summary>
        public const string BIN_X = "\"bin #{0} (% of time)\"";

        public const string SN16 = "\"tag serial number\"";
        public const string TEMP_NMAX16 = "\"temperature nighttime max (deg C)\"";
    }
}
