/*
 * Unit selector for time spans; Seconds is 0 and so is the default.
 */
namespace GardeVia.Tagging.Packets.Retro
{
    public enum TimeSpanUnits
    {
        Seconds,
        Minutes
    }
}
