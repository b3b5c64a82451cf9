/*
 * Builds the process-wide Serilog logger and rebuilds it on demand, in either upload mode or
 * developer mode. Upload mode writes a rolling log handed to a LogUploader plus crash reports,
 * then starts a crash report worker over the dump folder. Developer mode writes a local file and
 * the console into folders ending in _NoUpload. Both modes also forward events to the Curse log
 * category and read extra settings from app settings.
 */
using System;
using System.IO;
using System.Net.Http;
using Amazon.MCP.Common.Configuration;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Logging;
using Amazon.MCP.Common.Logging.Sinks;
using Amazon.MCP.Common.Logging.Uploaders;
using Curse.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Enrichers;
using Serilog.Events;

namespace Amazon.MCP.Plugin.Logger
{
    public class LoggerBaseConfig : ILoggerBaseConfig
    {
        private readonly IOSDriver _osDriver;
        private LoggingLevelSwitch _levelSwitch;
        private CrashReporterWorker _crashReporterWorker;
        private readonly bool _devMode;
        private readonly string _loggerPrefix;
        private readonly LogCategory _curseLogger;

        public LoggerBaseConfig(IOSDriver osDriver, LogCategory curseLogger , string loggerPrefix = "", bool devMode = false)
        {
            _osDriver = osDriver;
            _loggerPrefix = loggerPrefix;
            _devMode = devMode;

            if (_devMode)
            {
                //Log serilog errors to the console
                Serilog.Debugging.SelfLog.Enable(Console.Error);
            }

            // Debug in developer mode and Information otherwise. The same switch object is reused
            // on every rebuild, so any level change made through it survives
            // FlushAndRecreateLogger.
            _levelSwitch = new LoggingLevelSwitch(initialMinimumLevel: devMode ? LogEventLevel.Debug : LogEventLevel.Information);
            _curseLogger = curseLogger;

            recreateLogger();
        }

        public void FlushAndRecreateLogger()
        {
            // Closing first flushes buffered events from the current logger before its sinks are
            // replaced.
            Serilog.Log.CloseAndFlush();
            recreateLogger();
        }

        private void recreateLogger()
        {
            var netDetect = new ReallyOptimisticNetworkDetector();
            var uploader = new LogUploader(new HttpClient(), new AppInfo(), netDetect);
            IAmazonLogs amazonLogs = null;
            // The suffix keeps developer logs and dumps apart from the folders used by the
            // uploading configuration.
            string tempDirDevSuffixFragment = _devMode ? "_NoUpload" : "";
            var logDir = Path.Combine(_osDriver.CurseLogDirectory, $"Fuel_TrimLogs{tempDirDevSuffixFragment}");
            var dumpDir = Path.Combine(_osDriver.AppDataPathFull, $@"Dumps{tempDirDevSuffixFragment}");

            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }
            
            if (!Directory.Exists(dumpDir))
            {
                Directory.CreateDirectory(dumpDir);
            }

            var config = new LoggerConfiguration()
                .Enrich.With(new ThreadIdEnricher())
                .MinimumLevel.ControlledBy(_levelSwitch);

            if (!_devMode)
            {
                config = config.WriteTo
                .AmazonLog(uploader, Path.Combine(logDir, $"{_loggerPrefix}fuel.log"), rollSpan: TimeSpan.FromMinutes(60),
                registerSink: s => amazonLogs = s)
                    .WriteTo.CrashReport(dumpDir);
            }
            else
            {
                config = config.WriteTo
                    .AmazonSink(logDir, prefix: "fuel_dev_mode-")
                    .WriteTo.LiterateConsole();
            }

            config = config.WriteTo
                .CurseLog(_curseLogger)
                .ReadFrom.AppSettings();

            // amazonLogs is set only by the registerSink callback, which runs while AmazonLog
            // builds the sink, so it is non-null only in upload mode.
            if (amazonLogs != null)
            {
                amazonLogs.SendLogsForProcessing();
            }

            Log.Logger = config.CreateLogger();

            if (!_devMode)
            {
                // The worker receives Log.Logger after it has been replaced, so it logs through
                // the new configuration. Each rebuild creates a new worker.
                _crashReporterWorker = new CrashReporterWorker(
                    new CrashReportUploader(new HttpClient(), new AppInfo(), new ReallyOptimisticNetworkDetector()),
                    dumpDir,
                    Log.Logger);
            }
        }
    }
}
