/*
 * Base type for messages the helper sends back to the controller.
 */
namespace Amazon.MCP.Common.Messages
{
	public class InstallHelperIpcMessage : IpcMessage
	{
		
		public InstallHelperIpcMessage(object sender) : base(sender)
		{
		}
	}
}
