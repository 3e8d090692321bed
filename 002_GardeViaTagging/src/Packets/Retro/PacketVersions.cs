namespace GardeVia.Tagging.Packets.Retro
{
    public enum PacketVersions
    {
        /// <summary>
        /// UNKNOWN comes last at 2, so a default value of zero means BELLANEX.
        /// </summary>
        BELLANEX=0,
        SEALIB=1,
        UNKNOWN=2
    }
}
