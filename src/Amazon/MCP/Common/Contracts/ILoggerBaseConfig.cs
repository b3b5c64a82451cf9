/*
 * Owner of the process logger, which can close it and build it anew.
 */
namespace Amazon.MCP.Common.Contracts
{
    public interface ILoggerBaseConfig
    {
        void FlushAndRecreateLogger();
    }
}
