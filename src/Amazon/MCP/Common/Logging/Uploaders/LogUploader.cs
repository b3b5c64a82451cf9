/*
 * A DetUploader preset to the Logs content type and the "log" upload tag; AmazonLogSink uploads
 * rolled log files through it.
 */
using System.Net.Http;
using Ext.Auth.Map;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public class LogUploader : DetUploader
    {
        public LogUploader(
            HttpClient httpClient,
            IAppInfo appInfo,
            INetworkDetector detector) : base(httpClient, appInfo, detector, ContentTypeUserLogs, "log")
        {
        }
    }
}
