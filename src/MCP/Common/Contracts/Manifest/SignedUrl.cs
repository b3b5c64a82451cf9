/*
 * Manifest entry for a pre-signed download URL with its source and expiry, read from element
 * attributes or by XmlSerializer, and compared memberwise.
 */
using System;
using System.Globalization;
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
            Source = element?.Attribute(("source"))?.Value;
            Url = element?.Attribute(("url"))?.Value;
            string expiryTime = element?.Attribute(("expires"))?.Value;
            if (expiryTime != null)
            {
                // The value needs exactly three fractional digits and a trailing Z, or ParseExact
                // throws. A missing attribute leaves ExpiryTime at DateTime.MinValue.
                ExpiryTime = DateTime.ParseExact(expiryTime, "yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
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
