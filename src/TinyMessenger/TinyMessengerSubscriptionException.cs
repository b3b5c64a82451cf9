/*
 * Exception for a subscription that cannot be added.
 */
using System;

namespace TinyMessenger
{
    /// <summary>
    /// Tiny Messenger Message Subscription Exception
    /// </summary>
    public class TinyMessengerSubscriptionException : Exception
    {
        #region Constants
        /// <summary>
        /// A type Ns.Foo with reason "no handler" gives "Unable to add subscription for Ns.Foo : no
        /// handler", since a Type formats as its full name.
        /// </summary>
        const string ERROR_TEXT = "Unable to add subscription for {0} : {1}";
        #endregion

        #region Constructors
        public TinyMessengerSubscriptionException(Type messageType, string reason)
            : base(String.Format(ERROR_TEXT, messageType, reason))
        { }

        public TinyMessengerSubscriptionException(Type messageType, string reason, Exception innerException)
            : base(String.Format(ERROR_TEXT, messageType, reason), innerException)
        { }
        #endregion
    }
}
