/*
 * Identifies a product by its id string, compared by value.
 */
using Equ;

namespace Amazon.MCP.Common.Contracts
{
    public class ProductId : MemberwiseEquatable<ProductId>
    {
        public ProductId()
        {
        }

        public ProductId(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public override string ToString()
        {
            return Id;
        }
    }
}
