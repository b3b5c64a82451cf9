/*
 * Base for stored entries: an Id saved to JSON, plus a type tag and storage prefix that each
 * subclass supplies and JSON skips, with memberwise equality from Equ.
 */
using Equ;
using Newtonsoft.Json;


namespace Amazon.MCP.Common.Contracts
{
    public abstract class PersistantEntry : MemberwiseEquatable<PersistantEntry>
    {
        public string Id { get; set; }
        [JsonIgnore]
        public abstract string Type { get;}
        [JsonIgnore]
        public abstract string StoragePrefix { get; }
    }
}
