/*
 * Uploads a single file as a text POST, wrapping the file's text in a small header block and
 * tagging the request with device and app identity headers. Upload checks the network, the file's
 * existence and its size, then builds the request through CreateRequestAsync, sends it and deletes
 * the file on a success status. Subclasses set only the content type and upload tag, and can
 * override GetContentStream to supply the body. Failures are logged and returned as false rather
 * than thrown.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Ext.Auth.Map;
using Serilog;

namespace Amazon.MCP.Common.Logging.Uploaders
{
    public abstract class DetUploader : ILogUploader
    {
        /// <summary>
        /// Used when AppSettings has no DetBaseAddress entry.
        /// </summary>
        public const string BaseAddress = "https://det-logs.example/DeviceEventProxy/DETLogServlet";
        public const char UnixNewLine = '\n';

        public const string ContentTypeCrashReport = "CrashReport";
        public const string ContentTypeKindleLogFormat10 = "KindleLogFormat-1.0";
        public const string ContentTypeBinaryFile = "BinaryFile";
        public const string ContentTypeUserLogs = "Logs";

        private readonly string _contentType;
        private readonly INetworkDetector _detector;
        private readonly IAppInfo _appInfo;
        private readonly HttpClient _httpClient;
        private readonly string _uploadTag;

        protected DetUploader(
            HttpClient httpClient,
            IAppInfo appInfo,
            INetworkDetector detector,
            string contentType,
            string uploadTag = "")
        {
            _httpClient = httpClient;
            _appInfo = appInfo;
            _detector = detector;
            _contentType = contentType;
            _uploadTag = uploadTag;
        }

        public async Task<bool> Upload(string filePath)
        {
            // With no network the method returns false without touching the file, so callers keep
            // it for a later try.
            if (!_detector.IsAvailable)
            {
                return false;
            }
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
            {
                return false;
            }

            // An empty file has nothing to send; it is deleted and counted as uploaded, so callers
            // treat it as a success.
            if (fileInfo.Length == 0)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ignore)
                {
                    Log.Warning(ignore, $"Couldn't delete empty file at {filePath}");
                }

                Log.Information("deleting log file {filePath} because it was empty", filePath);
                return true;
            }

            var request = await CreateRequestAsync(filePath);
            if (request == null)
            {
                return false;
            }

            bool fileUploaded = false;
            try
            {
                var response = await _httpClient.SendAsync(request);

                // Any 2xx status counts as delivered; other statuses leave the file in place and
                // return false.
                fileUploaded = response.IsSuccessStatusCode;

                if (fileUploaded)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception ignore)
                    {
                        Log.Warning(ignore, $"Couldn't delete old file at {filePath}");
                    }
                }
            }
            catch (HttpRequestException httpEx)
            {
                // HttpRequestException is logged at Information when no network interface is up
                // and at Warning otherwise.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    Log.Information(httpEx, $"Failed to upload {filePath} to DET, network is offline");
                }
                else
                {
                    Log.Warning(httpEx, $"Failed to upload {filePath} to DET, network or upload server is unavailable");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to upload {0} to DET.", filePath);
            }

            return fileUploaded;
        }

        /// <summary>
        /// Appends key= plus the first 8 hex digits of a new GUID plus the name to any existing
        /// query, so repeated uploads of the same file name get distinct keys. For a base query of
        /// a=b and the name x.log, the result is a=b&amp;key=, then 8 hex digits, then x.log.
        /// </summary>
        public static Uri GetUri(string name, string baseAddress)
        {
            var uriBuilder = new UriBuilder(baseAddress);
            var query = "key=" + Guid.NewGuid().ToString("n").Substring(0, 8) + name;
            if (!string.IsNullOrWhiteSpace(uriBuilder.Query))
            {
                // The Query getter includes the leading '?', which is cut here so the setter does
                // not produce a doubled one.
                uriBuilder.Query = uriBuilder.Query.Substring(1) + "&" + query;
            }
            else
            {
                uriBuilder.Query = query;
            }

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Reads the whole file as UTF-8 text and writes it to a memory buffer after header lines
        /// for MFBS version, content name, encoding and length, each ending in \n, followed by two
        /// more \n. An IOException while reading is logged and returns null.
        /// </summary>
        private async Task<HttpRequestMessage> CreateRequestAsync(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            try
            {
                using (var ms = new MemoryStream())
                using (var sw = new StreamWriter(ms, Constants.UTF8NoBOM))
                using (var contentStream = await GetContentStream(filePath))
                using (var contentReader = new StreamReader(contentStream, Constants.UTF8NoBOM))
                {
                    var content = await contentReader.ReadToEndAsync();
                    // The length is counted in UTF-8 bytes, not characters: "é" is one char but
                    // two bytes.
                    var contentLength = Constants.UTF8NoBOM.GetByteCount(content);
                    sw.Write("MFBS/1.0 {1}{0}", UnixNewLine, 1);
                    sw.Write("Content-Name: {1}{0}", UnixNewLine, "Content");
                    sw.Write("Content-Encoding: {1}{0}", UnixNewLine, "text");
                    sw.Write("Content-Length: {1}{0}", UnixNewLine, contentLength);
                    sw.Write(UnixNewLine);
                    sw.Write(UnixNewLine);
                    sw.Write(content);
                    // The flush is needed before ms.ToArray, or buffered text would be missing
                    // from the body.
                    sw.Flush();
                    var request = new HttpRequestMessage(HttpMethod.Post, GetUri(fileName, ConfigurationManager.AppSettings["DetBaseAddress"] ?? BaseAddress));
                    request.Headers.Add("User-Agent", _appInfo.HttpUserAgentName);
                    request.Content = new ByteArrayContent(ms.ToArray());
                    request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("text/plain");
                    request.Headers.Add("X-DSN", _appInfo.DeviceSerialId);
                    request.Headers.Add("X-DeviceType", _appInfo.DeviceTypeId);
                    request.Headers.Add("X-DeviceFirmwareVersion", _appInfo.Version);
                    request.Headers.Add("X-Content-Type", _contentType);
                    request.Headers.Add("X-Upload-Tag", _uploadTag);

                    return request;
                }
            }
            catch (IOException ex)
            {
                Log.Error(ex, "Failed to upload {0} to DET.", filePath);
            }

            return null;
        }

        /// <summary>
        /// The base implementation reads the file directly; the caller disposes the returned
        /// stream.
        /// </summary>
        protected virtual Task<Stream> GetContentStream(string filePath)
        {
            return Task.FromResult((Stream) File.OpenRead(filePath));
        }
    }
}
