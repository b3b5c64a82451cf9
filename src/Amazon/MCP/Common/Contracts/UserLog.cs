/*
 * A stored user log entry with a date; its type tag "userlog" and storage prefix "UserLog" are
 * fixed and left out of JSON.
 */
using System;
using Newtonsoft.Json;

namespace Amazon.MCP.Common.Contracts
{
    public class UserLog : PersistantEntry
    {
        public DateTime Date { get; set; }

        [JsonIgnore]
        public override string Type { get { return "userlog"; } }
        [JsonIgnore]
        public override string StoragePrefix { get { return "UserLog"; } }
    }
}
