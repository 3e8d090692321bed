using System;

namespace GardeVia.Tagging.Packets
{
    /// <summary>
    /// Bits of the daily tag status byte (DSTAT8). NoNoon is the tag's DSTAT8_NONOON (0x01); the
    /// other flags take the next bits in the order they are listed.
    /// </summary>
    [Flags]
    public enum DailyStatusFlags
    {
        None = 0,
        NoNoon = 0x01,
        Abort = 0x02,
        LogError = 0x04,
        Crushed = 0x08,
        Released = 0x10,
        ClockLoss = 0x20,
        CDR_Request = 0x40
    }
}
