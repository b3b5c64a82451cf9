/*
 * A rolling file sink that uploads each log file when it is rolled and deletes it once the upload
 * succeeds. The constructor subscribes to the base Roll event, and each rolled path is passed
 * alone to ProcessFilesAsync without being awaited. New files are created as AmazonLogFileSink, so
 * they get its header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Amazon.MCP.Common.Logging.Uploaders;
using Serilog.Configuration;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting;

namespace Amazon.MCP.Common.Logging.Sinks
{
    public class AmazonLogSink : RollingFileSinkWithCallback<LogEvent>, IAmazonLogs
    {
        private readonly LogUploader _logUploader;
        private readonly bool _devMode;

        public AmazonLogSink(string pathFormat, LogUploader logUploader, ITextFormatter formatter, long fileSizeLimitBytes, int retainedFileCountLimit, Encoding encoding = null, TimeSpan? rollSpan = null)
        : base (pathFormat, formatter, fileSizeLimitBytes, retainedFileCountLimit, encoding, rollSpan)
        {
            _logUploader = logUploader;
            // The upload task is not awaited, so a slow upload does not hold up the roll.
            Roll += (s, log) =>
            {
                string[] logs = { log };
                ProcessFilesAsync(logs);
            };
            RollFileOnNextEmit();
        }

        protected override FileSink CreateNewFileSink(string path, ITextFormatter textFormatter, long? fileSizeLimitBytes, Encoding encoding = null, Action fileSizeLimitExceededCallBack = null)
        {
            return new AmazonLogFileSink(path, textFormatter, fileSizeLimitBytes, encoding, fileSizeLimitExceededCallBack);
        }

        public override async Task<bool> ProcessFilesAsync(IEnumerable<string> potentialMatches)
        {
            if (_devMode)
            {
                return false;
            }

            // Starts true and drops to false on any failed or throwing upload. An empty sequence
            // therefore returns true, and one failure marks the whole batch failed while the
            // remaining files are still tried.
            bool uploaded = true;
            foreach (var fileToUpload in potentialMatches)
            {
                try
                {
                    var uploadsuccess = await _logUploader.Upload(fileToUpload);
                    if (!uploadsuccess)
                    {
                        SelfLog.WriteLine("Failed to upload file {0}", fileToUpload);
                        uploaded = false;
                        continue;
                    }

                    // The uploader also deletes the file on success; File.Delete raises no error
                    // for a missing file, so this second delete does not throw.
                    File.Delete(fileToUpload);
                }
                catch (Exception ex)
                {
                    SelfLog.WriteLine("Error {0} while uploading file {1}", ex, fileToUpload);
                    uploaded = false;
                }
            }

            return uploaded;
        }
    }
}
