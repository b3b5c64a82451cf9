/*
 * The install helper session through the real controller and the helper stand-in, IPC message
 * encoding, and the TinyMessenger hub.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.IPC;
using Amazon.MCP.Common.Messages;
using TinyMessenger;
using Xunit;

namespace Amazon.MCP.Common.Tests
{
    public class IpcAndMessagingTests
    {
        private readonly TinyMessengerHub _hub = new TinyMessengerHub();
        private readonly ListMetrics _metrics = new ListMetrics();

        /// <summary>
        /// A test can pass a driver with another GameInstallHelperPath, as the failed launch test
        /// does.
        /// </summary>
        private InstallHelperIpcController Controller(TestOSDriver osDriver = null)
        {
            return new InstallHelperIpcController(osDriver ?? new TestOSDriver(), new MonoProcessLauncher(), _hub, _metrics);
        }

        private static T Ask<T>(InstallHelperIpcController controller, InstallHelperSession session, ControllerIpcMessage request) where T : InstallHelperIpcMessage
        {
            // Blocks the test thread on the async call; any result other than Success fails the
            // test before the message is used.
            var response = controller.SendAndWaitForNextAsync<T>(session, request, TimeSpan.FromSeconds(20)).GetAwaiter().GetResult();
            Assert.Equal(SendAndWaitResponse<T>.EResult.Success, response.Result);
            return response.Message;
        }

        /// <summary>
        /// GetProcessById throws ArgumentException once no process has that id, and that case
        /// counts as exited too.
        /// </summary>
        private static bool HasExited(int processId)
        {
            try
            {
                return Process.GetProcessById(processId).HasExited;
            }
            catch (ArgumentException)
            {
                return true;
            }
        }

        [Fact]
        public void EachRequestIsAnsweredAndStopEndsTheHelper()
        {
            var logs = new List<string>();
            // Subscribed before Start, so no IpcLog from the helper is missed.
            _hub.Subscribe<IpcLog>(log => logs.Add(log.Message));
            InstallHelperIpcController controller = Controller();
            InstallHelperSession session = controller.Start(_hub);
            int processId = session.ProcessId;

            Assert.Equal(EGameActionResult.Succeeded, session.StatusAfterLaunch);
            Assert.True(session.IsConnected);
            Assert.Equal(IpcEnsureInitialRequirementsComplete.EResult.Succeeded,
                Ask<IpcEnsureInitialRequirementsComplete>(controller, session, new IpcEnsureInitialRequirements(controller)).Result);
            Assert.Equal(IpcCreateGamesLibraryPrimaryPathComplete.EResult.Succeeded,
                Ask<IpcCreateGamesLibraryPrimaryPathComplete>(controller, session, new IpcCreateGamesLibraryPrimaryPath(controller)).Result);
            Assert.Equal(IpcInstallPrereqsComplete.EResult.Succeeded,
                Ask<IpcInstallPrereqsComplete>(controller, session, new IpcInstallPrereqs(controller, typeof(IpcAndMessagingTests).Assembly.Location, "/tmp/game")).Result);
            Assert.Equal(IpcRegisterUninstallerComplete.EResult.Succeeded,
                Ask<IpcRegisterUninstallerComplete>(controller, session, new IpcRegisterUninstaller(controller, "amzn1.adg.product.1")).Result);
            Assert.Contains("Helper received IpcRegisterUninstaller", logs);

            controller.Stop(session, true);
            controller.WatchForTerminationAsync(session).Wait();

            Assert.True(session.IsShuttingDown);
            // After shutdown the session drops its IPC server and sets ProcessId to -1, which is
            // why the earlier id was saved for the check below.
            Assert.Null(session.IpcServer);
            Assert.Equal(-1, session.ProcessId);
            Assert.Throws<ArgumentException>(() => Process.GetProcessById(processId));
            // Once the session is shut down, Send must return false rather than throw.
            Assert.False(controller.Send(session, new IpcEnsureInitialRequirements(controller)));
            Assert.True(session.ListenLoopThread.Join(10000));
        }

        [Fact]
        public void HelperThatDiesIsRelaunched()
        {
            InstallHelperIpcController controller = Controller();
            InstallHelperSession session = controller.Start(_hub);
            int firstProcessId = session.ProcessId;

            // Killing the helper closes its end of the pipe; the controller must count
            // IpcPipeClosedRecoverable and launch a new helper, and the loop waits up to 30
            // seconds for it to connect with a new positive id.
            Process.GetProcessById(firstProcessId).Kill();
            var sw = Stopwatch.StartNew();
            while (!(session.IsConnected && session.ProcessId > 0 && session.ProcessId != firstProcessId) && sw.Elapsed < TimeSpan.FromSeconds(30))
            {
                Thread.Sleep(100);
            }

            Assert.Contains("IpcPipeClosedRecoverable", _metrics.Counters);
            Assert.Equal(IpcEnsureInitialRequirementsComplete.EResult.Succeeded,
                Ask<IpcEnsureInitialRequirementsComplete>(controller, session, new IpcEnsureInitialRequirements(controller)).Result);
            controller.Stop(session, true);
        }

        [Fact]
        public void RestartHandsTheLiveSessionToANewHelper()
        {
            InstallHelperIpcController controller = Controller();
            InstallHelperSession session = controller.Start(_hub);
            int firstProcessId = session.ProcessId;
            Ask<IpcEnsureInitialRequirementsComplete>(controller, session, new IpcEnsureInitialRequirements(controller));

            // Restart must put a new process on the same session object, so requests sent through
            // that session keep working.
            controller.Restart(session);
            int secondProcessId = session.ProcessId;

            Assert.NotEqual(firstProcessId, secondProcessId);
            Assert.Equal(IpcEnsureInitialRequirementsComplete.EResult.Succeeded,
                Ask<IpcEnsureInitialRequirementsComplete>(controller, session, new IpcEnsureInitialRequirements(controller)).Result);
            var sw = Stopwatch.StartNew();
            // The old helper must have exited within FORCE_CLOSE_AFTER_MS.
            while (!HasExited(firstProcessId) && sw.ElapsedMilliseconds < InstallHelperIpcController.FORCE_CLOSE_AFTER_MS)
            {
                Thread.Sleep(100);
            }

            Assert.True(HasExited(firstProcessId));
            // The pause gives any late handling of the old helper's exit time to run; the session
            // must still point at the new helper, so that exit must not cause another relaunch.
            Thread.Sleep(500);
            Assert.Equal(secondProcessId, session.ProcessId);
            controller.Stop(session, true);
        }

        [Fact]
        public void FailedLaunchGivesASessionWithoutReceiveLoop()
        {
            // A helper path that does not exist makes the launch fail.
            InstallHelperIpcController controller = Controller(new TestOSDriver { GameInstallHelperPath = "NoSuchHelper.exe" });

            InstallHelperSession session = controller.Start(_hub);

            Assert.Equal(EGameActionResult.ProcessLaunchFailed, session.StatusAfterLaunch);
            // No receive loop thread is started when no helper process was launched.
            Assert.Null(session.ListenLoopThread);
            Assert.False(session.IsConnected);
        }

        [Fact]
        public void MessageWithNonAsciiTextIsEncodedAndDecoded()
        {
            var sender = new object();
            // Path text in Latin and Japanese scripts must survive GetBytes and Decode unchanged,
            // and the decoded message must equal the original by value.
            var message = new IpcInstallPrereqs(sender, "/Spiele/Größe/manifest.xml", "/ゲーム/インストール");

            IpcMessage decoded = IpcMessage.Decode(sender, message.GetBytes());

            Assert.IsType<IpcInstallPrereqs>(decoded);
            Assert.Equal(message, decoded);
            Assert.Equal("/ゲーム/インストール", ((IpcInstallPrereqs)decoded).InstallDir);
        }

        [Fact]
        public void BytesOfAnUnknownTypeAreRefused()
        {
            // Decode must refuse, with IpcMessageDecodeException and not some other exception, a
            // type that cannot be loaded, a loadable type that is not an IpcMessage, and empty
            // input.
            Assert.Throws<IpcMessageDecodeException>(() => IpcMessage.Decode(null, Encoding.UTF8.GetBytes("{\"ReflectedType\":\"No.Such.Message, Nowhere\"}")));
            Assert.Throws<IpcMessageDecodeException>(() => IpcMessage.Decode(null, Encoding.UTF8.GetBytes("{\"ReflectedType\":\"System.String, mscorlib\"}")));
            Assert.Throws<IpcMessageDecodeException>(() => IpcMessage.Decode(null, new byte[0]));
        }

        [Fact]
        public void HubDeliversByMessageTypeUntilTheTokenIsDisposed()
        {
            var logs = new List<IpcLog>();
            var all = new List<IpcMessage>();
            var acks = new List<IpcTerminateAck>();
            TinyMessageSubscriptionToken logToken = _hub.Subscribe<IpcLog>(logs.Add);
            _hub.Subscribe<IpcMessage>(all.Add);
            _hub.Subscribe<IpcTerminateAck>(acks.Add);

            // Published as IpcMessage but matched by runtime type, so the IpcLog and IpcMessage
            // subscribers get it and the IpcTerminateAck subscriber does not.
            _hub.Publish<IpcMessage>(new IpcLog(this, IpcLog.ELogType.Warn, "careful"));
            // Disposing the token removes the IpcLog subscription, so the second log reaches only
            // the IpcMessage subscriber, leaving two messages there and one in logs.
            logToken.Dispose();
            _hub.Publish(new IpcLog(this, IpcLog.ELogType.Info, "unheard"));

            Assert.Equal("careful", logs.Single().Message);
            Assert.Equal(2, all.Count);
            Assert.Empty(acks);
        }

        [Fact]
        public void NullActionIsRefused()
        {
            Assert.Throws<TinyMessengerSubscriptionException>(() => _hub.Subscribe<IpcLog>(null));
        }
    }
}
