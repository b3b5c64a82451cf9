/*
 * Reports the product version stamped into the file of the executing assembly, and returns
 * "<unknown>" when reading the version info throws.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace Amazon.MCP.Common.Utilities
{
    public static class VersionUtilities
    {
        public const string UNKNOWN_VERS = "<unknown>";
        public const string DEBUG_VERS = "0.0.0.0";

        /// <summary>
        /// Gets the product version of the executing assembly
        /// </summary>
        public static String GetAppVersion()
        {

            try
            {
                var ver = tryGetFileVersionInfo();
                // ProductVersion is read from the file's version resource, so it can differ from
                // the assembly's own version number.
                return ver.ProductVersion;
            }
            catch (Exception)
            {
                return UNKNOWN_VERS;
            }
        }

        private static FileVersionInfo tryGetFileVersionInfo()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        }
    }
}
