/*
 * The caller's parts that the tests hand to the library: folders under a temporary data folder,
 * a launcher that starts .NET programs under Mono, and metrics kept in a list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Amazon.MCP.Common.Contracts;

namespace Amazon.MCP.Common.Tests
{
    /// <summary>
    /// Answers every path query from one GUID-named folder under the temp path; the folder is not
    /// created here, and callers delete DataFolder when done.
    /// </summary>
    public class TestOSDriver : IOSDriver
    {
        public TestOSDriver(bool devMode = true)
        {
            IsDevMode = devMode;
            DataFolder = Path.Combine(Path.GetTempPath(), "mcp-tests-" + Guid.NewGuid().ToString("n"));
        }

        public string DataFolder { get; }

        public bool IsDevMode { get; }

        public string EnvironmentApplicationData => DataFolder;

        public string GameInstallHelperPath { get; set; } = "InstallHelper.exe";

        /// <summary>
        /// A fixed path; nothing here checks that it exists.
        /// </summary>
        public string AppLocation => "/opt/launcher/Launcher.exe";

        public string CurseLogDirectory => Path.Combine(DataFolder, "Logs");

        public string AppDataPathFull => Path.Combine(DataFolder, "App");
    }

    /// <summary>
    /// Runs the target through the mono command, so only managed programs can be started this way.
    /// </summary>
    public class MonoProcessLauncher : IProcessLauncher
    {
        public LaunchResult LaunchProcess(string displayName, string workingDirectory, string filePath, string[] args, bool waitForExit, int[] successExitCodes, IDictionary<string, string> environment, ELaunchUAC uac, bool useShellExecute, bool hideWindow)
        {
            // A missing file returns no process and ProcessLaunchFailed instead of letting
            // Process.Start fail.
            if (!File.Exists(filePath))
            {
                return new LaunchResult(null, EGameActionResult.ProcessLaunchFailed);
            }

            // Each argument, with the program path first, is wrapped in double quotes so spaces
            // survive: game.exe with -w becomes "game.exe" "-w".
            string arguments = string.Join(" ", new[] { filePath }.Concat(args).Select(a => "\"" + a + "\""));
            return new LaunchResult(Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false }), EGameActionResult.Succeeded);
        }
    }

    public class ListMetrics : IMetricsPlugin
    {
        public List<string> Counters { get; } = new List<string>();

        public void AddCounter(string source, string metric)
        {
            // Locking the list lets counters be added from several threads at once.
            lock (Counters)
            {
                Counters.Add(metric);
            }
        }
    }
}
