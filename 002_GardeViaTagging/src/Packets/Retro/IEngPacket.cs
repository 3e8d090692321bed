using System;

namespace GardeVia.Tagging.Packets.Retro
{
    /// <summary>
    /// Contract for packets that expose ArgosTxSN, TagSN, checksum state and ArgosSigStr;
    /// AddEngInfo takes an Int32 and returns a Packet.
    /// </summary>
    public interface IEngPacket
    {
        Packet AddEngInfo(Int32 sigStr);
        Int32 ArgosTxSN { get; }
        int TagSN { get; }
        Boolean IsChecksumOK { get; }
        Int32 ArgosSigStr { get; }
    }
}
