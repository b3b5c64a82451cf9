/*
 * Event data carrying whether the network is available; the flag is set once in the constructor
 * and is read-only to outside code.
 */
using System;

namespace Ext.Auth.Map
{
    public class NetworkAvailabilityEventArgs : EventArgs
    {
        #region Constructors

        public NetworkAvailabilityEventArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        #endregion

        #region Properties

        public bool IsAvailable { get; private set; }

        #endregion
    }
}
