/*
 * Base for messages whose required sender is held through a weak reference, so a message never
 * keeps its sender alive.
 */
using System;

namespace TinyMessenger
{
    public abstract class TinyMessageBase : ITinyMessage
    {
        /// <summary>
        /// The Sender
        /// Refactored from Sender for naming conformance
        /// </summary>
        private WeakReference _Sender;
        /// <summary>
        /// The Sender
        /// Refactored from Sender for naming conformance
        /// </summary>
        public object Sender
        {
            // Yields null once the sender has been garbage collected.
            get { return (_Sender != null) ? _Sender.Target : null; }
        }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the TinyMessageBase class.
        /// </summary>
        /// <param name="sender">Message sender (required)</param>
        /// <exception cref="ArgumentNullException">Sender was null</exception>
        public TinyMessageBase(object sender)
        {
            // Because null is rejected here, a null Sender can only mean the sender object was
            // collected.
            if (sender == null)
                throw new ArgumentNullException("sender");

            _Sender = new WeakReference(sender);
        }
        #endregion
    }
}
