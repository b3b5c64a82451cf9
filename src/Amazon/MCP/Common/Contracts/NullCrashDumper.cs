/*
 * Implements ICrashDumper with empty methods, so callers can invoke it and neither a dump nor any
 * exception forwarding takes place.
 */
using System;

namespace Amazon.MCP.Common.Contracts
{
    public class NullCrashDumper : ICrashDumper
    {
        public void CrashDump()
        {
        }
        
        public void InvokeExternalUnhandledException(object sender, Exception ex)
        {
        }
    }
}
