/*
 * Singleton proxy that hands each message straight to its subscription on the calling thread, with
 * no queuing. The instance constructor is private and the instance is built in the static
 * constructor, so Instance is the only way to get one.
 */
namespace TinyMessenger
{
    /// <summary>
    /// Default TinyMessage proxy.
    /// Delivers the message to the subscriber in the same thread.
    /// </summary>
    public sealed class DefaultTinyMessageProxy : ITinyMessageProxy
    {
        private static readonly DefaultTinyMessageProxy _Instance;

        /// <summary>
        /// Returns a reference to the default thread proxy.
        /// This proxy will deliver messages in the subscriber thread, synchronously.
        /// </summary>
        public static DefaultTinyMessageProxy Instance
        {
            get { return _Instance; }
        }

        #region Constructor

        static DefaultTinyMessageProxy()
        {
            // The static constructor runs once before first use, so Instance is never null when
            // read.
            _Instance = new DefaultTinyMessageProxy();
        }

        /// <summary>
        /// Initializes a new instance of the DefaultMessageProxy class.
        /// </summary>
        private DefaultTinyMessageProxy() { }
        #endregion

        /// <summary>
        /// Delivers the message to the subscriber.
        /// This proxy will deliver messages in the current thread.
        /// </summary>
        /// <param name="message">Payload</param>
        /// <param name="subscription">Subscription used for delivery</param>
        public void Deliver(ITinyMessage message, ITinyMessageSubscription subscription)
        {
            // Nothing here catches, so an exception thrown during delivery propagates to whoever
            // called this method.
            subscription.Deliver(message);
        }
    }
}
