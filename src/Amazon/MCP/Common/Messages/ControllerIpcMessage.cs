/*
 * Base type for messages the controller sends to the helper.
 */
namespace Amazon.MCP.Common.Messages
{
	public class ControllerIpcMessage : IpcMessage
	{
		
		public ControllerIpcMessage(object sender) : base(sender)
		{
		}
	}
}
