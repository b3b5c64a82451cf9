/*
 * Identity of the running app and device, sent with uploads and written into log headers.
 */
namespace Amazon.MCP.Common
{
    public interface IAppInfo
    {
        string DeviceSerialId { get; }
        string DeviceTypeId { get; }
        string Version { get; }
        string HttpUserAgentName { get; }
    }
}
