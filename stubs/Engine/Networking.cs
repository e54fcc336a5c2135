// Stand-in for the game engine's web requests (UnityEngine.Networking). Real HTTP, but the URL's
// path and query go to the base address in the setting STUB_SERVER (default http://127.0.0.1:5080),
// where stubs/Server answers, so no outside host is called.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        /// <summary>
        /// Reading isDone is what fills in result and the download text, unlike Unity, where the
        /// engine sets them when the request ends whether or not isDone is read.
        /// </summary>
        public override bool isDone => request.Finish();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly HttpRequestMessage message;
        Task<HttpResponseMessage> sending;
        Task<string> reading;
        string contentType;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            var uri = new Uri(url);
            message = new HttpRequestMessage(new HttpMethod(method), Engine.ServerBase.TrimEnd('/') + uri.PathAndQuery);
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, "PUT")
        {
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(bodyData)),
            downloadHandler = new DownloadHandler()
        };

        public void SetRequestHeader(string name, string value)
        {
            if (name != "Content-Type") message.Headers.TryAddWithoutValidation(name, value);
            else contentType = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            sending = client.SendAsync(message);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        /// <summary>True once the answer is in; the result is filled in on the caller's thread.</summary>
        internal bool Finish()
        {
            if (result != Result.InProgress) return true;
            if (!sending.IsCompleted) return false;
            if (!sending.IsCompletedSuccessfully) { result = Result.ConnectionError; return true; }
            reading ??= sending.Result.Content.ReadAsStringAsync();
            if (!reading.IsCompleted) return false;
            if (downloadHandler != null) downloadHandler.text = reading.Result;
            result = sending.Result.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            return true;
        }

        public void Dispose() => message.Dispose();
    }
}
