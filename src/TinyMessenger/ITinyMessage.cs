/*
 * The contracts of the TinyMessenger hub: a message, a subscription, the proxy that hands a
 * message to a subscription, and the hub itself.
 */
using System;

namespace TinyMessenger
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }

    public interface ITinyMessageSubscription
    {
        TinyMessageSubscriptionToken SubscriptionToken { get; }

        Type MessageType { get; }

        void Deliver(ITinyMessage message);
    }

    public interface ITinyMessageProxy
    {
        void Deliver(ITinyMessage message, ITinyMessageSubscription subscription);
    }

    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;

        void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage;

        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }
}
