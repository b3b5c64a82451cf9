/*
 * Marks a service that is started once the app's container has been built.
 */
namespace Amazon.MCP.Common.Contracts
{
    public interface IStartablePostContainerBuild
    {
    }
}
