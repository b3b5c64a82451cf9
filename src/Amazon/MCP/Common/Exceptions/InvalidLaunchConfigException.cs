/*
 * A launch config file that cannot be used; the message names the file.
 */
using System;

namespace Amazon.MCP.Common.Exceptions
{
    public class InvalidLaunchConfigException : Exception
    {
        public InvalidLaunchConfigException(string path) : base($"Invalid launch config: {path}")
        {
        }
    }
}
