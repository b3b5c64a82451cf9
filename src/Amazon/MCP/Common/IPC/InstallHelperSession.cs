/*
 * State of one session with the install helper app: its pipe, process, tokens and flags, and the
 * messages received and not yet taken. Each received message is also published on the hub.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Amazon.MCP.Common.Contracts;
using Amazon.MCP.Common.Messages;
using Curse.Tools.IPC;

namespace Amazon.MCP.Common.IPC
{
    public class InstallHelperSession
    {
        /// <summary>
        /// Guarded by locking on the list itself; holds received messages until TryTake removes
        /// them.
        /// </summary>
        private readonly List<IpcMessage> _responses = new List<IpcMessage>();

        public Guid SessionId { get; } = Guid.NewGuid();

        public IMessengerHub Hub { get; set; }

        public string PipeId { get; set; }

        public BufferedIPC IpcServer { get; set; }

        public int ProcessId { get; set; } = -1;

        public EGameActionResult StatusAfterLaunch { get; set; }

        public Stopwatch UptimeStopwatch { get; } = new Stopwatch();

        public CancellationToken CancelTokenBase { get; set; }

        public CancellationTokenSource AbortTokenSource { get; set; }

        public CancellationToken CancelToken { get; set; }

        public object SendLock { get; } = new object();

        public Thread ListenLoopThread { get; set; }

        /// <summary>
        /// volatile so a flag set on one thread, such as the listen loop, is seen by others without
        /// taking a lock.
        /// </summary>
        public volatile bool IsConnected;

        public volatile bool IsShuttingDown;

        public volatile bool IsTerminationRequested;

        public void AddResponseMessage(IpcMessage message)
        {
            lock (_responses)
            {
                _responses.Add(message);
            }

            // Published after the lock is released, so hub subscribers never run while holding it;
            // with no Hub set, the message is only stored.
            Hub?.Publish(message);
        }

        public T TryTake<T>() where T : IpcMessage
        {
            lock (_responses)
            {
                // Takes the oldest match, subclasses included: from [A, B, A2], TryTake<A> returns
                // A and leaves [B, A2].
                int index = _responses.FindIndex(m => m is T);
                if (index < 0)
                {
                    // Returns at once when nothing matches; it does not wait.
                    return null;
                }

                var message = (T)_responses[index];
                _responses.RemoveAt(index);
                return message;
            }
        }
    }
}
