/*
 * A TinyMessenger message type that carries one string as its content from a sender to the hub's
 * subscribers of this type.
 */
using System;
using TinyMessenger;


namespace Amazon.MCP.Common.Messages
{
    public class MessageDownloadCancelFolder : GenericTinyMessage<string>
    {
        public MessageDownloadCancelFolder(Object sender, string content)
            : base(sender, content)
        { }
    }
}
