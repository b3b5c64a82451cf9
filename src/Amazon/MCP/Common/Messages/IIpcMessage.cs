/*
 * Marks a message that travels between the app and its install helper.
 */
namespace Amazon.MCP.Common.Messages
{
    public interface IIpcMessage
    {
    }
}
