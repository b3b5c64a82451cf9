/*
 * Manifest entry for a content type and byte length, read from XML attributes or by XmlSerializer,
 * and compared memberwise.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Equ;

namespace MCP.Common.Contracts.Manifest
{
    public class Content : MemberwiseEquatable<Content>
    {

        public Content()
        {
        }

        public Content(XElement element)
        {
            this.Type = element?.Attribute("type")?.Value;
            // A missing or non-numeric length leaves Length at 0 instead of throwing.
            if (long.TryParse(element?.Attribute("length")?.Value, out long length))
            {
                this.Length = length;
            }
        }

        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("length")]
        public long Length { get; set; }

    }
}
