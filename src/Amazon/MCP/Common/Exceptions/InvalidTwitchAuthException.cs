/*
 * The user's sign-in is missing or no longer valid.
 */
using System;

namespace Amazon.MCP.Common.Exceptions
{
    public class InvalidTwitchAuthException : Exception
    {
    }
}
