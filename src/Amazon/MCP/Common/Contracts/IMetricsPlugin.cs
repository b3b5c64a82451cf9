/*
 * Counts metric events; the caller hands it in.
 */
namespace Amazon.MCP.Common.Contracts
{
    public interface IMetricsPlugin
    {
        void AddCounter(string source, string metric);
    }
}
