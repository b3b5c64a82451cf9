/*
 * The app's structured log calls: a message and an optional data object, written through Serilog's
 * process logger.
 */
using System;
using Serilog;

namespace Amazon.MCP.Common.Utilities
{
    public static class FuelLog
    {
        private const string Template = "{Message:l} {@Data}";

        public static void Info(string message, object data)
        {
            Log.Logger.Information(Template, message, data);
        }

        public static void Warn(string message, object data)
        {
            Log.Logger.Warning(Template, message, data);
        }

        public static void Error(string message, object data)
        {
            Log.Logger.Error(Template, message, data);
        }

        public static void Error(Exception ex, string message, object data)
        {
            Log.Logger.Error(ex, Template, message, data);
        }
    }
}
