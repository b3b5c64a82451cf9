/*
 * Contract to write a crash dump and forward outside exceptions.
 */
using System;

namespace Amazon.MCP.Common.Contracts
{
    public interface ICrashDumper
    {
        void CrashDump();
        void InvokeExternalUnhandledException(object sender, Exception ex);
    }
}
