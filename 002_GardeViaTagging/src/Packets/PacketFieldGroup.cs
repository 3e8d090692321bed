/*
 * A named list of field names that serializes to JSON and also acts as an IGrouping keyed by
 * GroupName, so enumerating the group yields its field names.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GardeVia.Tagging.Packets {
    [JsonObject]
    public class PacketFieldGroup : IGrouping<string, string> {
        public PacketFieldGroup() {
            // The list exists from construction, so a new group enumerates as empty instead of
            // throwing.
            Fields = new List<string>();
        }

        [JsonProperty, JsonRequired]
        public string GroupName { get; set; }

        [JsonProperty, JsonRequired]
        public List<string> Fields { get; private set; }

        /// <summary>
        /// Key only mirrors GroupName, so it is left out of the JSON.
        /// </summary>
        [JsonIgnore]
        public string Key {
            get {
                return GroupName;
            }
        }

        public IEnumerator<string> GetEnumerator() {
            return Fields.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return Fields.GetEnumerator();
        }
    }
}
