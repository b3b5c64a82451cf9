/*
 * Serilog configuration extensions that add two kinds of file sinks. One is a single
 * timestamp-named log file with a size limit; the other is a rolling log whose files go to a
 * LogUploader. Both build an AmazonTextFormatter from the output template and wrap it in a sink
 * before attaching it. The rolling variant reports the sink it created through a callback, so the
 * caller can keep it and trigger processing of finished logs later.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Amazon.MCP.Common.Logging.Sinks;
using Amazon.MCP.Common.Logging.Uploaders;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    public static class AmazonLogExtension
    {
        /// <summary>
        /// Each entry shows the timestamp with milliseconds and offset, level, source context and
        /// message, followed by a newline and any exception text.
        /// </summary>
        private const string DefaultOutputTemplate =
            "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} {Level}] [{SourceContext}] {Message}{NewLine}{Exception}";

        /// <summary>
        /// 1 × 1024 × 1024 × 10 = 10,485,760 bytes.
        /// </summary>
        private const long DefaultFileSizeLimitBytes = 1L * 1024 * 1024 * 10; //10mb
        private const int DefaultRetainedFileCountLimit = 10; //10 Files
        /// <summary>
        /// Sorts in time order to the millisecond and contains no colons, which are invalid in
        /// Windows file names.
        /// </summary>
        private const string DefaultDateFormat = "yyyy-MM-dd-HH-mm-ss-fff";

        /// <summary>
        /// Adds a sink that writes log events to a <see cref="Amazon.MCP.Common.Logging.Sinks.AmazonLogFileSink"/>.
        /// </summary>
        /// <param name="sinkConfiguration">The logger configuration.</param>
        /// <param name="path">Path to the file.</param>
        /// <param name="prefix">path prefix</param>
        /// <param name="dateFormat">Date format for file i.e {prefix}{dateFormat}{extension}.log </param>
        /// <param name="outputTemplate">A message template describing the format used to write to the sink.</param>
        /// <param name="fileSizeLimitBytes">The approximate maximum size, in bytes, to which a log file will be allowed to grow. Default 10 MB</param>
        /// <param name="formatProvider">Supplies culture-specific formatting information, or null.</param>
        /// <param name="encoding">Character encoding used to write the text file. The default is UTF-8 without BOM.</param>
        /// <returns>Configuration object allowing method chaining.</returns>
        public static LoggerConfiguration AmazonSink(
            this LoggerSinkConfiguration sinkConfiguration,
            string path,
            string prefix = "",
            string dateFormat = DefaultDateFormat,
            string outputTemplate = DefaultOutputTemplate,
            long fileSizeLimitBytes = DefaultFileSizeLimitBytes,
            IFormatProvider formatProvider = null,
            Encoding encoding = null,
            Action fileSizeLimitExceededCallBack = null)
        {
            var formatter = new AmazonTextFormatter(outputTemplate, formatProvider);
            // The name is computed once, from local time at this call, as prefix then
            // year-month-day-hour-minute-second-millisecond, so each configuration writes a fresh
            // file. InvariantCulture keeps the digits independent of the user's locale. The sink
            // is attached with no level restriction, so it receives whatever the logger's minimum
            // level lets through.
            var sink = new AmazonLogFileSink(Path.Combine(path, $"{prefix}{DateTime.Now.ToString(dateFormat, CultureInfo.InvariantCulture)}.log"), formatter, fileSizeLimitBytes, encoding, fileSizeLimitExceededCallBack);

            return sinkConfiguration.Sink(sink);
        }

        /// <summary>
        /// Adds a sink that writes log events to a file.
        /// </summary>
        /// <param name="sinkConfiguration">The logger configuration.</param>
        /// <param name="logUploader">LogUploader to use for sink</param>
        /// <param name="pathFormat">Path to the file.</param>
        /// <param name="fileSizeLimitBytes"></param>
        /// <param name="retainedFileCountLimit"></param>
        /// <param name="restrictedToMinimumLevel">The minimum log event level required in order to write an event to the sink.</param>
        /// <param name="outputTemplate">A message template describing the format used to write to the sink.</param>
        /// <param name="formatProvider">Supplies culture-specific formatting information, or null.</param>
        /// <param name="rollSpan">The file will be rolled after this amount of time</param>
        /// <param name="registerSink">Callback to inform owner of this sink</param>
        /// <returns>Configuration object allowing method chaining.</returns>
        public static LoggerConfiguration AmazonLog(
            this LoggerSinkConfiguration sinkConfiguration,
            LogUploader logUploader,
            string pathFormat,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultOutputTemplate,
            IFormatProvider formatProvider = null,
            long fileSizeLimitBytes = DefaultFileSizeLimitBytes,
            int retainedFileCountLimit = DefaultRetainedFileCountLimit,
            Action<AmazonLogSink> registerSink = null,
            TimeSpan? rollSpan = null)
        {

            //If no owner callback was provided create a dummy callback
            registerSink = registerSink ?? (s => { });

            AmazonTextFormatter formatter = new AmazonTextFormatter(outputTemplate, formatProvider);
            // The sink is reported to registerSink before it is attached. An omitted registerSink
            // was replaced by a no-op above, so this report needs no null check.
            AmazonLogSink amazonLogSink = new AmazonLogSink(pathFormat, logUploader, formatter, fileSizeLimitBytes, retainedFileCountLimit, null, rollSpan);

            //Register the sink so we can later call SendLogsForProcessing
            registerSink(amazonLogSink);

            // Unlike AmazonSink, this applies restrictedToMinimumLevel. Its default is the lowest
            // level, so by default every event the logger passes reaches the file.
            return sinkConfiguration.Sink(logEventSink: amazonLogSink, restrictedToMinimumLevel: restrictedToMinimumLevel);
        }
    }
}
