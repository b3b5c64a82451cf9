/*
 * Install or update outcomes; ExitResult adds 1000 to form their exit codes.
 */
namespace Amazon.MCP.Common.Contracts
{
    public enum EInstallUpdateProductResult
    {
        Succeeded = 0,
        Cancelled,
        Failed
    }
}
