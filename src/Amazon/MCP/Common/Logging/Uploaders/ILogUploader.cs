/*
 * Uploads one file; true once the server accepted it.
 */
using System.Threading.Tasks;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public interface ILogUploader
    {
        Task<bool> Upload(string filePath);
    }
}
