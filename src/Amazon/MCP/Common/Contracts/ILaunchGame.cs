namespace Amazon.MCP.Common.Contracts
{
    using System.Threading.Tasks;

    /// <summary>
    /// Enumerating of the possible game actions.
    /// </summary>
    public enum EGameActionMode
    {
        /// <summary>
        /// Install the game.
        /// </summary>
        InstallGame = 0,

        /// <summary>
        /// Update the game.
        /// </summary>
        UpdateGame,

        /// <summary>
        /// Launch the game.
        /// </summary>
        LaunchGame
    }

    /// <summary>
    /// Enumerating of the possible game acion results.
    /// </summary>
    public enum EGameActionResult
    {
        /// <summary>
        /// Game actioned has been succeeded.
        /// </summary>
        Succeeded = 0,

        /// <summary>
        /// Installer cancelled.
        /// </summary>
        Cancelled,

        /// <summary>
        /// Installer failed.
        /// </summary>
        Failed,

        /// <summary>
        /// Not not found in the local appconfig.json.
        /// </summary>
        ConfigFileMissing,

        /// <summary>
        /// Installer is busy installing another game.
        /// </summary>
        Busy,

        /// <summary>
        /// Failure while trying to de-elevate running a game.
        /// </summary>
        DeEscalateFailed,

        /// <summary>
        /// Failure while trying to launch a game.
        /// </summary>
        ProcessLaunchFailed,

        /// <summary>
        /// Installation/launch aborted because an update is required.
        /// </summary>
        NeedsUpdate,

        /// <summary>
        /// Entitlement returned and setting this product as not entitled. UnInstall if installed.
        /// </summary>
        NotEntitled,

        /// <summary>
        /// Product Launch failed because product is not installed.
        /// </summary>
        NotInstalled,

        /// <summary>
        /// Version manifest download failed.
        /// </summary>
        VersionManifestDownloadFailed,

        /// <summary>
        /// Downloading the files failed. Could be various reasons.
        /// </summary>
        DownloadFailure,

        /// <summary>
        /// Post install operation failed.
        /// </summary>
        PostInstallFailure,

        /// <summary>
        /// Game couldn't be installed as base appconfig is corrupt.
        /// </summary>
        InvalidConfigFile
    }

    /// <summary>
    /// Install game result.
    /// </summary>
    public enum EInstallResult
    {
        /// <summary>
        /// Installation successful.
        /// </summary>
        Success,

        /// <summary>
        /// Post install failed.
        /// </summary>
        PostInstallFailure,

        /// <summary>
        /// Result because of a missing config file.
        /// </summary>
        ConfigLoadFailure,

        /// <summary>
        /// Installation user cancelled.
        /// </summary>
        Cancelled,
    }

    /// <summary>
    /// Utility to launch games
    /// </summary>
    public interface ILaunchGame
    {
        /// <summary>
        /// Returns true if game is running.
        /// </summary>
        /// <param name="productId">Product Id.</param>
        /// <returns>True if product is running. False if not.</returns>
        bool IsRunning(ProductId productId);

        /// <summary>
        /// Performs a game action described by the mode.
        /// </summary>
        /// <param name="productId">Product Id to install.</param>
        /// <param name="productArgs">Product id with extra args.</param>
        /// <param name="ignoreAppCfgArgs">true to ignore default args in app config.</param>
        /// <param name="mode">Game action to perform on.</param>
        /// <param name="installDirectory">Install directory override for this operation.</param>
        /// <param name="developerDir">Developer Directory override for this operation.</param>
        /// <returns>Task containing EGameActionResult.</returns>
        Task<EGameActionResult> PerformGameAction(ProductId productId, string[] productArgs, bool ignoreAppCfgArgs, EGameActionMode mode, string installDirectory = null, string developerDir = null);
    }
}
