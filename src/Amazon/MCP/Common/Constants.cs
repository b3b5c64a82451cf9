/*
 * Values shared across the library.
 */
using System.Text;

namespace Amazon.MCP.Common
{
    public static class Constants
    {
        public static readonly Encoding UTF8NoBOM = new UTF8Encoding(false);
    }
}
