/*
 * Writes each Fatal event, with its exception, to a new <path>/<timestamp>.crash file; events of
 * other levels are ignored.
 */
using System;
using System.Globalization;
using System.IO;
using Serilog.Core;
using Serilog.Events;

namespace Amazon.MCP.Common.Logging.Sinks
{
    public class CrashReportSink : ILogEventSink
    {
        private readonly string _path;

        public CrashReportSink(string path)
        {
            _path = path;
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent.Level != LogEventLevel.Fatal)
            {
                return;
            }

            // Does nothing if the folder exists, so a folder deleted meanwhile is recreated before
            // each write.
            Directory.CreateDirectory(_path);
            // The name comes from the event time down to the millisecond, so two fatal events in
            // the same millisecond are appended to one file.
            string file = Path.Combine(_path, logEvent.Timestamp.ToString("yyyy-MM-dd-HH-mm-ss-fff", CultureInfo.InvariantCulture) + ".crash");
            // A null exception leaves an empty line after the message.
            File.AppendAllText(file, $"{logEvent.Timestamp:o} {logEvent.RenderMessage(CultureInfo.InvariantCulture)}{Environment.NewLine}{logEvent.Exception}{Environment.NewLine}", Constants.UTF8NoBOM);
        }
    }
}
