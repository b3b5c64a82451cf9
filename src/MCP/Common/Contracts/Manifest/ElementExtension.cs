/*
 * Finds the first child with the given name in the namespace held by Manifest.NS, or null, so
 * Manifest.NS must already be set.
 */
using System.Xml.Linq;

namespace MCP.Common.Contracts.Manifest
{
    public static class ElementExtension
    {
        public static XElement FirstChildElement(this XElement element, string name)
        {
            foreach (var child in element?.Elements(Manifest.NS + name))
            {
                return child;
            }

            return null;
        }
    }
}
