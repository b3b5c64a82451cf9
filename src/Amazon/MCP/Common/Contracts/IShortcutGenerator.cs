namespace Amazon.MCP.Common.Contracts
{
    using Amazon.MCP.Common.CommandLineParser;

    /// <summary>
    /// Utility to create shortcut
    /// </summary>
    public interface IShortcutGenerator
    {
        /// <summary>
        /// Create shortcut.
        /// </summary>
        /// <param name="location">Shortcut location.</param>
        /// <param name="shortcutBaseName">Friendly name of the shortcut file.</param>
        /// <param name="description">Description for the shortcut.</param>
        /// <param name="arguments">List of command line args.</param>
        /// <param name="iconLocation">Location of the icon file in which icon will be extracted.</param>
        /// <param name="iconOffset">In an icon location, the icon offset</param>
        /// <returns>Path of the shortcut file created.</returns>
        string CreateShortcut(ShortcutLocation location, string shortcutBaseName, string description, LauncherAppArgs arguments, string iconLocation = null, int iconOffset = 0);

        /// <summary>
        /// Remove game shortcut associated with the product
        /// </summary>
        /// <param name="shortcutPath">Override shortcut path.</param>
        void RemoveShortcut(string shortcutPath);
    }
}
