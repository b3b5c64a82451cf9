/*
 * A file sink whose AddHeader override writes header text describing the machine and app. The
 * header covers OS and bitness, runtime version, device ids, app version, region, a domain string
 * and CPU details.
 */
using Amazon.MCP.Common.Configuration;
using Serilog.Configuration;
using Serilog.Formatting;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Amazon.MCP.Common.Logging.Sinks
{
    public class AmazonLogFileSink : FileSink
    {
        private readonly IAppInfo _appInfo = new AppInfo();

        public AmazonLogFileSink(string path, ITextFormatter textFormatter, long? fileSizeLimitBytes, Encoding encoding = null, Action fileSizeLimitExceededCallBack = null) : base(path, textFormatter, fileSizeLimitBytes, encoding, fileSizeLimitExceededCallBack)
        {

        }

        protected override void AddHeader(StreamWriter writer)
        {
            var domain = "twitch";
            // The region comes from the current culture's RegionInfo, so it follows user settings
            // rather than physical location.
            var region = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            // Environment.NewLine separates the fields and a doubled newline closes the header; an
            // unset PROCESSOR_* variable formats as an empty value.
            writer.Write(
                "[Info]{0}OS: {1}{0}DotNet: {2}{0}DSN: {3}{0}DeviceType: {4}{0}AppVersion: {5}{0}Region: {6}{0}Domain: {7}{0}CPU: {8}{0}ARCH: {9}{0}CORES: {10}{0}{0}",
                Environment.NewLine, Environment.OSVersion.VersionString + "/" + (Environment.Is64BitOperatingSystem
                    ? "64"
                    : "32"),
                Environment.Version, _appInfo.DeviceSerialId, _appInfo.DeviceTypeId, _appInfo.Version, region, domain,
                Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"),
                Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"), Environment.ProcessorCount);
        }
    }
}
