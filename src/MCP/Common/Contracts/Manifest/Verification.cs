/*
 * Manifest entry describing how content is checked: a method, an algorithm taken from the alg
 * attribute, and its data. All are kept as raw strings without validation, and missing attributes
 * stay null.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Equ;

namespace MCP.Common.Contracts.Manifest
{
    public class Verification : MemberwiseEquatable<Verification>
    {
        public Verification()
        {
        }

        public Verification(XElement element)
        {
            Method = element?.Attribute("method")?.Value;
            Algorithm = element?.Attribute("alg")?.Value;
            Data = element?.Attribute("data")?.Value;
        }

        [XmlAttribute("method")]
        public string Method { get; set; }

        [XmlAttribute("alg")]
        public string Algorithm { get; set; }

        [XmlAttribute("data")]
        public string Data { get; set; }
    }
}
