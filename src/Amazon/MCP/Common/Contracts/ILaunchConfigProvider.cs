/*
 * Reads a game's launch config file from its install folder.
 */
using Amazon.MCP.Common.Data;

namespace Amazon.MCP.Common.Contracts
{
    public interface ILaunchConfigProvider
    {
        LaunchConfig GetLaunchConfig(string installFolder, string file);
    }
}
