/*
 * Stand-in for the install helper app: it connects to the controller's pipe named on its command
 * line and answers each request, first with an IpcLog naming the request and then with the
 * request's completion message. It exits after acknowledging IpcTerminate or once the pipe closes.
 * It installs nothing and touches no registry.
 */
using System;
using System.IO;
using Amazon.MCP.Common.CommandLineParser;
using Amazon.MCP.Common.IPC;
using Amazon.MCP.Common.Messages;
using CommandLine;
using Curse.Tools.IPC;

namespace InstallHelper
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var arg = new TwitchInstallHelperArg();
            if (!Parser.Default.ParseArguments(args, arg) || string.IsNullOrEmpty(arg.IpcPipeName))
            {
                return 1;
            }

            using (var ipc = new BufferedIPC(IPCType.Client, arg.IpcPipeName))
            {
                if (!ipc.Wait(InstallHelperIpcController.WAIT_TIMEOUT_MS))
                {
                    return 2;
                }

                try
                {
                    while (true)
                    {
                        IpcMessage request = IpcMessage.Decode(null, ipc.Read());
                        ipc.Write(new IpcLog(null, IpcLog.ELogType.Info, "Helper received " + request.GetType().Name).GetBytes());
                        IpcMessage answer = Answer(request);
                        if (answer != null)
                        {
                            ipc.Write(answer.GetBytes());
                        }

                        if (request is IpcTerminate)
                        {
                            return 0;
                        }
                    }
                }
                catch (IOException)
                {
                    return 0;
                }
            }
        }

        private static IpcMessage Answer(IpcMessage request)
        {
            if (request is IpcEnsureInitialRequirements)
            {
                return new IpcEnsureInitialRequirementsComplete(null, IpcEnsureInitialRequirementsComplete.EResult.Succeeded);
            }

            if (request is IpcCreateGamesLibraryPrimaryPath)
            {
                return new IpcCreateGamesLibraryPrimaryPathComplete(null, IpcCreateGamesLibraryPrimaryPathComplete.EResult.Succeeded);
            }

            var prereqs = request as IpcInstallPrereqs;
            if (prereqs != null)
            {
                return new IpcInstallPrereqsComplete(null, File.Exists(prereqs.ManifestFile)
                    ? IpcInstallPrereqsComplete.EResult.Succeeded
                    : IpcInstallPrereqsComplete.EResult.Failure_MissingManifest);
            }

            var uninstaller = request as IpcRegisterUninstaller;
            if (uninstaller != null)
            {
                return new IpcRegisterUninstallerComplete(null, string.IsNullOrEmpty(uninstaller.ProductId)
                    ? IpcRegisterUninstallerComplete.EResult.Failure_NoEntitlement
                    : IpcRegisterUninstallerComplete.EResult.Succeeded);
            }

            return request is IpcTerminate ? new IpcTerminateAck(null) : null;
        }
    }
}
