/*
 * Declares a subtype of InvalidTwitchAuthException, so handlers that catch the base type also
 * catch this one.
 */
namespace Amazon.MCP.Common.Exceptions
{
    public class NotLoggedInTwitchAuthException : InvalidTwitchAuthException
    {
    }
}
