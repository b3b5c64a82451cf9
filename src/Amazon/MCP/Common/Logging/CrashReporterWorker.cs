/*
 * Polls a crash-log directory on a timer and hands each top-level *.crash file to a crash report
 * uploader, one file at a time. The timer starts in the constructor and fires first after one
 * period, then every period, until Stop disposes it. A flag set in TimerTick and cleared when the
 * upload task ends keeps passes from overlapping. Files that a failed upload leaves in place are
 * picked up again on a later tick.
 */
using Amazon.MCP.Common.Logging.Uploaders;
using Serilog;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Amazon.MCP.Common.Logging
{
    public class CrashReporterWorker
    {
        public const int UploadCheckPeriodMs = 60_000;

        private readonly string _crashLogsPath;
        private readonly CrashReportUploader _detUploader;
        private readonly ILogger _logger;
        private readonly Timer _timer;

        private bool _lockedForUpload;

        public CrashReporterWorker(CrashReportUploader detUploader, string crashLogsPath, ILogger logger)
        {
            _detUploader = detUploader;
            _timer = new Timer(_ => TimerTick(), null, UploadCheckPeriodMs, UploadCheckPeriodMs);
            _crashLogsPath = crashLogsPath;
            _logger = logger;
        }

        public Task<bool> Stop()
        {
            _timer?.Dispose();
            return Task.FromResult(true);
        }

        private void TimerTick()
        {
            // If a pass from an earlier tick is still running, this tick is skipped, not queued.
            if (_lockedForUpload)
            {
                return;
            }

            _lockedForUpload = true;

            // The continuation runs whether the pass completes or faults, so the flag is always
            // released.
            Task.Run(() => UploadCrashes())
                .ContinueWith(t => _lockedForUpload = false);
        }

        private async Task UploadCrashes()
        {
            try
            {
                if (Directory.Exists(_crashLogsPath))
                {
                    var crashfiles = Directory.GetFiles(_crashLogsPath, "*.crash", SearchOption.TopDirectoryOnly);
                    if (crashfiles.Length <= 0)
                    {
                        return;
                    }

                    _logger.Information("uploading {0} crash files", crashfiles.Length);
                    foreach (var crashfile in crashfiles)
                    {
                        await _detUploader.Upload(crashfile);
                    }
                }
            }
            catch (DirectoryNotFoundException e)
            {
                _logger.Error(e, "Crash Logs directory not found.");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Unexpected exception uploading logs.");
            }
        }
    }
}
