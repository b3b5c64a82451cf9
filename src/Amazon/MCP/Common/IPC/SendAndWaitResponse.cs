/*
 * The answer to a request sent to the install helper, or why there is none.
 */
namespace Amazon.MCP.Common.IPC
{
    public class SendAndWaitResponse<T>
    {
        public enum EResult
        {
            Success,
            Failure_Timeout,
            Failure_LostConnection
        }

        public T Message { get; set; }

        public EResult Result { get; set; } = EResult.Success;
    }
}
