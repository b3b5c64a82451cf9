/*
 * Delivers each published message, on the publishing thread, to every subscription whose message
 * type is assignable from the message's own type. Subscriptions are held strongly until their
 * token is disposed or passed to Unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.MCP.Common.Contracts;

namespace TinyMessenger
{
    /// <summary>
    /// Keeps subscriptions in one list guarded by a lock on that list. Subscribe adds an entry
    /// holding a new token and the delivery action, and Unsubscribe removes entries by token.
    /// Publish copies the matching entries under the lock and then hands each one to
    /// DefaultTinyMessageProxy after the lock is released. A handler can therefore subscribe or
    /// unsubscribe during a publish, and a subscription removed in the middle of a publish can
    /// still get that message.
    /// </summary>
    public sealed class TinyMessengerHub : IMessengerHub
    {
        private readonly List<ITinyMessageSubscription> _subscriptions = new List<ITinyMessageSubscription>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null)
            {
                // A null action is refused before a token is made, so no stored subscription lacks
                // an action.
                throw new TinyMessengerSubscriptionException(typeof(TMessage), "deliveryAction");
            }

            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription<TMessage>(token, deliveryAction));
            }

            return token;
        }

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            lock (_subscriptions)
            {
                // The TMessage type argument plays no part here; removal goes by token alone, and
                // a token that is not in the list removes nothing.
                _subscriptions.RemoveAll(s => s.SubscriptionToken == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            List<ITinyMessageSubscription> targets;
            lock (_subscriptions)
            {
                // Matching uses the runtime type: an IpcLog published as IpcMessage reaches
                // subscribers for IpcLog and for IpcMessage, because both types are assignable
                // from IpcLog, but not subscribers for IpcTerminateAck.
                targets = _subscriptions.Where(s => s.MessageType.IsAssignableFrom(message.GetType())).ToList();
            }

            foreach (var subscription in targets)
            {
                DefaultTinyMessageProxy.Instance.Deliver(message, subscription);
            }
        }

        private class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
        {
            private readonly Action<TMessage> _deliveryAction;

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> deliveryAction)
            {
                SubscriptionToken = token;
                _deliveryAction = deliveryAction;
            }

            public TinyMessageSubscriptionToken SubscriptionToken { get; }

            public Type MessageType => typeof(TMessage);

            public void Deliver(ITinyMessage message)
            {
                // The cast holds for messages routed by Publish, because only subscriptions whose
                // TMessage is assignable from the message's type are chosen.
                _deliveryAction((TMessage)message);
            }
        }
    }
}
