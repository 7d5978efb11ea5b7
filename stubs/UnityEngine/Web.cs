// Stand-in for the Unity engine's web requests (WWW, WWWForm, UnityWebRequest): real HTTP through
// HttpClient. When http_proxy is set every request, https:// ones included, goes to that proxy as
// plain HTTP with the full URL as the request target; unset, requests go out as they are.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
    internal static class Web
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

        static HttpClient Client(string proxy)
        {
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(proxy, out client))
                {
                    var handler = new HttpClientHandler { UseProxy = proxy != "" };
                    if (proxy != "") handler.Proxy = new WebProxy(proxy);
                    // Every request gives up after 15 seconds, unlike Unity's UnityWebRequest,
                    // whose default timeout of 0 waits without limit.
                    clients[proxy] = client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };
                }
                return client;
            }
        }

        /// <summary>Sends a GET, or a POST of the form, and hands the answer or the error to done.</summary>
        internal static async void Send(string url, WWWForm form, Action<byte[], string> done)
        {
            Interlocked.Increment(ref Engine.pendingRequests);
            byte[] body = null;
            string error = null;
            try
            {
                var proxy = Environment.GetEnvironmentVariable("http_proxy") ?? "";
                if (proxy != "" && url.StartsWith("https://")) url = "http://" + url.Substring(8);
                var response = form == null ? await Client(proxy).GetAsync(url)
                    : await Client(proxy).PostAsync(url, new FormUrlEncodedContent(form.fields));
                body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            done(body ?? new byte[0], error);
            Interlocked.Decrement(ref Engine.pendingRequests);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        volatile bool done;
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            Web.Send(url, form, (body, err) => { bytes = err == null ? body : new byte[0]; error = err; done = true; });
        }

        /// <summary>Lets go of the answer.</summary>
        public void Dispose() { bytes = null; }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        string url;
        WWWForm form;
        /// <summary>
        /// Ignored by this stub; in Unity it chooses chunked transfer encoding for the upload.
        /// </summary>
        public bool chunkedTransfer;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }
        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest { url = uri, form = formData }; }

        /// <summary>
        /// downloadHandler stays null until the answer arrives, unlike Unity's Get and Post, which
        /// set a buffer handler at once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation { done = false };
            Web.Send(url, form, (body, err) =>
            {
                error = err;
                downloadHandler = new DownloadHandler { text = Encoding.UTF8.GetString(body) };
                operation.done = true;
            });
            return operation;
        }

        /// <summary>Lets go of the answer.</summary>
        public void Dispose() { downloadHandler = null; }
    }
}
