/*
 * A stored product record for an entitlement, holding the product's naming, identity, publisher
 * and details plus a State string, for which STATE_LIVE supplies the "LIVE" value. The type tag
 * and storage prefix are fixed and left out of JSON. ProductDetails gets member-by-member equality
 * from Equ.
 */
using Equ;
using Newtonsoft.Json;

namespace Amazon.MCP.Common.Contracts
{
    public class GameProductInfoV1 : PersistantEntry
    {
        [JsonIgnore]
        public override string Type { get { return "entitlement"; } }
        [JsonIgnore]
        public override string StoragePrefix { get { return "GameProductInfo"; } }

        public static readonly string STATE_LIVE = "LIVE";

        public string ProductTitle { get; set; }
        public string ProductAsin { get; set; }
        public string ProductAsinVersion { get; set; }
        public ProductId ProductId { get; set; }
        public string ProductDescription { get; set; }
        public string ProductDomain { get; set; }

        public ProductDetails ProductDetails { get; set; }

        public string ProductLine { get; set; }

        public string ProductSku { get; set; }

        public string ProductPublisher { get; set; }

        public string State { get; set; }
    }

    public class ProductDetails : MemberwiseEquatable<ProductDetails>
    {
        public string ProductIconUrl { get; set; } 
    }
}
