/*
 * Two ready-made message types that carry a typed payload on top of the weak-sender base. One is
 * plain, and the other also carries a cancellation callback for receivers to invoke. Both pass the
 * sender to the base constructor first, so a null sender fails before any content is stored.
 */
using System;

namespace TinyMessenger
{
    /// <summary>
    /// Tiny Message base class.
    /// </summary>
    /// <typeparam name="TContent">Message content type</typeparam>
    public class GenericTinyMessage<TContent> : TinyMessageBase
    {
        /// <summary>
        /// Message content.
        /// </summary>
        public TContent Content { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the GenericTinyMessage class.
        /// </summary>
        /// <param name="sender">Message sender (required)</param>
        /// <param name="content">Message content value</param>
        public GenericTinyMessage(object sender, TContent content)
            : base(sender)
        {
            // Content may be null or default; only the sender is checked.
            Content = content;
        }
    }

    /// <summary>
    /// Tiny Message which can also be cancelled.
    /// </summary>
    /// <typeparam name="TContent">Message content type</typeparam>
    public class CancellableGenericTinyMessage<TContent> : TinyMessageBase
    {
        /// <summary>
        /// Cancellation action for this message.
        /// </summary>
        public Action Cancel { get; protected set; }

        /// <summary>
        /// Message content.
        /// </summary>
        public TContent Content { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the CancellableGenericTinyMessage class.
        /// </summary>
        /// <param name="sender">Message sender (required)</param>
        /// <param name="content">Message content value</param>
        /// <param name="cancelAction">Action to invoke when cancellation is requested</param>
        /// <exception cref="ArgumentNullException">Cancel action was null.</exception>
        public CancellableGenericTinyMessage(
            object sender,
            TContent content,
            Action cancelAction)
            : base(sender)
        {
            // Unlike the content, the cancel callback is required, so a receiver can call Cancel
            // without a null check.
            if (cancelAction == null)
                throw new ArgumentNullException("cancelAction");

            Content = content;
            // Content and Cancel have protected setters, so only derived types can replace them
            // after construction.
            Cancel = cancelAction;
        }
    }
}
