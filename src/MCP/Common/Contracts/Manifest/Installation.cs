/*
 * Maps a manifest file's installation element to its local file location; ToString renders that
 * location, and the manifest reads each file's install path from it.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MCP.Common.Contracts.Manifest
{
    public class Installation
    {
        [XmlElement("local")]
        public LocalFile Location { get; set; }

        public Installation() { }

        public Installation(XElement element)
        {
            Location = new LocalFile(element?.FirstChildElement("local"));
        }

        public override string ToString()
        {
            return $"{Location}";
        }
    }
}
