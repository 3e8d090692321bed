/*
 * Enums that sort packet fields by behavior, string layout, time display type and description
 * argument kind.
 */
using System;

namespace GardeVia.Tagging.Packets
{
    public enum PacketFieldBehavior
    {
        /// <summary>
        /// Behavior codes start at 1, so an unset PacketFieldBehavior is 0 and matches no member.
        /// </summary>
        Numeric=1,
        String=2,
        Time=3,
        Type=4,
        Blank=5,
        DailyStatus=6,
        SamStatus = 7,
        AccelScaled = 8,
    }


    public enum PacketFieldStringMode
    {
        SizePrefix,
        CharSuffix,
        FixedWidth
    }

    public enum PacketFieldTimeType
    {
        DateTime,
        TimeSpan
    }

    public enum PacketFieldDescriptionArguments
    {
        Position,
        Ordinal,
        Occurance
    }
}
