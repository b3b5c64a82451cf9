/*
 * Defines an exception with no message, identified only by its type.
 */
using System;

namespace Amazon.MCP.Common.Exceptions
{
    public class LoginCancelledException : Exception
    {
        public LoginCancelledException() : base() { }
    }
}
