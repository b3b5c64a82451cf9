/*
 * Serilog extension that attaches a CrashReportSink for the given path and accepts events at every
 * level.
 */
using Amazon.MCP.Common.Logging.Sinks;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    public static class CrashReportExtension
    {
        public static LoggerConfiguration CrashReport(
            this LoggerSinkConfiguration loggerConfiguration,
            string path)
        {
            var sink = new CrashReportSink(path);
            return loggerConfiguration.Sink(sink, LevelAlias.Minimum);
        }
    }
}
