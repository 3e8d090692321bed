/*
 * Trigger kinds numbered 0 to 5 in declaration order; None is the default.
 */
namespace GardeVia.Tagging.Packets
{
    public enum TriggerState
    {
        None,
        Time,
        Dark,
        DeltaTemp,
        MinTemp,
        Reset
    }
}
