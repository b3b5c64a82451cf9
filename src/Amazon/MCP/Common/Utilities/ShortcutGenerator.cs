/*
 * Creates and removes shortcuts by forwarding each call to the injected shortcut driver; every new
 * shortcut always targets the OS driver's AppLocation and carries the launcher arguments'
 * ArgsString.
 */
namespace Amazon.MCP.Common.Utilities
{
    using Amazon.MCP.Common.CommandLineParser;
    using Amazon.MCP.Common.Contracts;

    public class ShortcutGenerator : IShortcutGenerator
    {
        private readonly IShortcutDriver _shortcutDriver;
        private readonly IOSDriver _osdriver;

        public ShortcutGenerator(IShortcutDriver shortcutDriver, IOSDriver osdriver)
        {
            _shortcutDriver = shortcutDriver;
            _osdriver = osdriver;
        }

        public string CreateShortcut(ShortcutLocation location, string shortcutBaseName, string description, LauncherAppArgs arguments, string iconLocation = null, int iconOffset = 0)
        {
            // A null arguments value throws NullReferenceException here, before the driver is
            // called.
            string argsString = arguments.ArgsString;
            return _shortcutDriver.CreateShortcut(location, shortcutBaseName, _osdriver.AppLocation, description, argsString, iconLocation, iconOffset);
        }

        public void RemoveShortcut(string shortcutPath)
        {
            // The path goes to the driver unchanged, with no check made here.
            _shortcutDriver.RemoveShortcut(shortcutPath);
        }
    }
}
