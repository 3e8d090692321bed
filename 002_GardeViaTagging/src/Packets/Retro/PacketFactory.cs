using System;
using System.Collections.Generic;
using System.Linq;
using static GardeVia.Tagging.Packets.Retro.PacketFieldNames;

namespace GardeVia.Tagging.Packets.Retro
{
    /// <summary>
    /// Reads the lines that the SeaLib packet classes write with ToString: the packet name, then
    /// one value per column.
    /// </summary>
    public static class PacketFactory
    {
        /// <summary>
        /// The column names of each packet line, the name column first. A name follows the value
        /// the column holds (its width and meaning), which mostly matches the column heading.
        /// </summary>
        private static readonly Dictionary<PacketNames, PacketFieldNames[]> Layouts = new Dictionary<PacketNames, PacketFieldNames[]>
        {
            { PacketNames.SDPT_GEODAILY, new[] { TYPE, DSTAT8, DAYLENGTH16, NOON_UTC32, TEMP_AVG16, MAG_MAVG16, VCAP_AVG16, VSOL_AVG16 } },
            { PacketNames.SDPT_GEOSNSA, new[] { TYPE, UTC32, TEMP32, MAG_X16, MAG_Y16, MAG_Z16 } },
            { PacketNames.SDPT_GEOSNSB, new[] { TYPE, MAG_M16, VSOL16, VCAP16 } },
            { PacketNames.SDPT_GEOSNS, new[] { TYPE, UTC32, TEMP32, MAG_X16, MAG_Y16, MAG_Z16, MAG_M16, VSOL16, VCAP16 } },
            { PacketNames.SDPT_GEO2DAILY, new[] { TYPE, DSTAT8, DAYLENGTH16, VCAP_AVG16, NOON_UTC32, TEMP_AVG16, VSOL_AVG16, MAG_MAVG16, ARGOS_TXSN16, CHECKSUMVALID } },
            { PacketNames.SDPT_GEO2ENG, new[] { TYPE, DSTAT8, SN16, ARGOS_TXSN16, UTC32, VSOL_AVG16, VCAP_AVG16, TEMP_AVG16, MAG_MAVG16, CHECKSUMVALID } },
            { PacketNames.SDPT_GEO2SNS, new[] { TYPE, DSTAT8, UTC32, TEMP32, MAG_X16, MAG_Y16, MAG_Z16, VSOL16, CHECKSUMVALID } },
            { PacketNames.SDPT_MODDAILY, new[] { TYPE, CHECKSUMVALID, SN16, DSTAT8, DEPTH_AVG16, DEPTH_MAX16, DEPTH_MIN16, ACCEL_DMAVG16, TEMP_AVG24, MAG_MAVG16, DAYLENGTH16, NOON_UTC32, VCAP_AVG16, VSOL_AVG16, ARGOS_DDC16, CDR_DEPTH_RANGE } },
            { PacketNames.SDPT_MODSNS, new[] { TYPE, CHECKSUMVALID, UTC32, DEPTH24, TEMP24, ARGOS_TXSN32, VSOL16, VCAP16, MAG_M16, ACCEL_X16, ACCEL_Y16, ACCEL_Z16 } },
            { PacketNames.SDPT_MODSN2, new[] { TYPE, CHECKSUMVALID, ARGOS_TXSN16, UTC32, DEPTH24, VSOL24, VCAP8, TEMP24, MAG_X16, MAG_Y16, MAG_Z16, ACCEL_X16, ACCEL_Y16, ACCEL_Z16, ACCEL_DM8, VSOL8 } },
            { PacketNames.SDPT_MODENG, new[] { TYPE, CHECKSUMVALID, DSTAT8, SN16, ARGOS_TXSN16, UTC32, NOON_UTC32, DAYLENGTH16, VSOL_AVG16, VCAP_AVG16, TEMP_AVG16, MAG_MAVG16, MAG_M16, DEPTH_AVG16, DEPTH16 } },
            { PacketNames.SDPT_MODEN3, new[] { TYPE, CHECKSUMVALID, DSTAT8, SN16, ARGOS_TXSN16, UTC32, NOON_UTC32, DAYLENGTH16, VSOL_AVG16, VCAP_AVG16, TEMP_AVG16, MAG_MAVG16, CDR_DEPTH_RANGE, CDR_DAY_DOWNCOUNTER, RFSD_TXSN16, DEPTH16 } },
            { PacketNames.SDPT_HST_DEPTH, Repeat(new[] { TYPE, CHECKSUMVALID, HST_START_UTC32, HST_DUR16, HST_DEPTH_MIN16, HST_DEPTH_SIZE16 }, 19, BIN_X) },
            { PacketNames.SDPT_HRA_TS, Repeat(new[] { TYPE, UTC32, SFRQ16, DSTAT8 }, 4, ACCEL_X16, ACCEL_Y16, ACCEL_Z16) },
            { PacketNames.SDPT_HRA_GS, Repeat(new[] { TYPE, CHECKSUMVALID, UTC32, GS_SCALE }, 24, GS8) },
            { PacketNames.SDPT_HRA_3XMS, Repeat(new[] { TYPE, CHECKSUMVALID, UTC32, GS_SCALE }, 4, AXS8, AXM8, AYS8, AYM8, AZS8, AZM8) },
            { PacketNames.SDPT_POSMAG, new[] { TYPE, MAG_MAVG16 } },
            { PacketNames.SDPT_SAMDAILY, new[] { TYPE, DSTAT8, NOON_MES32, DAYLENGTH16, VCAP_AVG16, VSOL_AVG16, TEMP_AVG16, TEMP_MAX16, TEMP_MIN16, XSUM8, CHECKSUMVALID } }
        };

        private static PacketFieldNames[] Repeat(PacketFieldNames[] head, int count, params PacketFieldNames[] group)
        {
            return head.Concat(Enumerable.Repeat(group, count).SelectMany(g => g)).ToArray();
        }

        /// <summary>
        /// A line whose first value names no known layout is UNKNOWN, with the whole line in its
        /// one field; a line with the wrong number of values is ERROR, with the message in
        /// Fields[1]. The layouts are those of SeaLib, whatever the version.
        /// </summary>
        public static Packet ParsePacket(string[] splitLine, PacketVersions version)
        {
            PacketFieldNames[] layout = null;
            if (!Enum.IsDefined(typeof(PacketNames), splitLine[0])
                || !Layouts.TryGetValue((PacketNames)Enum.Parse(typeof(PacketNames), splitLine[0]), out layout))
            {
                var unknown = new Packet(PacketNames.UNKNOWN);
                unknown.Fields.Add(new PacketField(UNKNOWN.ToString(), string.Join(",", splitLine)));
                return unknown;
            }

            if (layout.Length != splitLine.Length)
            {
                var error = new Packet(PacketNames.ERROR);
                error.Fields.Add(new PacketField(TYPE.ToString(), splitLine[0]));
                error.Fields.Add(new PacketField(ERROR.ToString(), string.Format("{0} has {1} values, {2} expected", splitLine[0], splitLine.Length, layout.Length)));
                return error;
            }

            var packet = new Packet((PacketNames)Enum.Parse(typeof(PacketNames), splitLine[0]));
            for (int i = 0; i < layout.Length; i++)
            {
                packet.Fields.Add(new PacketField(layout[i].ToString(), splitLine[i]));
            }
            return packet;
        }
    }
}
