/*
 * Where shortcuts go, and the platform driver that writes and removes shortcut files; the caller
 * hands it in.
 */
namespace Amazon.MCP.Common.Contracts
{
    public enum ShortcutLocation
    {
        Desktop,
        StartMenu
    }

    public interface IShortcutDriver
    {
        /// <returns>Path of the shortcut file created.</returns>
        string CreateShortcut(ShortcutLocation location, string shortcutBaseName, string targetPath, string description, string arguments, string iconLocation, int iconOffset);

        void RemoveShortcut(string shortcutPath);
    }
}
