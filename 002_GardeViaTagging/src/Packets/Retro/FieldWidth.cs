namespace GardeVia.Tagging.Packets.Retro
{
    /// <summary>
    /// U8 to U32 take the values 0 to 3, and I8 to I32 take 4 to 7, in declaration order.
    /// </summary>
    public enum FieldWidth
    {
        U8,
        U16,
        U24,
        U32,
        I8,
        I16,
        I24,
        I32
    }
}
