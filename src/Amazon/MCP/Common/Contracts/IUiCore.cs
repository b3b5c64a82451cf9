/*
 * UI contract: run actions through Invoke or InvokeAsync, start its WPF thread, clear cookies, and
 * dispose.
 */
using System;
using System.Threading.Tasks;

namespace Amazon.MCP.Common.Contracts
{
    public interface IUiCore : IDisposable, IStartablePostContainerBuild
    {
        void Invoke(Action action);

        Task InvokeAsync(Action action);

        void LaunchWpfThreadIfNotRunning();

        void ClearCookies();
    }
}
