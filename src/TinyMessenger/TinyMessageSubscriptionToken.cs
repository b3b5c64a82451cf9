/*
 * Disposing this token unsubscribes from the hub that issued it. The hub is held weakly, so if it
 * has been collected, disposal does nothing.
 */
using System;
using System.Reflection;

namespace TinyMessenger
{
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        WeakReference _Hub;
        Type _MessageType;

        public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            if (hub == null) throw new ArgumentNullException("hub");
            // Checked up front because Dispose later binds this type as the generic argument of
            // Unsubscribe.
            if (typeof (ITinyMessage).IsAssignableFrom(messageType) == false)
                throw new ArgumentOutOfRangeException("messageType");

            _Hub = new WeakReference(hub);
            _MessageType = messageType;
        }

        public void Dispose()
        {
            //when the token is disposed, it will unsubscribe itself from the hub
            if (_Hub.IsAlive)
            {
                var hub = _Hub.Target as ITinyMessengerHub;
                if (hub != null)
                {
                    // Reflection is needed because the message type is only known as a Type value
                    // here, not as a compile-time type parameter.
                    typeof (ITinyMessengerHub).GetMethod("Unsubscribe", new[] {typeof (TinyMessageSubscriptionToken)})
                                              .MakeGenericMethod(new[] {_MessageType})
                                              .Invoke(hub, new object[] {this});
                }
            }

            GC.SuppressFinalize(this);
        }
    }
}
