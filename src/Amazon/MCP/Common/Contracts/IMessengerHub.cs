/*
 * The app's message hub.
 */
using TinyMessenger;

namespace Amazon.MCP.Common.Contracts
{
    public interface IMessengerHub : ITinyMessengerHub
    {
    }
}
