/*
 * Migration outcomes 0 to 4; ExitResult adds 2000 to form their exit codes.
 */

namespace Amazon.MCP.Common.Contracts
{
    public enum EMigrationResult
    {
        Succeeded = 0,
        MinorFailure,
        UninstallFailure,
        GameMigrationFailure,
        Failed
    }
}
