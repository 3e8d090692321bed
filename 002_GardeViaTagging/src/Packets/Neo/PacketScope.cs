/*
 * Holds the protocol definition as plain lists of field descriptors, packet descriptors and their
 * groups, read from and written to indented JSON with one shared serializer. Lookups scan the
 * lists in order and return the first match or null, logging an error on a miss; the factory and
 * the fields resolve names and ids through them. Validate checks for duplicate field names,
 * duplicate packet ids and missing behavior settings, and Load does not call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using System.IO;
using Newtonsoft.Json;

namespace GardeVia.Tagging.Packets.Neo
{
    public class PacketScope : IPacketScope
    {
        protected static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static and shared by Load and Save, so both use the same settings;
        /// FloatParseHandling.Decimal reads non-integer JSON numbers as decimal rather than double.
        /// </summary>
        protected static JsonSerializer JS = JsonSerializer.Create(new JsonSerializerSettings { 
             Formatting = Formatting.Indented
        ,FloatParseHandling = FloatParseHandling.Decimal
        ,NullValueHandling = NullValueHandling.Ignore
        });
 




        /// <summary>
        /// Returns the first group with this exact name, or null. PacketGroups must have been set,
        /// as by Load, because the constructor leaves it null.
        /// </summary>
        public PacketGroup GetPacketGroup(string name)
        {
            return this.PacketGroups.FirstOrDefault(g=>g.GroupName ==name);
        }

        public PacketFieldGroup GetFieldGroup(string name)
        {
            return this.FieldGroups.FirstOrDefault(g => g.GroupName == name);
        }

        /// <summary>
        /// Sorted by name on each call; the result is a deferred query over the live list.
        /// </summary>
        public IEnumerable<PacketGroup> GetPacketGroups()
        {
            return this.PacketGroups.OrderBy(group => group.GroupName);
        }

        public IEnumerable<PacketFieldGroup> GetFieldGroups()
        {
            return this.FieldGroups.OrderBy(group => group.GroupName);
        }

        public IEnumerable<string> GetFieldNames()
        {
            return this.Fields.OrderBy(field=>field.TypeName).Select(field => field.TypeName);
        }

        /// <summary>
        /// Names come out in id order, not name order, e.g. ids 3, 1, 2 named C, A, B give A, B, C.
        /// </summary>
        public IEnumerable<string> GetPacketNames()
        {
            return this.Packets.OrderBy(packet => packet.TypeId).Select(packet => packet.TypeName);
        }

        /// <summary>
        /// Deserializes the whole scope from a JSON file; properties absent from the file keep the
        /// constructor's empty Fields and Packets lists.
        /// </summary>
        public static PacketScope Load(string fileName)
        {
            using(JsonTextReader jReader = new JsonTextReader(File.OpenText(fileName)))
            {
                return JS.Deserialize<PacketScope>(jReader);
            }
        }

        /// <summary>
        /// Creates or overwrites the file; null properties such as unset groups are left out
        /// because of NullValueHandling.Ignore.
        /// </summary>
        public static void Save(PacketScope scope, string fileName)
        {
            using (JsonTextWriter jWriter = new JsonTextWriter(File.CreateText(fileName)))
            {
                JS.Serialize(jWriter,scope);
            }

        }

        /// <summary>
        /// Empty lists let lookups on a new scope return null instead of throwing; both group lists
        /// stay null.
        /// </summary>
        public PacketScope()
        {
            this.Fields = new List<PacketFieldDescriptor>();
            this.Packets = new List<PacketDescriptor>();
        }
        #region Public Methods

        public List<PacketFieldDescriptor> Fields { get; set; }
        
        public List<PacketDescriptor> Packets { get; set; }

        public List<PacketFieldGroup> FieldGroups { get; set; }

        public List<PacketGroup> PacketGroups { get; set; }

        /// <summary>
        /// Found by fixed name; Create needs it whenever a type id has no descriptor.
        /// </summary>
        public PacketDescriptor GetUnknownPacketDescriptor()
        {
            return this.GetPacketByName("SDPT_UNKNOWN");
        }

        public PacketDescriptor GetErrorPacketDescriptor()
        {
            return this.GetPacketByName("SDPT_ERROR");
        }

        /// <summary>
        /// With duplicate ids the first in list order wins; Validate returns false for such a list.
        /// </summary>
        public PacketDescriptor GetPacketById(int typeId)
        {

            _logger.Trace("Retrieving description for packet {0}",typeId);
            PacketDescriptor result = (from pd in this.Packets
                                       where pd.TypeId == typeId
                                       select pd).FirstOrDefault();
            if (result == null)
                _logger.Error("Couldn't find description for packet {0}", typeId);
            else
                _logger.Trace("Description found for packet {0}: {1} ({2})", result.TypeId, result.TypeName, string.Join(",", result.Structure));

            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match; TypeField upper-cases its text before calling this, so a
        /// name stored with lower-case letters cannot be found that way.
        /// </summary>
        public PacketDescriptor GetPacketByName(string typeName)
        {
            _logger.Trace("Retrieving description for packet {0}",typeName);
            PacketDescriptor result = (from pd in this.Packets
                                       where pd.TypeName == typeName
                                       select pd).FirstOrDefault();
            if (result == null)
                _logger.Error("Couldn't find description for packet {0}", typeName);
            else
                _logger.Trace("Description found for packet {0}: {1} ({2})", result.TypeId, result.TypeName, string.Join(",", result.Structure));

            return result;
        }

        public PacketFieldDescriptor GetFieldByName(string typeName)
        {
            _logger.Trace("Retriving description for field {0}",typeName);
            PacketFieldDescriptor result = (from fd in this.Fields
                                                where fd.TypeName == typeName
                                                select fd).FirstOrDefault();
            if (result == null)
                _logger.Error("Couldn't find description for field {0}", typeName);
            else
                _logger.Trace("Description found for field {0}: {1}", result.TypeName, result.Behavior.ToString());

            return result;
        }

        /// <summary>
        /// Returns false at the first duplicate field name, field missing the settings its behavior
        /// needs, or duplicate packet id, and true otherwise. Type, DailyStatus, SamStatus and
        /// AccelScaled need NumericSettings, Time needs TimeSettings, and Blank needs none. An
        /// unknown behavior throws instead of returning false, and packet names and structures are
        /// not checked.
        /// </summary>
        public bool Validate()
        {
            HashSet<string> nameSet = new HashSet<string>();
            HashSet<int> idSet = new HashSet<int>();
            // Names compare case-sensitively, so "A" and "a" count as different names.
            foreach (PacketFieldDescriptor field in this.Fields)
            {
                if (nameSet.Contains(field.TypeName))
                    return false;
                nameSet.Add(field.TypeName);

                switch (field.Behavior)
                {
                    case PacketFieldBehavior.Numeric:
                        if (field.NumericSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.String:
                        if (field.StringSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.Time:
                        if (field.TimeSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.Type:
                        if (field.NumericSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.DailyStatus:
                        if (field.NumericSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.SamStatus:
                        if (field.NumericSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.AccelScaled:
                        if (field.NumericSettings == null)
                            return false;
                        break;
                    case PacketFieldBehavior.Blank:
                        break;
                    default:
                        throw new Exception("Unexpected Packet Field Behavior");
                }
            }
            foreach (PacketDescriptor packet in this.Packets)
            {
                if (idSet.Contains(packet.TypeId))
                    return false;
                idSet.Add(packet.TypeId);
            }

            return true;
        }
        #endregion
    }
}
