/*
 * The app's structured log calls: a message and an optional data object, written through Serilog's
 * process logger. A null data object is left out.
 */
using System;
using Serilog;
using Serilog.Events;

namespace Amazon.MCP.Common.Utilities
{
    public static class FuelLog
    {
        public static void Info(string message, object data)
        {
            Write(LogEventLevel.Information, null, message, data);
        }

        public static void Warn(string message, object data)
        {
            Write(LogEventLevel.Warning, null, message, data);
        }

        public static void Error(string message, object data)
        {
            Write(LogEventLevel.Error, null, message, data);
        }

        public static void Error(Exception ex, string message, object data)
        {
            Write(LogEventLevel.Error, ex, message, data);
        }

        private static void Write(LogEventLevel level, Exception ex, string message, object data)
        {
            if (data == null)
            {
                Log.Logger.Write(level, ex, "{Message:l}", message);
            }
            else
            {
                Log.Logger.Write(level, ex, "{Message:l} {@Data}", message, data);
            }
        }
    }
}
