/*
 * Manifest entry for a local file, read from an XML element's path and name attributes or by
 * XmlSerializer, with memberwise value equality through Equ.
 */
using System.Xml.Linq;
using System.Xml.Serialization;
using Equ;

namespace MCP.Common.Contracts.Manifest
{
    public class LocalFile : MemberwiseEquatable<LocalFile>
    {
        public LocalFile()
        {
            
        }

        public LocalFile(XElement element)
        {
            Path = element?.Attribute("path")?.Value;
            FileName = element?.Attribute("name")?.Value;

            // Path "bin" with name "game.exe" gives bin\game.exe on Windows, and ToString returns
            // this combined value.
            FilePath = System.IO.Path.Combine(Path ?? string.Empty, FileName ?? string.Empty);
        }

        [XmlAttribute("path")]
        public string Path { get; set; }

        [XmlAttribute("name")]
        public string FileName { get; set; }

        public string FilePath { get; set; }

        public override string ToString()
        {
            return FilePath;
        }
    }
}
