/*
 * Starts processes for the library; the caller hands it in. LaunchResult holds the started process
 * (or null) and how the launch went.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Amazon.MCP.Common.Contracts
{
    public enum ELaunchUAC
    {
        RUN_WITH_CURRENT_PRIVS__THIS_ALLOWS_ELEVATION
    }

    public interface IProcessLauncher
    {
        LaunchResult LaunchProcess(string displayName, string workingDirectory, string filePath, string[] args, bool waitForExit, int[] successExitCodes, IDictionary<string, string> environment, ELaunchUAC uac, bool useShellExecute, bool hideWindow);
    }

    public class LaunchResult : IDisposable
    {
        public LaunchResult(Process process, EGameActionResult status)
        {
            Process = process;
            Status = status;
        }

        public Process Process { get; }

        public EGameActionResult Status { get; }

        public void Dispose()
        {
            Process?.Dispose();
        }
    }
}
