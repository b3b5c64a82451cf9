/*
 * Example caller of Amazon.MCP.Common, as a dry run of an install: it parses the launcher command
 * line, sets up logging, reads the manifest and launch config of an install folder (-r), runs an
 * install helper session and exits with the code of an ExitResult. Its folders lie under
 * <local application data>/McpExample.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Amazon.MCP.Common;
using Amazon.MCP.Common.CommandLineParser;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.IPC;
using Amazon.MCP.Common.Messages;
using Amazon.MCP.Plugin.Launcher.Models;
using Amazon.MCP.Plugin.Logger;
using CommandLine;
using Curse.Logging;
using MCP.Common.Contracts.Manifest;
using Serilog;
using TinyMessenger;

namespace Example
{
    /// <summary>
    /// Main parses the arguments, then does the optional install-folder checks, then always runs
    /// the helper session, and folds both outcomes into one exit code.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Looked up directly inside the -r folder, so the manifest path is simply the folder
        /// joined with this name.
        /// </summary>
        public const string ManifestFileName = "manifest.xml";
        public const string LaunchConfigFileName = "launch.json";

        public static int Main(string[] args)
        {
            var appArgs = new LauncherAppArgs();
            if (!Parser.Default.ParseArguments(args, appArgs))
            {
                // A parse failure exits before logging is set up, so this exit is reported only on
                // the console.
                return Exit(new ExitResult(EAppResult.UnknownFailed));
            }

            // Printed to the console because Serilog has not been configured yet at this point.
            Console.WriteLine("Args: " + appArgs.LogSafeArgsString());
            // Only modes listed in REQUIRES_GAME_ID need a product id; other modes go on with an
            // empty one.
            if (LauncherAppArgs.REQUIRES_GAME_ID.Contains(appArgs.Mode) && string.IsNullOrEmpty(appArgs.ProductId))
            {
                return Exit(new ExitResult(EAppResult.NoProductIdInArgs));
            }

            var osDriver = new ExampleOSDriver(appArgs.Debug);
            // Built before the first Log call below and not kept; devMode follows the same debug
            // flag as the OS driver.
            new LoggerBaseConfig(osDriver, new LogCategory("Example"), devMode: appArgs.Debug);
            Log.Information("Example started with {Args}", appArgs.LogSafeArgsString());

            // Starts true, so without -r only the helper session decides the result.
            bool succeeded = true;
            string installDir = appArgs.DeveloperInstallDirectory;
            // Without -r this stays null, and that null is what IpcInstallPrereqs receives.
            string manifestPath = installDir == null ? null : Path.Combine(installDir, ManifestFileName);
            if (installDir != null)
            {
                Manifest manifest = new ManifestConverter().FromXml(File.ReadAllText(manifestPath));
                Console.WriteLine("Manifest: {0} files, {1} bytes", manifest.Files.Count, manifest.ComputeTotalSizeInBytes());
                manifest.CreateDirectories(installDir);

                var launchConfig = new JsonLaunchConfigProvider().GetLaunchConfig(installDir, LaunchConfigFileName);
                // A missing launch config marks the run failed, but the helper session below still
                // runs.
                succeeded = launchConfig != null;
                if (launchConfig != null)
                {
                    // Main can be null; the null-conditional and the empty array make that print
                    // "Main:" with blanks instead of throwing.
                    Console.WriteLine("Main: {0} {1}", launchConfig.Main?.Command, string.Join(" ", launchConfig.Main?.Args ?? new string[0]));
                    launchConfig.PostInstall.ForEach(step => Console.WriteLine("Post install: {0} {1}", step.Command, string.Join(" ", step.Args)));
                }
            }

            // &= always evaluates the call, so the helper runs even when the launch config already
            // failed.
            succeeded &= RunHelperSession(osDriver, manifestPath, installDir, appArgs.ProductId);
            // Flushed here because Exit only writes to the console.
            Log.CloseAndFlush();
            // Failure uses the install result Failed (2), which ExitResult turns into exit code
            // 1002.
            return Exit(succeeded ? new ExitResult(EAppResult.Succeeded) : new ExitResult(EInstallUpdateProductResult.Failed));
        }

        private static bool RunHelperSession(IOSDriver osDriver, string manifestPath, string installDir, string productId)
        {
            // Subscribed before Start, so IpcLog messages the helper sends while launching are
            // printed as well.
            var hub = new TinyMessengerHub();
            hub.Subscribe<IpcLog>(log => Console.WriteLine("Helper log ({0}): {1}", log.Type, log.Message));
            var controller = new InstallHelperIpcController(osDriver, new MonoProcessLauncher(), hub, new ConsoleMetrics());
            InstallHelperSession session = controller.Start(hub);
            Console.WriteLine("Helper launch: {0}", session.StatusAfterLaunch);
            if (session.StatusAfterLaunch != EGameActionResult.Succeeded)
            {
                // Returns before any request is sent and without calling Stop.
                return false;
            }

            // The initializer runs the four requests in this order, one at a time, each waiting up
            // to 15 seconds; a failed step does not skip the later ones.
            var results = new List<bool>
            {
                Ask<IpcEnsureInitialRequirementsComplete>(controller, session, new IpcEnsureInitialRequirements(controller), m => m.Result.ToString()),
                Ask<IpcCreateGamesLibraryPrimaryPathComplete>(controller, session, new IpcCreateGamesLibraryPrimaryPath(controller), m => m.Result.ToString()),
                Ask<IpcInstallPrereqsComplete>(controller, session, new IpcInstallPrereqs(controller, manifestPath, installDir), m => m.Result.ToString()),
                Ask<IpcRegisterUninstallerComplete>(controller, session, new IpcRegisterUninstaller(controller, productId), m => m.Result.ToString())
            };

            // Asks the helper to terminate, then blocks until the controller has seen it end.
            controller.Stop(session, true);
            controller.WatchForTerminationAsync(session).Wait();
            // -1 is the value a session starts with, so this prints true only when ProcessId is
            // back at -1.
            Console.WriteLine("Helper process gone: {0}", session.ProcessId == -1);
            return results.All(ok => ok);
        }

        private static bool Ask<TAnswer>(InstallHelperIpcController controller, InstallHelperSession session, ControllerIpcMessage request, Func<TAnswer, string> result) where TAnswer : InstallHelperIpcMessage
        {
            // GetAwaiter().GetResult() blocks and rethrows the task's own exception rather than an
            // AggregateException.
            var response = controller.SendAndWaitForNextAsync<TAnswer>(session, request, TimeSpan.FromSeconds(15)).GetAwaiter().GetResult();
            // With no message, the answer is the EResult name, such as "Failure_Timeout" after 15
            // seconds; it never equals "Succeeded", so it counts as a failure.
            string answer = response.Message == null ? response.Result.ToString() : result(response.Message);
            Console.WriteLine("{0}: {1}", request.GetType().Name, answer);
            // The check is on text, so each result delegate must render the enum name Succeeded.
            return answer == "Succeeded";
        }

        private static int Exit(ExitResult result)
        {
            Console.WriteLine("Exit: {0}", result);
            return result.ToExitCodeInt();
        }

        private class ExampleOSDriver : IOSDriver
        {
            /// <summary>
            /// Static, so the folder is worked out once per process and shared by every property
            /// below.
            /// </summary>
            private static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "McpExample");

            public ExampleOSDriver(bool devMode)
            {
                IsDevMode = devMode;
            }

            public bool IsDevMode { get; }

            public string EnvironmentApplicationData => DataFolder;

            public string GameInstallHelperPath => "InstallHelper.exe";

            public string AppLocation => typeof(Program).Assembly.Location;

            public string CurseLogDirectory => Path.Combine(DataFolder, "Logs");

            public string AppDataPathFull => Path.Combine(DataFolder, "App");
        }

        /// <summary>
        /// Starts .NET programs under Mono.
        /// </summary>
        private class MonoProcessLauncher : IProcessLauncher
        {
            public LaunchResult LaunchProcess(string displayName, string workingDirectory, string filePath, string[] args, bool waitForExit, int[] successExitCodes, IDictionary<string, string> environment, ELaunchUAC uac, bool useShellExecute, bool hideWindow)
            {
                // The file path goes first and every argument is wrapped in double quotes, with
                // inner quotes escaped: filePath /x/H.exe with args -n and p"1 gives "/x/H.exe"
                // "-n" "p\"1".
                var startInfo = new ProcessStartInfo("mono", string.Join(" ", new[] { filePath }.Concat(args).Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
                {
                    UseShellExecute = false,
                    CreateNoWindow = hideWindow,
                    WorkingDirectory = workingDirectory ?? Path.GetDirectoryName(filePath)
                };
                try
                {
                    return new LaunchResult(Process.Start(startInfo), EGameActionResult.Succeeded);
                }
                catch (Exception ex)
                {
                    // Any exception from Process.Start becomes ProcessLaunchFailed with no
                    // process.
                    Console.WriteLine("Couldn't start {0}: {1}", displayName, ex.Message);
                    return new LaunchResult(null, EGameActionResult.ProcessLaunchFailed);
                }
            }
        }

        private class ConsoleMetrics : IMetricsPlugin
        {
            public void AddCounter(string source, string metric)
            {
                Console.WriteLine("Metric: {0}/{1}", source, metric);
            }
        }
    }
}
