/*
 * Writes one Information event carrying a message and the app version to the assigned Logger, or
 * to Serilog's global Log.Logger until one is set; null cannot be assigned.
 */
using System;
using Amazon.MCP.Common.Configuration;
using Serilog;

namespace Amazon.MCP.Common.Logging
{
    public static class PmetLog
    {
        private static readonly AppInfo AppInfo = new AppInfo();
        private static ILogger _logger;

        public static ILogger Logger
        {
            get => _logger;
            set => _logger = value ?? throw new ArgumentNullException(nameof(value));
        }

        public static void WriteOneShotEvent(string message)
        {
            (_logger ?? Log.Logger).Information("{PmetMessage:l} {Version:l}", message, AppInfo.Version);
        }
    }
}
