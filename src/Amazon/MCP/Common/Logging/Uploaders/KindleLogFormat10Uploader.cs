/*
 * A DetUploader preset to the ContentTypeKindleLogFormat10 content type and the "metrics" upload
 * tag; all sending logic comes from the base class.
 */
using System.Net.Http;
using Ext.Auth.Map;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public class KindleLogFormat10Uploader : DetUploader
    {
        public KindleLogFormat10Uploader(
            HttpClient httpClient,
            IAppInfo appInfo,
            INetworkDetector detector) :
            base(httpClient, appInfo, detector, ContentTypeKindleLogFormat10, "metrics")
        {
        }
    }
}
