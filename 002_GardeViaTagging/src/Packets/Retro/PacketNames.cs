/*
 * Maps packet kinds to explicit integer codes listed out of numeric order. UNKNOWN, HEADER,
 * SDPT_MODEN2 and SDPT_HST_ACCEL get negative codes, and ERROR sits at 251.
 */
namespace GardeVia.Tagging.Packets.Retro
{
    public enum PacketNames
    {
        UNKNOWN=-1,
        HEADER=-2,
        ERROR=251,
        /// <summary>
        /// IGNORE is 0, so default(PacketNames) is IGNORE, not UNKNOWN.
        /// </summary>
        IGNORE=0,
        /// <summary>
        /// No member has code 21 or 31, so casting either yields an undefined PacketNames value.
        /// </summary>
        SDPT_GEODAILY=1,
        SDPT_GEOSNSA=2,
        SDPT_GEOSNSB=3,
        SDPT_GEOSNS=10,
        SDPT_GEO2ENG=13,
        SDPT_GEO2DAILY=14,
        SDPT_GEO2SNS=15,
        SDPT_MODDAILY=4,
        SDPT_MODSNS=5,
        SDPT_MODSN2=6,
        SDPT_MODENG=11,
        SDPT_MODEN2=-3,
        SDPT_MODEN3=20,
        SDPT_HST_DEPTH=7,
        SDPT_HST_ACCEL=-4,
        SDPT_HST_TEMP=9,
        SDPT_POSDPT=12,
        SDPT_POSDP2=16,
        SDPT_POSMAG=22,
        SDPT_POSTMP=23,
        SDPT_HRA_TS=17,
        SDPT_HRA_GS=18,
        SDPT_HRA_3XMS=19,
        SDPT_HRA_HST=8,
        SDPT_SAMDAILY=26,
        SDPT_SAMDAILY2=27,
        SDPT_SAMDAILY3=29,
        SDPT_SAMENG=25,
        SDPT_SAMEN2=28,
        SDPT_SAMEN3=30,
        SDPT_3DDAILY=33,
        SDPT_3DENG=32,
        SDPT_3DSNS=34,
        SDPT_TTENG=24
    }
}
