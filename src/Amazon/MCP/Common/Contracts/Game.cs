/*
 * A game known to the launcher, referenced by its product id.
 */
namespace Amazon.MCP.Common.Contracts
{
    public class Game
    {
        public ProductId ProductId { get; set; }
    }
}
