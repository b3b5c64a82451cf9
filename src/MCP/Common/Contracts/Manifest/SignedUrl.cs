/*
 * Manifest entry for a pre-signed download URL with its source and expiry, read from element
 * attributes or by XmlSerializer, and compared memberwise.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Equ;

namespace MCP.Common.Contracts.Manifest
{
    public class SignedUrl : MemberwiseEquatable<SignedUrl>
    {
        public SignedUrl()
        {
        }

        public SignedUrl(XElement element)
        {
            Source = element?.Attribute("source")?.Value;
            Url = element?.Attribute("url")?.Value;
            string expiryTime = element?.Attribute("expires")?.Value;
            if (expiryTime != null)
            {
                // Any xs:dateTime is taken, the Z form of the service and the offset form that
                // ToXml writes, as local time. A missing attribute leaves ExpiryTime at
                // DateTime.MinValue.
                ExpiryTime = XmlConvert.ToDateTime(expiryTime, XmlDateTimeSerializationMode.Local);
            }
        }

        [XmlAttribute("source")]
        public string Source { get; set; }

        [XmlAttribute("expires")]
        public DateTime ExpiryTime { get; set; }

        [XmlAttribute("url")]
        public string Url { get; set; }
    }
}
