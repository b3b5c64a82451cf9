/*
 * Writes events to a series of files named after pathFormat with a timestamp before the extension
 * (logs/fuel.log gives logs/fuel-2026-01-31-10-00-00-000.log). A new file is started when rollSpan
 * has passed, when the current file hits its size limit, or on the next event after
 * RollFileOnNextEmit. Each roll raises Roll with the path of the file just closed and keeps at most
 * retainedFileCountLimit files. Subclasses decide what happens to finished files in
 * ProcessFilesAsync.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting;

namespace Amazon.MCP.Common.Logging.Sinks
{
    public abstract class RollingFileSinkWithCallback<T> : ILogEventSink, IDisposable, IAmazonLogs
    {
        private const string DateFormat = "yyyy-MM-dd-HH-mm-ss-fff";

        private readonly string _directory;
        private readonly string _baseName;
        private readonly string _extension;
        private readonly ITextFormatter _formatter;
        private readonly long _fileSizeLimitBytes;
        private readonly int _retainedFileCountLimit;
        private readonly Encoding _encoding;
        private readonly TimeSpan? _rollSpan;
        private readonly object _syncRoot = new object();

        private FileSink _currentSink;
        private string _currentPath;
        private DateTime _openedAt;
        private bool _rollOnNextEmit;

        protected RollingFileSinkWithCallback(string pathFormat, ITextFormatter formatter, long fileSizeLimitBytes, int retainedFileCountLimit, Encoding encoding = null, TimeSpan? rollSpan = null)
        {
            _directory = Path.GetDirectoryName(Path.GetFullPath(pathFormat));
            _baseName = Path.GetFileNameWithoutExtension(pathFormat);
            _extension = Path.GetExtension(pathFormat);
            _formatter = formatter;
            _fileSizeLimitBytes = fileSizeLimitBytes;
            _retainedFileCountLimit = retainedFileCountLimit;
            _encoding = encoding;
            _rollSpan = rollSpan;
        }

        /// <summary>
        /// Raised with the path of each file closed by a roll.
        /// </summary>
        public event EventHandler<string> Roll;

        public void RollFileOnNextEmit()
        {
            _rollOnNextEmit = true;
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_syncRoot)
            {
                if (_currentSink == null || _rollOnNextEmit || (_rollSpan.HasValue && DateTime.UtcNow - _openedAt >= _rollSpan.Value))
                {
                    RollFile();
                }

                _currentSink.Emit(logEvent);
            }
        }

        /// <summary>
        /// Hands the finished files of this log (all but the one being written) to ProcessFilesAsync.
        /// </summary>
        public void SendLogsForProcessing()
        {
            string[] finished;
            lock (_syncRoot)
            {
                finished = LogFiles().Where(f => !string.Equals(f, _currentPath, StringComparison.OrdinalIgnoreCase)).ToArray();
            }

            if (finished.Length > 0)
            {
                ProcessFilesAsync(finished).ContinueWith(t => SelfLog.WriteLine("Processing logs failed: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        public abstract Task<bool> ProcessFilesAsync(IEnumerable<string> potentialMatches);

        protected virtual FileSink CreateNewFileSink(string path, ITextFormatter textFormatter, long? fileSizeLimitBytes, Encoding encoding = null, Action fileSizeLimitExceededCallBack = null)
        {
            return new FileSink(path, textFormatter, fileSizeLimitBytes, encoding, fileSizeLimitExceededCallBack);
        }

        private void RollFile()
        {
            string closedPath = _currentPath;
            _currentSink?.Dispose();

            string stamp = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            string path = Path.Combine(_directory, $"{_baseName}-{stamp}{_extension}");
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(_directory, $"{_baseName}-{stamp}_{i:000}{_extension}");
            }

            _currentSink = CreateNewFileSink(path, _formatter, _fileSizeLimitBytes, _encoding, RollFileOnNextEmit);
            _currentPath = path;
            _openedAt = DateTime.UtcNow;
            _rollOnNextEmit = false;

            string[] files = LogFiles();
            foreach (string old in files.Take(files.Length - _retainedFileCountLimit))
            {
                try
                {
                    File.Delete(old);
                }
                catch (IOException ex)
                {
                    SelfLog.WriteLine("Couldn't delete old log {0}: {1}", old, ex);
                }
            }

            if (closedPath != null)
            {
                Roll?.Invoke(this, closedPath);
            }
        }

        /// <summary>
        /// This log's files, oldest first.
        /// </summary>
        private string[] LogFiles()
        {
            if (!Directory.Exists(_directory))
            {
                return new string[0];
            }

            return Directory.GetFiles(_directory, $"{_baseName}-*{_extension}").OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                _currentSink?.Dispose();
                _currentSink = null;
            }
        }
    }
}
