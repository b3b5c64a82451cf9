/*
 * The host's folders and mode, handed in by the library's caller.
 */
namespace Amazon.MCP.Common.Contracts
{
    public interface IOSDriver
    {
        bool IsDevMode { get; }

        string EnvironmentApplicationData { get; }

        /// <summary>
        /// The install helper app, relative to the folder of this library.
        /// </summary>
        string GameInstallHelperPath { get; }

        string AppLocation { get; }

        string CurseLogDirectory { get; }

        string AppDataPathFull { get; }
    }
}
