/*
 * Describes one file in a manifest: its content, installation, verification, ingestion and
 * deployment parts and the signed URLs it can be fetched from. The XElement constructor fills each
 * part from the matching child in Manifest.NS and gathers every signed-url found under download
 * elements. The extract helpers give the download code the install path, a CDN URL, a non-CDN
 * fallback URL and the first URL's expiry.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MCP.Common.Contracts.Manifest
{
    public class ManifestFile
    {
        [XmlElement("content")] 
        public Content Content { get; set; }
        
        [XmlElement("installation")] 
        public Installation Installation { get; set; }
        
        [XmlElement("verification")] 
        public Verification Verification { get; set; }
        
        [XmlElement("ingestion")]
        public Ingestion Ingestion { get; set; }

        [XmlElement("deployment")]
        public Deployment Deployment { get; set; }

        [XmlArray("download")] 
        [XmlArrayItem("signed-url")] 
        public List<SignedUrl> DownloadUrls { get; set; }

        public ManifestFile() { }

        /// <summary>
        /// Each part object is created even when its child element is missing; in that case the
        /// part's constructor receives null rather than the part being left null.
        /// </summary>
        public ManifestFile(XElement element)
        {
            this.Content = new Content(element?.FirstChildElement("content"));
            this.Installation = new Installation(element?.FirstChildElement("installation"));
            this.Verification = new Verification(element?.FirstChildElement("verification"));
            this.Deployment = new Deployment(element?.FirstChildElement("deployment"));
            this.Ingestion = new Ingestion(element?.FirstChildElement("ingestion"));

            DownloadUrls = new List<SignedUrl>();
            // Every download element is read, so URLs from several download blocks end up in one
            // list in document order.
            foreach (var downloadElement in element?.Elements(Manifest.NS + "download"))
            {
                foreach (var urlElement in downloadElement.Elements(Manifest.NS + "signed-url"))
                {
                    DownloadUrls.Add(new SignedUrl(urlElement));
                }
            }
        }

        /// <summary>
        /// Null when Installation or its Location is absent.
        /// </summary>
        public string extractInstallationFilePath()
        {
            return this.Installation?.Location?.FilePath;
        }

        /// <summary>
        /// Returns the URL of the first entry whose Source is the CDN source string, compared
        /// ignoring case, or null when no entry matches or the list is empty.
        /// </summary>
        public string extractPrimaryDownloadLocation()
        {
            foreach (var url in DownloadUrls)
            {
                // CloudFront means it's served from CDN
                if (url.Source.Equals("CloudFront", StringComparison.InvariantCultureIgnoreCase))
                {
                    return url.Url;
                }
            }

            return null;             
        }      
        
        /// <summary>
        /// Returns the first URL whose source is anything but the CDN one; e.g. with sources CDN,
        /// then another, then another, it returns the second entry. Returns null when every URL is
        /// from the CDN.
        /// </summary>
        public string extractSecondaryDownloadLocation()
        {
            foreach (var url in DownloadUrls)
            {
                // CloudFront means it's served from CDN
                if (!url.Source.Equals("CloudFront", StringComparison.InvariantCultureIgnoreCase))
                {
                    return url.Url;
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the expiry of the first URL only; an empty list gives DateTime.MinValue.
        /// </summary>
        public DateTime extractDownloadExpire()
        {
            foreach (var url in DownloadUrls)
            {
                return url.ExpiryTime;
            }

            return DateTime.MinValue;
        }

        public override string ToString()
        {
            return this.Installation?.Location?.FilePath;
        }
    }
}
