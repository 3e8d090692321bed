/*
 * Named list of packet strings that serializes to JSON as GroupName plus Packets and can be used
 * as a LINQ grouping, with Key mirroring GroupName and enumeration walking Packets.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GardeVia.Tagging.Packets {
    [JsonObject]
    public class PacketGroup : IGrouping<string, string> {
        public PacketGroup() {
            Packets = new List<string>();;
        }

        [JsonProperty, JsonRequired]
        public string GroupName { get; set; }

        [JsonIgnore]
        public string Key => GroupName;

        [JsonProperty, JsonRequired]
        public List<string> Packets { get; private set; }

        public IEnumerator<string> GetEnumerator() => Packets.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => Packets.GetEnumerator();
    }
}
