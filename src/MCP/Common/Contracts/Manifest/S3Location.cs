/*
 * Manifest entry naming an object in an S3 bucket, filled from an element's bucket and key
 * attributes, with memberwise value equality.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Equ;

namespace MCP.Common.Contracts.Manifest
{
    
    public class S3Location : MemberwiseEquatable<S3Location>
    {
        public S3Location()
        {
        }

        public S3Location(XElement element)
        {
            Bucket = element?.Attribute("bucket")?.Value;
            Key = element?.Attribute("key")?.Value;
        }

        [XmlAttribute("bucket")]
        public string Bucket { get; set; }

        [XmlAttribute("key")]
        public string Key { get; set; }

        public override string ToString()
        {
            // Bucket "b" with key "dir/f.bin" gives "b/dir/f.bin".
            return Bucket + "/" + Key;
        }

    }
}
