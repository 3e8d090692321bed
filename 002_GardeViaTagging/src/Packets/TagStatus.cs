/*
 * Tag status codes set explicitly from 0 to 4; default(TagStatus) is Off.
 */
using GardeVia.Core;

namespace GardeVia.Tagging.Packets
{
    public enum TagStatus
    {
        Off=0,
        SafeShipping=1,
        Armed=2,
        OnFish=3,
        Reporting=4
    }

}
