/*
 * File system helpers.
 */
using System.IO;

namespace Amazon.MCP.Common.Utilities
{
    public static class FileUtilities
    {
        /// <summary>
        /// Removes each empty folder below folder, deepest first, then folder itself if it ends up
        /// empty.
        /// </summary>
        public static void DeleteEmptyFolders(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }

            foreach (string child in Directory.GetDirectories(folder))
            {
                DeleteEmptyFolders(child);
            }

            if (Directory.GetFileSystemEntries(folder).Length == 0)
            {
                Directory.Delete(folder);
            }
        }
    }
}
