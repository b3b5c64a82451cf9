/*
 * A session with the install helper app: start it, send requests and wait for answers, stop or
 * restart it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Messages;

namespace Amazon.MCP.Common.IPC
{
    public interface IInstallHelperIpcController
    {
        InstallHelperSession Start(IMessengerHub hub, CancellationToken cancelToken = default(CancellationToken));

        void Stop(InstallHelperSession session, bool sendTerminationMessage);

        void Restart(InstallHelperSession session);

        bool Send(InstallHelperSession session, ControllerIpcMessage msg);

        Task<SendAndWaitResponse<THelperMessage>> SendAndWaitForNextAsync<THelperMessage>(InstallHelperSession session, ControllerIpcMessage sendMessage, TimeSpan timeout = default(TimeSpan)) where THelperMessage : InstallHelperIpcMessage;

        Task WatchForTerminationAsync(InstallHelperSession session);
    }
}
