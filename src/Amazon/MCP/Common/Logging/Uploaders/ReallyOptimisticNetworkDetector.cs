/*
 * A network detector that never checks the network: IsAvailable is always true and
 * CheckAvailabilityAsync completes with true, so DetUploader.Upload never skips a file for lack of
 * network. Dispose holds no resources, and PropertyChanged is never raised here.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Ext.Auth.Map;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public class ReallyOptimisticNetworkDetector : INetworkDetector, IDisposable
    {
        public void Dispose()
        {
        }

        public bool IsAvailable => true;
        public event PropertyChangedEventHandler PropertyChanged;

        public IObservable<NetworkAvailabilityEventArgs> WaitUntilNetworkIsAvailable()
        {
            throw new System.NotImplementedException();
        }

        public IObservable<NetworkAvailabilityEventArgs> WaitUntilNetworkIsAvailable(TimeSpan timeout)
        {
            throw new System.NotImplementedException();
        }

        public IObservable<NetworkAvailabilityEventArgs> WaitUntilNetworkIsAvailable(int timeoutMilliseconds)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The force flag is ignored, and the returned task is already completed.
        /// </summary>
        public Task<bool> CheckAvailabilityAsync(bool force = false)
        {
            return Task.FromResult(true);
        }

        public IDisposable Subscribe(IObserver<NetworkAvailabilityEventArgs> observer)
        {
            throw new NotImplementedException();
        }
    }
}
