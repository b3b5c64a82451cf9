/*
 * Log and crash uploads, the rolling log, crash reports and the logger set-up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Amazon.MCP.Common.Configuration;
using Amazon.MCP.Common.Logging;
using Amazon.MCP.Common.Logging.Sinks;
using Amazon.MCP.Common.Logging.Uploaders;
using Amazon.MCP.Plugin.Logger;
using Curse.Logging;
using Ext.Auth.Map;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Parsing;
using Xunit;

namespace Amazon.MCP.Common.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test runs against its own empty folder,
    /// which the constructor creates and Dispose removes with everything written into it.
    /// </summary>
    public class LoggingTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix, written without dashes, keeps the folders of different instances and
        /// runs apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "logging-" + Guid.NewGuid().ToString("n"));

        public LoggingTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Writes the text into the test folder and returns the full path, which the uploader tests
        /// pass on and later check for existence.
        /// </summary>
        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Builds an event stamped now with no properties, parsing the text as a message template,
        /// so for the plain texts used here the rendered message is the text itself; the optional
        /// exception lets crash tests attach one.
        /// </summary>
        private static LogEvent Event(LogEventLevel level, string text, Exception ex = null)
        {
            return new LogEvent(DateTimeOffset.Now, level, ex, new MessageTemplateParser().Parse(text), Enumerable.Empty<LogEventProperty>());
        }

        [Fact]
        public async Task LogUploadPostsTheFileInMfbsFormAndDeletesItOnceAccepted()
        {
            // Status OK plays the server accepting the upload; the handler records each request
            // and its body instead of sending anything.
            var handler = new RecordingHandler(HttpStatusCode.OK);
            // The ü makes bytes differ from characters: "line one" plus newline is 9 bytes, "line
            // two ü" plus newline is 12 because ü takes two bytes in UTF-8, giving the 21 in the
            // expected Content-Length for a 20-character string.
            string file = WriteFile("fuel-1.log", "line one\nline two ü\n");

            // Detector(true) reports the network as available, and an accepted post is expected to
            // make Upload return true.
            Assert.True(await new LogUploader(new HttpClient(handler), new AppInfo(), new Detector(true)).Upload(file));

            // An accepted upload removes the local file so it is not sent twice.
            Assert.False(File.Exists(file));
            HttpRequestMessage request = handler.Requests.Single();
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Contains("key=", request.RequestUri.Query);
            // The file name is expected at the very end of the query string, after a key
            // parameter.
            Assert.EndsWith("fuel-1.log", request.RequestUri.Query);
            Assert.Equal("Logs", request.Headers.GetValues("X-Content-Type").Single());
            Assert.Equal("log", request.Headers.GetValues("X-Upload-Tag").Single());
            // The serial and version headers must carry the same values that a fresh AppInfo
            // reports.
            Assert.Equal(new AppInfo().DeviceSerialId, request.Headers.GetValues("X-DSN").Single());
            Assert.Equal(new AppInfo().Version, request.Headers.GetValues("X-DeviceFirmwareVersion").Single());
            // The body is a text envelope, with a version line, content headers and blank lines,
            // followed by the file's bytes unchanged; the handler decoded it as UTF-8 so it can be
            // compared as a string.
            Assert.Equal("MFBS/1.0 1\nContent-Name: Content\nContent-Encoding: text\nContent-Length: 21\n\n\nline one\nline two ü\n", handler.Bodies.Single());
        }

        [Fact]
        public async Task FailedOrSkippedUploadsKeepTheFile()
        {
            string file = WriteFile("fuel-1.log", "text");
            var refused = new RecordingHandler(HttpStatusCode.InternalServerError);
            // The first handler refuses with a server error; the second would accept but must
            // never be reached.
            var unused = new RecordingHandler(HttpStatusCode.OK);

            // A non-success status makes Upload return false and leaves the file for a later
            // attempt.
            Assert.False(await new LogUploader(new HttpClient(refused), new AppInfo(), new Detector(true)).Upload(file));
            // With the network reported unavailable, Upload is expected to return false without
            // sending anything, which the empty request list below confirms.
            Assert.False(await new LogUploader(new HttpClient(unused), new AppInfo(), new Detector(false)).Upload(file));

            // The file survives both calls, and the refusing handler saw exactly one request, so
            // Upload is not expected to retry on its own.
            Assert.True(File.Exists(file));
            Assert.Single(refused.Requests);
            Assert.Empty(unused.Requests);
        }

        [Fact]
        public async Task EmptyFileIsDeletedWithoutAPost()
        {
            var handler = new RecordingHandler(HttpStatusCode.OK);
            string file = WriteFile("fuel-1.log", "");

            // An empty file counts as done: Upload returns true and removes it without contacting
            // the server.
            Assert.True(await new LogUploader(new HttpClient(handler), new AppInfo(), new Detector(true)).Upload(file));

            Assert.False(File.Exists(file));
            Assert.Empty(handler.Requests);
        }

        [Fact]
        public void RollingLogRollsOnRequestAndSizeAndKeepsTheRetainedCount()
        {
            var rolled = new List<string>();
            // Size limit 300 bytes, at most 3 log files kept; the formatter writes one rendered
            // message per line.
            using (var sink = new RecordingRollingSink(Path.Combine(_folder, "fuel.log"), 300, 3))
            {
                // Roll passes the path of the file that was just closed.
                sink.Roll += (s, path) => rolled.Add(path);

                sink.Emit(Event(LogEventLevel.Information, "first"));
                // The roll happens on the next Emit, so "second" opens a new file and "first"
                // stays in the closed one.
                sink.RollFileOnNextEmit();
                sink.Emit(Event(LogEventLevel.Information, "second"));
                Assert.Single(rolled);
                Assert.Contains("first", File.ReadAllText(rolled[0]));

                // The 400-character message still goes into the current small file and pushes it
                // past 300 bytes; no roll is expected, so the limit is checked before a write
                // against what the file already holds.
                sink.Emit(Event(LogEventLevel.Information, new string('x', 400)));
                Assert.Single(rolled);
                // The file is now over the limit, so this write rolls first.
                sink.Emit(Event(LogEventLevel.Information, "after the limit"));
                Assert.Equal(2, rolled.Count);
                // Trace: file one holds "first", file two "second" and the x run, file three
                // "after the limit" and the y run, and "last" rolls into a fourth; with three
                // retained, the first rolled file is deleted.
                sink.Emit(Event(LogEventLevel.Information, new string('y', 400)));
                sink.Emit(Event(LogEventLevel.Information, "last"));

                string[] files = Directory.GetFiles(_folder, "fuel-*.log");
                Assert.Equal(3, files.Length);
                Assert.DoesNotContain(rolled[0], files);

                // Hands the retained files to ProcessFilesAsync; the expected list is every kept
                // file except the one still open, found by its "last" line, sorted on both sides
                // so order does not matter.
                sink.SendLogsForProcessing();
                string open = files.Single(f => File.ReadAllText(f).Contains("last"));
                Assert.Equal(files.Except(new[] { open }).OrderBy(f => f), sink.Processed.Single().OrderBy(f => f));
            }
        }

        [Fact]
        public void RollingLogRollsWhenItsSpanHasPassed()
        {
            var rolled = new List<string>();
            // The size and count limits are set high so only the 50 ms span can trigger a roll;
            // sleeping 100 ms makes the second Emit land after the span.
            using (var sink = new RecordingRollingSink(Path.Combine(_folder, "fuel.log"), 10000, 10, TimeSpan.FromMilliseconds(50)))
            {
                sink.Roll += (s, path) => rolled.Add(path);
                sink.Emit(Event(LogEventLevel.Information, "first"));
                Thread.Sleep(100);
                sink.Emit(Event(LogEventLevel.Information, "second"));
                Assert.Single(rolled);
            }
        }

        [Fact]
        public void OnlyFatalEventsMakeCrashReports()
        {
            var sink = new CrashReportSink(_folder);

            // An Information event must leave the folder empty.
            sink.Emit(Event(LogEventLevel.Information, "fine"));
            Assert.Empty(Directory.GetFiles(_folder));

            // A Fatal event with an exception yields exactly one .crash file whose text holds both
            // the rendered message and the exception's message.
            sink.Emit(Event(LogEventLevel.Fatal, "it broke", new InvalidOperationException("boom")));
            string report = File.ReadAllText(Directory.GetFiles(_folder, "*.crash").Single());
            Assert.Contains("it broke", report);
            Assert.Contains("boom", report);
        }

        [Fact]
        public void DeveloperModeWritesADatedFileWithTheHeader()
        {
            // All of the driver's paths lie under a temporary data folder, which the finally block
            // removes.
            var osDriver = new TestOSDriver();
            try
            {
                // The constructed object is discarded; the test relies on construction alone to
                // configure the static Serilog Log in developer mode.
                new LoggerBaseConfig(osDriver, new LogCategory("Tests"), devMode: true);
                Log.Information("hello {Name}", "developer");
                // Closing and flushing writes the file out and releases it before it is read.
                Log.CloseAndFlush();

                // Developer mode is expected to produce exactly one file in this named subfolder
                // of the log directory.
                string file = Directory.GetFiles(Path.Combine(osDriver.CurseLogDirectory, "Fuel_TrimLogs_NoUpload")).Single();
                string text = File.ReadAllText(file);
                // The name carries a timestamp down to milliseconds, in the form
                // fuel_dev_mode-YYYY-MM-DD-hh-mm-ss-fff.log.
                Assert.Matches(@"fuel_dev_mode-\d{4}-\d\d-\d\d-\d\d-\d\d-\d\d-\d{3}\.log$", file);
                // The file must open with an Info header line; the string property is rendered
                // with quotes, as Serilog does for strings.
                Assert.StartsWith("[Info]", text);
                Assert.Contains("DSN: " + new AppInfo().DeviceSerialId, text);
                Assert.Contains("hello \"developer\"", text);
                // Set-up also creates a dumps folder under the app data path.
                Assert.True(Directory.Exists(Path.Combine(osDriver.AppDataPathFull, "Dumps_NoUpload")));
            }
            finally
            {
                // Removes the whole data folder, logs included, even when an assertion fails.
                Directory.Delete(osDriver.DataFolder, true);
            }
        }

        [Fact]
        public void CrashAndMetricEventsGoThroughTheirOwnLoggers()
        {
            var crashes = new CollectingSink();
            var metrics = new CollectingSink();
            // Replaces the static crash and metric loggers with ones that write to in-memory
            // sinks, so each call's events can be inspected.
            CrashLog.Logger = new LoggerConfiguration().WriteTo.Sink(crashes).CreateLogger();
            PmetLog.Logger = new LoggerConfiguration().WriteTo.Sink(metrics).CreateLogger();
            var exception = new InvalidOperationException("boom");

            // WriteException is expected to log one Fatal event that carries the very same
            // exception object and mentions the source name.
            CrashLog.WriteException("Launcher", exception);
            // A one-shot metric is logged once at Information level, with the event name in its
            // message.
            PmetLog.WriteOneShotEvent("InstallStarted");

            LogEvent crash = crashes.Events.Single();
            Assert.Equal(LogEventLevel.Fatal, crash.Level);
            Assert.Same(exception, crash.Exception);
            Assert.Contains("Launcher", crash.RenderMessage());
            LogEvent metric = metrics.Events.Single();
            Assert.Equal(LogEventLevel.Information, metric.Level);
            Assert.Contains("InstallStarted", metric.RenderMessage());
        }

        /// <summary>
        /// Keeps every emitted event in memory for later assertions.
        /// </summary>
        private class CollectingSink : ILogEventSink
        {
            public List<LogEvent> Events { get; } = new List<LogEvent>();

            public void Emit(LogEvent logEvent)
            {
                Events.Add(logEvent);
            }
        }

        /// <summary>
        /// A network detector whose availability is fixed at construction.
        /// </summary>
        private class Detector : INetworkDetector
        {
            public Detector(bool isAvailable)
            {
                IsAvailable = isAvailable;
            }

            public bool IsAvailable { get; }
        }

        /// <summary>
        /// Stands in for the network: nothing leaves the process, each request and its decoded body
        /// are recorded, and every call answers with the fixed status.
        /// </summary>
        private class RecordingHandler : HttpMessageHandler
        {
            private readonly HttpStatusCode _status;

            public RecordingHandler(HttpStatusCode status)
            {
                _status = status;
            }

            public List<HttpRequestMessage> Requests { get; } = new List<HttpRequestMessage>();

            public List<string> Bodies { get; } = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add(request);
                // The body is read while the request is being sent and stored as UTF-8 text, so
                // tests can compare it after Upload returns.
                Bodies.Add(Encoding.UTF8.GetString(await request.Content.ReadAsByteArrayAsync()));
                return new HttpResponseMessage(_status);
            }
        }

        /// <summary>
        /// A rolling sink with a fixed one-message-per-line format whose file processing only
        /// records the paths it is given.
        /// </summary>
        private class RecordingRollingSink : RollingFileSinkWithCallback<LogEvent>
        {
            public RecordingRollingSink(string pathFormat, long fileSizeLimitBytes, int retainedFileCountLimit, TimeSpan? rollSpan = null)
                : base(pathFormat, new AmazonTextFormatter("{Message}{NewLine}", null), fileSizeLimitBytes, retainedFileCountLimit, null, rollSpan)
            {
            }

            /// <summary>
            /// Holds one list per call to ProcessFilesAsync.
            /// </summary>
            public List<List<string>> Processed { get; } = new List<List<string>>();

            /// <summary>
            /// Reports success for every batch without touching the files.
            /// </summary>
            public override Task<bool> ProcessFilesAsync(IEnumerable<string> potentialMatches)
            {
                Processed.Add(potentialMatches.ToList());
                return Task.FromResult(true);
            }
        }
    }
}
