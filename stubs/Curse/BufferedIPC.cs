/*
 * Stand-in for Curse.Tools.IPC: one end of a named pipe that carries whole messages, each framed
 * by a 4-byte little-endian length. The server waits for its client; the client connects to it.
 */
using System;
using System.IO;
using System.IO.Pipes;

namespace Curse.Tools.IPC
{
    public enum IPCType
    {
        Server,
        Client
    }

    public class BufferedIPC : IDisposable
    {
        private readonly PipeStream _pipe;
        private readonly object _writeLock = new object();

        public BufferedIPC(IPCType type, string name)
        {
            _pipe = type == IPCType.Server
                ? (PipeStream)new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous)
                : new NamedPipeClientStream(".", name, PipeDirection.InOut, PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Server: waits for the client to connect. Client: connects to the server. False on timeout.
        /// </summary>
        public bool Wait(int timeoutMs)
        {
            try
            {
                var server = _pipe as NamedPipeServerStream;
                if (server != null)
                {
                    return server.WaitForConnectionAsync().Wait(timeoutMs);
                }

                ((NamedPipeClientStream)_pipe).Connect(timeoutMs);
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends one message; throws IOException when the other end is gone.
        /// </summary>
        public bool Write(byte[] data)
        {
            lock (_writeLock)
            {
                _pipe.Write(BitConverter.GetBytes(data.Length), 0, 4);
                _pipe.Write(data, 0, data.Length);
                _pipe.Flush();
            }

            return true;
        }

        /// <summary>
        /// Blocks for one whole message; throws IOException once the other end is gone.
        /// </summary>
        public byte[] Read()
        {
            byte[] data = new byte[BitConverter.ToInt32(ReadExactly(4), 0)];
            return data.Length == 0 ? data : ReadExactly(data.Length, data);
        }

        private byte[] ReadExactly(int count, byte[] buffer = null)
        {
            buffer = buffer ?? new byte[count];
            for (int read = 0; read < count;)
            {
                int n = _pipe.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("Pipe closed");
                }

                read += n;
            }

            return buffer;
        }

        public void Dispose()
        {
            _pipe.Dispose();
        }
    }
}
