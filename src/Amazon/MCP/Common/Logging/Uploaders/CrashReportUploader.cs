/*
 * Crash report uploader: a DetUploader preset to the CrashReport content type and the "crash"
 * upload tag, with no behavior of its own.
 */
using System.Net.Http;
using Ext.Auth.Map;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public class CrashReportUploader : DetUploader
    {
        public CrashReportUploader(
            HttpClient httpClient,
            IAppInfo appInfo,
            INetworkDetector detector) : base(httpClient, appInfo, detector, ContentTypeCrashReport, "crash")
        {
        }
    }
}
