/*
 * Serilog extension that forwards each rendered event to a Curse log category, by level: Verbose
 * and Debug to Debug, Information to Info, Warning to Warn, Error and Fatal to Error.
 */
using System.Globalization;
using Curse.Logging;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
    /// <summary>
    /// Registers a Serilog sink that passes each event on to a Curse log category as plain text.
    /// CurseLog wraps the given category in a CurseLogSink, and the sink renders each message
    /// before choosing the category method that matches the event's level.
    /// </summary>
    public static class CurseLogExtension
    {
        public static LoggerConfiguration CurseLog(
            this LoggerSinkConfiguration loggerConfiguration,
            LogCategory category)
        {
            return loggerConfiguration.Sink(new CurseLogSink(category));
        }

        private class CurseLogSink : ILogEventSink
        {
            private readonly LogCategory _category;

            public CurseLogSink(LogCategory category)
            {
                _category = category;
            }

            public void Emit(LogEvent logEvent)
            {
                // Rendering with the invariant culture keeps numbers and dates in the text the
                // same on every machine; the category gets only this string, not the event's
                // properties.
                string message = logEvent.RenderMessage(CultureInfo.InvariantCulture);
                switch (logEvent.Level)
                {
                    case LogEventLevel.Verbose:
                    case LogEventLevel.Debug:
                        _category.Debug(message);
                        break;
                    case LogEventLevel.Information:
                        _category.Info(message);
                        break;
                    case LogEventLevel.Warning:
                        _category.Warn(message);
                        break;
                    // Error, Fatal and any level not listed above land here, and only this branch
                    // passes the event's exception; exceptions on lower-level events are not
                    // forwarded.
                    default:
                        _category.Error(logEvent.Exception, message);
                        break;
                }
            }
        }
    }
}
