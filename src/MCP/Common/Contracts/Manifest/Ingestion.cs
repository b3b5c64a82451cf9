/*
 * Maps a manifest file's ingestion element to its s3 location, either through XmlSerializer or
 * from a parsed XElement.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MCP.Common.Contracts.Manifest
{
    public class Ingestion
    {
        [XmlElement("s3")]
        public S3Location Location { get; set; }

        public Ingestion() { }

        public Ingestion(XElement element)
        {
            Location = new S3Location(element?.FirstChildElement("s3"));
        }
    }
}
