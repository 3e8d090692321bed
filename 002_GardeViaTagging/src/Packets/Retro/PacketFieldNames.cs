/*
 * Enumerates packet field identifiers. Only ERROR has an explicit value, so the rest count upward
 * from it in declaration order: UNKNOWN is 1, TYPE 2, BLANK8 3.
 */
namespace GardeVia.Tagging.Packets.Retro
{
    public enum PacketFieldNames
    {
        /// <summary>
        /// ERROR is 0, so it is also the value of an unset PacketFieldNames variable.
        /// </summary>
        ERROR=0,
        UNKNOWN,
        TYPE,
        BLANK8,
        CHECKSUMVALID,
        BYTE,
        SSTAT8,

        /// <summary>
        /// Inserting or reordering a member renumbers every member after it, which changes the
        /// integer behind any value stored or cast as a number.
        /// </summary>
        MES32,
        NOON_MES32,

        XSUM8,
        ARGOS_TXSN8_256,
        ARGOS_TXSN32,
        ARGOS_TXSN16,
        ARGOS_TXSN8,
        ARGOS_DDC16,
        RFSD_TXSN16,

        UTC32,
        NOON_UTC32,

        DAYLENGTH16,

        VSOL24,
        VSOL16,
        VSOL8,
        VSOL_AVG8,
        VSOL_AVG16,
        VCAP16,
        VCAP8,
        VCAP_AVG8,
        VCAP_AVG16,
        TEMP24,
        TEMP32,

        TEMP_AVG24,
        TEMP_AVG16,
        TEMP_RATE16,

        MAG_M16,
        MAG_MAVG16,
        MAG_C16,
        MAG_X16,
        MAG_Y16,
        MAG_Z16,

        ACCEL_M16,
        ACCEL_C16,
        ACCEL_X16,
        ACCEL_Y16,
        ACCEL_Z16,

        ACCEL_DM8,
        ACCEL_DMAVG16,

        AXM8,
        AXS8,
        AYM8,
        AYS8,
        AZM8,
        AZS8,
        GS8,
        GS_SCALE,
        SFRQ16,
        HRA_STAT,

        DEPTH24,
        DEPTH16,
        DEPTH_AVG16,
        DEPTH_AVG8,
        DEPTH_MAX16,
        DEPTH_MAX8,
        DEPTH_MIN8,
        DEPTH_MIN16,
        CDR_DEPTH_RANGE,
        CDR_DAY_DOWNCOUNTER,
        DSTAT8,
        HST_START_UTC32,
        HST_DUR16,

        HST_DEPTH_MIN16,
        HST_DEPTH_SIZE16,

        HST_ACCEL_MIN16,
        HST_ACCEL_SIZE16,

        HST_TEMP_MIN16,
        HST_TEMP_SIZE16,

        /// <summary>
        /// Like MAG_C16 and ACCEL_C16, BIN_X has a matching PacketFieldHeaders format string with a
        /// {0} slot.
        /// </summary>
        BIN_X,

        SN16,

        TEMP_MAX16,
        TEMP_MIN16,
        TEMP16,
        TEMP_NMAX16,
        TEMP8
    }
}
