/*
 * Reads only the schema version of a JSON document; bad JSON throws.
 */
using Newtonsoft.Json;

namespace Amazon.MCP.Common.Data
{
    public class SchemaVersionObject
    {
        public string SchemaVersion { get; set; }

        public static SchemaVersionObject FromJson(string json)
        {
            return JsonConvert.DeserializeObject<SchemaVersionObject>(json) ?? new SchemaVersionObject();
        }
    }
}
