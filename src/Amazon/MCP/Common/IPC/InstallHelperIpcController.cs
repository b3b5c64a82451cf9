/*
 * Launches a helper executable as a child process and talks to it over a named server pipe,
 * keeping all state for one connection in an InstallHelperSession. Start opens the pipe, launches
 * the helper with the pipe name, and waits for the helper to connect. It then starts a background
 * thread that reads frames, decodes them into IpcMessage objects and queues them on the session.
 * Callers send commands with Send or SendAndWaitForNextAsync, which polls that queue for a reply
 * of the requested type. Writes, reads and restarts are serialized on the session's SendLock. A
 * pipe IOException triggers one relaunch of the helper on a fresh pipe before the connection is
 * marked lost.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Amazon.MCP.Common.CommandLineParser;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Messages;
using Amazon.MCP.Common.Utilities;
using Curse.Tools.IPC;
using Polly;

namespace Amazon.MCP.Common.IPC
{
	
	
	public class InstallHelperIpcController : IInstallHelperIpcController
	{
		
		/// <summary>
		/// Milliseconds StartConnection waits for the launched helper to connect to the pipe before
		/// stopping the session and throwing.
		/// </summary>
		public const int WAIT_TIMEOUT_MS = 15000;
		
		/// <summary>
		/// Milliseconds WatchForTerminationAsync keeps polling for the helper process to exit
		/// before recording a failed termination.
		/// </summary>
		public const int FORCE_CLOSE_AFTER_MS = 30000;
		
		
		public InstallHelperIpcController(IOSDriver osDriver, IProcessLauncher processLauncher, IMessengerHub hub, IMetricsPlugin metrics)
		{
			this._osDriver = osDriver;
			this._processLauncher = processLauncher;
			this._hub = hub;
			this._metrics = metrics;
		}

		
		/// <summary>
		/// Returns the session even when the launch failed, so callers must check
		/// StatusAfterLaunch. The receive thread is created only after a successful launch and pipe
		/// connection. It is a background thread, so it does not keep the process alive.
		/// </summary>
		public InstallHelperSession Start(IMessengerHub hub, CancellationToken cancelToken = default(CancellationToken))
		{
			InstallHelperSession session = this.StartConnection(null, cancelToken);
			if (session.StatusAfterLaunch != EGameActionResult.Succeeded)
			{
				return session;
			}
			session.ListenLoopThread = new Thread(delegate() {
				this.ReceiveThreadLoop(session);
			}) { IsBackground = true, Name = string.Format("InstallHelperIpc_{0}", session.SessionId) };
			session.ListenLoopThread.Start();
			return session;
		}

		
		/// <summary>
		/// With sendTerminationMessage, this blocks the calling thread for up to 10 seconds waiting
		/// for an IpcTerminateAck. The result is only logged, so the connection is torn down
		/// whether or not the helper answered.
		/// </summary>
		public void Stop(InstallHelperSession session, bool sendTerminationMessage)
		{
			FuelLog.Info("Stopping IPC session", null);
			if (sendTerminationMessage && session.IsConnected && !session.IsShuttingDown)
			{
				FuelLog.Info("Requesting termination from IPC", null);
				SendAndWaitResponse<IpcTerminateAck> response = this.SendAndWaitForNextAsync<IpcTerminateAck>(session, new IpcTerminate(this), TimeSpan.FromSeconds(10.0)).GetAwaiter().GetResult();
				FuelLog.Info("IPC terminate response result", new
				{
					response.Result
				});
			}
			this.StopConnection(session);
		}

		
		/// <summary>
		/// Holding SendLock across stop and start keeps Send and the receive loop from seeing a
		/// half-rebuilt session. Monitor locks are reentrant, so this can be reached from the retry
		/// inside Send, which already holds SendLock, without deadlocking.
		/// </summary>
		public void Restart(InstallHelperSession session)
		{
			FuelLog.Info("Restarting session", new
			{
				PipeId = session?.PipeId,
				ProcessId = session?.ProcessId,
				SessionId = session?.SessionId
			});
			lock (session.SendLock)
			{
				this.StopConnection(session);
				this.StartConnection(session, session.CancelTokenBase);
			}
		}

		
		/// <summary>
		/// A second call does nothing until StartConnection clears IsShuttingDown. Cancelling
		/// AbortTokenSource lets the receive loop tell a deliberate stop apart from a lost pipe
		/// when its read fails.
		/// </summary>
		private void StopConnection(InstallHelperSession session)
		{
			if (!session.IsShuttingDown)
			{
				FuelLog.Info("Stopping session", new
				{
					PipeId = session?.PipeId,
					ProcessId = session?.ProcessId,
					SessionId = session?.SessionId
				});
				// Set before cancelling so that Send rejects new writes and the receive loop exits
				// on its next check.
				session.IsShuttingDown = true;
				session.AbortTokenSource.Cancel();
				if (session.IpcServer != null)
				{
					session.IpcServer.Dispose();
				}
				session.IpcServer = null;
				if (session.ProcessId > 0)
				{
					// Not through Task.Run: the watch takes the process id before a Restart replaces it.
					_ = this.WatchForTerminationAsync(session);
				}
			}
		}

		
		/// <summary>
		/// Either builds a new session or resets the one passed in by Restart, keeping its object
		/// identity. It throws if the pipe cannot be created or the helper does not connect in
		/// time. It returns early, unconnected, if the launch itself fails.
		/// </summary>
		private InstallHelperSession StartConnection(InstallHelperSession previousSession = null, CancellationToken cancelToken = default(CancellationToken))
		{
			FuelLog.Info("Starting session", new
			{
				PipeId = previousSession?.PipeId,
				ProcessId = previousSession?.ProcessId,
				SessionId = previousSession?.SessionId
			});
			CancellationTokenSource cts = new CancellationTokenSource();
			InstallHelperSession session = previousSession;
			if (previousSession == null)
			{
				session = new InstallHelperSession
				{
					Hub = this._hub
				};
			}
			session.IsShuttingDown = false;
			session.CancelTokenBase = cancelToken;
			session.AbortTokenSource = cts;
			// Fires when either Stop/Restart cancels this connection's own abort source or the
			// caller's token is cancelled. A new source per connection keeps an earlier abort from
			// cancelling the next connection.
			session.CancelToken = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, cancelToken).Token;
			lock (session.SendLock)
			{
				// Every start, including each restart, uses a new pipe name, and that name is
				// passed to the helper on its command line.
				session.PipeId = string.Format("FuelHelper_{0}", Guid.NewGuid().ToString());
				session.IpcServer = null;
				try
				{
					session.IpcServer = new BufferedIPC(IPCType.Server, session.PipeId);
				}
				catch
				{
					this._metrics.AddCounter("InstallHelperIpcController", "IpcInitFailed");
					FuelLog.Error("Couldn't open server pipe", null);
					throw;
				}
				using (LaunchResult launch = this.LaunchHelperApp(session.PipeId))
				{
					// -1 marks no process; StopConnection and WatchForTerminationAsync act only on
					// positive ids.
					session.ProcessId = (launch.Process?.Id ?? -1);
					session.StatusAfterLaunch = launch.Status;
					if (session.StatusAfterLaunch != EGameActionResult.Succeeded)
					{
						FuelLog.Error("Failed to launch helper app", new
						{
							launch.Status
						});
						return session;
					}
					session.UptimeStopwatch.Start();
					// Waits up to 15 seconds for the helper to connect. On timeout the session is
					// stopped, which also starts watching the launched process, before the
					// exception leaves this method.
					if (!session.IpcServer.Wait(WAIT_TIMEOUT_MS))
					{
						this._metrics.AddCounter("InstallHelperIpcController", "IpcInitTimeout");
						this.StopConnection(session);
						throw new Exception("Couldn't connect IPC (timeout)");
					}
					session.IsConnected = true;
				}
			}
			FuelLog.Info("Process started", new
			{
				session.StatusAfterLaunch,
				session.ProcessId
			});
			return session;
		}

		
		/// <summary>
		/// Returns false without writing once shutdown has begun. Sending an IpcTerminate marks the
		/// session so that a later pipe failure is not treated as recoverable and does not relaunch
		/// the helper.
		/// </summary>
		public bool Send(InstallHelperSession session, ControllerIpcMessage msg)
		{
			if (session.IsTerminationRequested)
			{
				FuelLog.Warn("Sending messages after termination request", null);
			}
			if (session.IsShuttingDown)
			{
				FuelLog.Error("Sending messages during shutdown", null);
				return false;
			}
			if (msg is IpcTerminate)
			{
				session.IsTerminationRequested = true;
			}
			bool succeeded;
			lock (session.SendLock)
			{
				FuelLog.Info("Sending InstallHelper command", new
				{
					Type = msg.GetType()
				});
				// The write runs under SendLock, so concurrent senders and a restart triggered by
				// a failed write cannot interleave.
				this.WrapConnectionPolicy<bool>(() => session.IpcServer.Write(msg.GetBytes()), session, out succeeded);
			}
			return succeeded;
		}

		
		/// <summary>
		/// Sends, then polls the session queue every 100 ms for a message of type THelperMessage. A
		/// default timeout waits until cancellation or disconnection. For example, with 10 s the
		/// loop ends on the first poll after at least 10000 ms have passed, so the wait can
		/// overshoot by about one delay.
		/// </summary>
		public async Task<SendAndWaitResponse<THelperMessage>> SendAndWaitForNextAsync<THelperMessage>(InstallHelperSession session, ControllerIpcMessage sendMessage, TimeSpan timeout = default(TimeSpan)) where THelperMessage : InstallHelperIpcMessage
		{
			SendAndWaitResponse<THelperMessage> ret = new SendAndWaitResponse<THelperMessage>();
			Stopwatch sw = new Stopwatch();
			sw.Start();
			FuelLog.Info("Sending IPC message", new
			{
				Type = sendMessage.GetType()
			});
			// If this write fails and clears IsConnected, the loop below never runs and the result
			// becomes Failure_LostConnection.
			this.Send(session, sendMessage);
			FuelLog.Info("Waiting to receive IPC message", new
			{
				Type = typeof(THelperMessage)
			});
			bool timedOut = false;
			while (!session.CancelToken.IsCancellationRequested && session.IsConnected && !timedOut)
			{
				ret.Message = session.TryTake<THelperMessage>();
				if (ret.Message != null)
				{
					break;
				}
				await Task.Delay(TimeSpan.FromMilliseconds(100.0));
				timedOut = (timeout != default(TimeSpan) && timeout.TotalMilliseconds <= sw.ElapsedMilliseconds);
			}
			sw.Stop();
			// Cancellation while still connected also lands here and is reported as
			// Failure_Timeout.
			if (ret.Message == null || timedOut)
			{
				if (session.IsConnected)
				{
					ret.Result = SendAndWaitResponse<THelperMessage>.EResult.Failure_Timeout;
					this._metrics.AddCounter("InstallHelperIpcController", "IpcMsgTimeout");
				}
				else
				{
					ret.Result = SendAndWaitResponse<THelperMessage>.EResult.Failure_LostConnection;
					this._metrics.AddCounter("InstallHelperIpcController", "IpcLostConnection");
				}
			}
			if (ret.Result == SendAndWaitResponse<THelperMessage>.EResult.Success)
			{
				FuelLog.Info("Response result successful", new
				{
					ElapsedSeconds = sw.Elapsed.TotalSeconds,
					TimedOut = session.CancelToken.IsCancellationRequested
				});
			}
			else
			{
				FuelLog.Error("Response result (failure)", new
				{
					ret.Result,
					ElapsedSeconds = sw.Elapsed.TotalSeconds,
					TimedOut = session.CancelToken.IsCancellationRequested
				});
			}
			return ret;
		}

		
		/// <summary>
		/// The process id is read first, so a restart that replaces session.ProcessId does not
		/// redirect this watch. A lookup that throws, as GetProcessById does for a process that is
		/// no longer running, counts as exited.
		/// </summary>
		public async Task WatchForTerminationAsync(InstallHelperSession session)
		{
			int processId = session.ProcessId;
			if (processId > 0)
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();
				bool exited = false;
				while (sw.ElapsedMilliseconds < FORCE_CLOSE_AFTER_MS)
				{
					try
					{
						if (Process.GetProcessById(processId).HasExited)
						{
							exited = true;
							break;
						}
					}
					catch
					{
						exited = true;
						break;
					}
					await Task.Delay(100);
				}
				if (!exited)
				{
					FuelLog.Error("Helper process still running after attempted termination", null);
					this._metrics.AddCounter("InstallHelperIpcController", "ProcessTerminateFailed");
				}
				else
				{
					lock (session.SendLock)
					{
						// Clears the id only if it still belongs to the watched process, so a
						// newer helper started by Restart keeps its id.
						if (session.ProcessId == processId)
						{
							session.ProcessId = -1;
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Starts the helper executable at GameInstallHelperPath, relative to this assembly's
		/// folder. Dev mode, the app-data location and the pipe name go in as command-line
		/// arguments.
		/// </summary>
		private LaunchResult LaunchHelperApp(string pipeId)
		{
			FuelLog.Info("Starting helper process", new
			{
				pipeId,
				this._osDriver.IsDevMode
			});
			TwitchInstallHelperArg arg = new TwitchInstallHelperArg
			{
				DevMode = this._osDriver.IsDevMode,
				AppDataLocationOverride = this._osDriver.EnvironmentApplicationData,
				IpcPipeName = pipeId
			};
			return this._processLauncher.LaunchProcess("Twitch Helper App", null, Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), this._osDriver.GameInstallHelperPath), arg.Args, false, new[] { 0 }, null, ELaunchUAC.RUN_WITH_CURRENT_PRIVS__THIS_ALLOWS_ELEVATION, false, !this._osDriver.IsDevMode);
		}

		
		/// <summary>
		/// Runs lambda with one retry, after 2 seconds, on IOException. Unless termination was
		/// requested, the helper is first restarted on a new pipe, and the lambda reads
		/// session.IpcServer again so the retry uses that pipe. Any exception that escapes returns
		/// default with succeeded false. That includes a second IOException or a failed relaunch.
		/// </summary>
		private TRet WrapConnectionPolicy<TRet>(Func<TRet> lambda, InstallHelperSession session, out bool succeeded)
		{
			succeeded = true;
			try
			{
				Policy policy = Policy.Handle<IOException>().WaitAndRetry(1, (int i) => TimeSpan.FromSeconds(2.0), delegate(Exception e, TimeSpan ts)
				{
					if (!session.IsTerminationRequested)
					{
						session.IsConnected = false;
						FuelLog.Error(e, "IPC pipe unexpectedly closed, attempting to relaunch helper exe", null);
						this._metrics.AddCounter("InstallHelperIpcController", "IpcPipeClosedRecoverable");
						this.Restart(session);
						if (session.StatusAfterLaunch != EGameActionResult.Succeeded)
						{
							FuelLog.Error("Failed to launch helper app", new
							{
								session.StatusAfterLaunch
							});
							// Throwing from the retry callback aborts Execute, so the catch below
							// reports failure instead of retrying on a dead pipe.
							throw new Exception("Couldn't launch helper app");
						}
					}
				});
				return policy.Execute<TRet>(lambda);
			}
			catch (Exception ex)
			{
				if (!session.IsTerminationRequested)
				{
					FuelLog.Error(ex, "Lost IPC connection", new
					{
						session.PipeId,
						session.UptimeStopwatch.Elapsed.TotalSeconds
					});
					// Only an unexpected loss clears IsConnected; after a termination request the
					// flag is left for the stop path to handle.
					session.IsConnected = false;
				}
			}
			succeeded = false;
			return default(TRet);
		}

		
		/// <summary>
		/// Loops until the session is cancelled or shut down, or until a read fails for a reason
		/// other than a stop. The shutdown check runs under SendLock, so it never sees the brief
		/// IsShuttingDown of a Restart.
		/// </summary>
		private void ReceiveThreadLoop(InstallHelperSession session)
		{
			Stopwatch sw = new Stopwatch();
			sw.Start();
			FuelLog.Info("Entering IPC receive loop", null);
			bool readSucceeded;
			while (true)
			{
				CancellationTokenSource abortSource;
				lock (session.SendLock)
				{
					if (session.CancelToken.IsCancellationRequested || session.IsShuttingDown)
					{
						break;
					}
					// Captured per pass: if a read fails because a restart cancelled this source,
					// the loop continues onto the new connection instead of exiting.
					abortSource = session.AbortTokenSource;
				}
				if (!session.IsConnected)
				{
					// While disconnected, for example during a restart, this polls every 100 ms
					// instead of reading.
					Thread.Sleep(100);
				}
				else
				{
					byte[] bytes = this.WrapConnectionPolicy<byte[]>(() => session.IpcServer.Read(), session, out readSucceeded);
					if (!readSucceeded)
					{
						if (abortSource.IsCancellationRequested)
						{
							continue;
						}
						FuelLog.Warn("read not successful, terminating receive loop", null);
						break;
					}
					FuelLog.Info("Received message", new
					{
						Length = bytes.Length
					});
					try
					{
						// Decode failures are logged and counted, and the loop keeps reading.
						IpcMessage message = IpcMessage.Decode(this, bytes);
						FuelLog.Info("Decoded message, publishing", new
						{
							Type = message.GetType()
						});
						message.Session = session;
						// Queued for SendAndWaitForNextAsync to take; Session records which
						// connection the message arrived on.
						session.AddResponseMessage(message);
					}
					catch (Exception ex)
					{
						FuelLog.Error(ex, "Couldn't decode response message", null);
						this._metrics.AddCounter("InstallHelperIpcController", "IpcResponseDecodeFailed");
					}
				}
			}
			FuelLog.Info("Exiting IPC receive loop", null);
			// Does nothing if Stop or a restart has already set IsShuttingDown.
			this.StopConnection(session);
		}
		
		
		private readonly IOSDriver _osDriver;
		
		
		private readonly IProcessLauncher _processLauncher;
		
		
		private readonly IMessengerHub _hub;
		
		
		private readonly IMetricsPlugin _metrics;
	}
}
