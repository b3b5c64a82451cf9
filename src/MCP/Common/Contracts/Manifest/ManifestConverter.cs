/*
 * Converts manifests to and from XML text. ToXml serializes with XmlSerializer and omits the XML
 * declaration. FromXml parses into an XDocument and uses Manifest's element-walking constructor,
 * which also sets Manifest.NS.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MCP.Common.Contracts.Manifest
{
    public class ManifestConverter
    {
        public string ToXml(Manifest manifest)
        {
            StringWriter stream = new StringWriter();
            var settings = new XmlWriterSettings() { OmitXmlDeclaration = true };
            var writer = XmlWriter.Create(stream, settings);
            var serializer = new XmlSerializer(manifest.GetType());
            serializer.Serialize(writer, manifest);
            return stream.ToString();
        }

        public Manifest FromXml(string xml)
        {
            return new Manifest(XDocument.Parse(xml));
        }
    }
}
