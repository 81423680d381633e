// Stand-in for UnityEngine.Networking: not Unity. A request is sent with HttpClient when
// Send/SendWebRequest is called, and the returned operation is already finished.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        /// <summary>
        /// Every request times out after ten seconds here, while Unity's timeout defaults to zero,
        /// meaning no limit.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public bool chunkedTransfer;

        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// A second call sends the request again here, where Unity throws because a request can be
        /// sent only once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            try
            {
                HttpResponseMessage response = Client.Send(message);
                responseCode = (long)response.StatusCode;
                isHttpError = responseCode >= 400;
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                downloadHandler?.Receive(body);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
            {
                isNetworkError = true;
            }
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        /// <summary>
        /// Lets go of the handlers, as Unity does by default; there is no native memory here.
        /// </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] body)
        {
            data = body;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>
    /// Reads the downloaded zip of asset files into a bundle.
    /// </summary>
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle bundle;

        internal override void Receive(byte[] body)
        {
            // The raw bytes stay readable through data and text here, while Unity's asset bundle
            // handler gives no raw data access.
            base.Receive(body);
            bundle = AssetBundle.LoadFromZip(body);
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerAssetBundle)www.downloadHandler).bundle;
        }
    }
}
