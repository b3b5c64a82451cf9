/*
 * Writes a fatal crash event with the app name and version to the assigned Logger, or to Serilog's
 * global Log.Logger until one is set.
 */
using System;
using Amazon.MCP.Common.Configuration;
using Serilog;

namespace Amazon.MCP.Common.Logging
{
    public static class CrashLog
    {
        private static readonly AppInfo AppInfo = new AppInfo();
        private static ILogger _logger;

        public static ILogger Logger
        {
            get => _logger;
            // Null is rejected, so once a logger is assigned the global fallback is never used
            // again.
            set => _logger = value ?? throw new ArgumentNullException(nameof(value));
        }

        public static void WriteException(string appName, Exception crashException)
        {
            (_logger ?? Log.Logger).Fatal(crashException, "{AppName:l} crashed, version {Version:l}", appName, AppInfo.Version);
        }
    }
}
