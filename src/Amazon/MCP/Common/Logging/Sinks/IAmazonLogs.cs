/*
 * A log whose finished files can be sent on for upload.
 */
namespace Amazon.MCP.Common.Logging.Sinks
{
    public interface IAmazonLogs
    {
        void SendLogsForProcessing();
    }
}
