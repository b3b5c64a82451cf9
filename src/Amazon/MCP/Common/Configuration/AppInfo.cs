/*
 * The app's identity: its version from the assembly, a device serial derived from the machine name
 * and a fixed device type.
 */
using System;
using Amazon.MCP.Common.Utilities;

namespace Amazon.MCP.Common.Configuration
{
    public class AppInfo : IAppInfo
    {
        public const string AppName = "Amazon.MCP.Common";
        public const string DeviceType = "A1MCPLAUNCHER";

        public string DeviceSerialId => Environment.MachineName.ToHashString();

        public string DeviceTypeId => DeviceType;

        public string Version => VersionUtilities.GetAppVersion();

        public string HttpUserAgentName => $"{AppName}/{Version}";
    }
}
