/*
 * The app's structured log calls: a message and an optional data object, written through Serilog's
 * process logger. A null data object is left out.
 */
using System;
using Serilog;

namespace Amazon.MCP.Common.Utilities
{
    public static class FuelLog
    {
        private const string Template = "{Message:l} {@Data}";
        private const string MessageOnly = "{Message:l}";

        public static void Info(string message, object data)
        {
            Log.Logger.Information(data == null ? MessageOnly : Template, message, data);
        }

        public static void Warn(string message, object data)
        {
            Log.Logger.Warning(data == null ? MessageOnly : Template, message, data);
        }

        public static void Error(string message, object data)
        {
            Log.Logger.Error(data == null ? MessageOnly : Template, message, data);
        }

        public static void Error(Exception ex, string message, object data)
        {
            Log.Logger.Error(ex, data == null ? MessageOnly : Template, message, data);
        }
    }
}
