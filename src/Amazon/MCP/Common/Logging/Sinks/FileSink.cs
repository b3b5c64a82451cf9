/*
 * Appends formatted events to one file, writing a header first when the file is new. Once the file
 * reaches its size limit, later events are dropped and the limit callback runs once.
 */
using System;
using System.IO;
using System.Text;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;

namespace Amazon.MCP.Common.Logging.Sinks
{
    public class FileSink : ILogEventSink, IDisposable
    {
        private readonly ITextFormatter _textFormatter;
        /// <summary>
        /// Null means there is no size limit.
        /// </summary>
        private readonly long? _fileSizeLimitBytes;
        private readonly Action _fileSizeLimitExceededCallBack;
        private readonly FileStream _stream;
        private readonly StreamWriter _writer;
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Once set it stays set, so the sink drops every later event.
        /// </summary>
        private bool _limitReached;

        public FileSink(string path, ITextFormatter textFormatter, long? fileSizeLimitBytes, Encoding encoding = null, Action fileSizeLimitExceededCallBack = null)
        {
            _textFormatter = textFormatter;
            _fileSizeLimitBytes = fileSizeLimitBytes;
            _fileSizeLimitExceededCallBack = fileSizeLimitExceededCallBack;

            // Resolving the full path first gives a folder even for a bare file name.
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            // Append creates the file or continues at its end; the sharing flags let others read
            // or delete it while it is open.
            _stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            _writer = new StreamWriter(_stream, encoding ?? Constants.UTF8NoBOM);
            // Length 0 means the file is new or empty, so an existing log reopened here gets no
            // second header.
            if (_stream.Length == 0)
            {
                AddHeader(_writer);
                _writer.Flush();
            }
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_syncRoot)
            {
                if (_limitReached)
                {
                    return;
                }

                _textFormatter.Format(logEvent, _writer);
                // Flushed per event so that _stream.Length counts what was just written.
                _writer.Flush();
                // Checked after writing, so the event that crosses the limit is kept: with a
                // 1000-byte limit, 990 bytes written and a 50-byte event, the file ends at 1040
                // and later events are dropped.
                if (_fileSizeLimitBytes.HasValue && _stream.Length >= _fileSizeLimitBytes.Value)
                {
                    _limitReached = true;
                    // Runs inside the lock, once; the rolling sink passes RollFileOnNextEmit,
                    // which only sets a flag.
                    _fileSizeLimitExceededCallBack?.Invoke();
                }
            }
        }

        /// <summary>
        /// Writes nothing by default; subclasses override it to put a header into new files.
        /// </summary>
        protected virtual void AddHeader(StreamWriter writer)
        {
        }

        public void Dispose()
        {
            lock (_syncRoot)
            {
                // Disposing the writer also closes the file stream beneath it.
                _writer.Dispose();
            }
        }
    }
}
