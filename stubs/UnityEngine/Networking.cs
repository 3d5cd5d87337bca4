// Stands in for UnityEngine.Networking (UnityWebRequest, DownloadHandler) and WWWForm over one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        static readonly HttpClient client = new HttpClient();
        readonly string url, method;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public Result result { get; private set; }
        byte[] body;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST") { body = formData.data };

        // 呼ばれたときに同期で送る: 次のフレームまでには終わっている
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    msg.Content = new ByteArrayContent(body);
                    msg.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                }
                using var res = client.Send(msg);
                downloadHandler.data = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                result = res.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                // The error text holds only the status code, such as "HTTP 404", while Unity's
                // reads like "HTTP/1.1 404 Not Found".
                if (!res.IsSuccessStatusCode) error = "HTTP " + (int)res.StatusCode;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the request's native resources and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
