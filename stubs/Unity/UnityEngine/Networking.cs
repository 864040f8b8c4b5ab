// Stand-in for UnityEngine.Networking (UnityWebRequest, download and upload handlers,
// UnityWebRequestTexture, UnityWebRequestMultimedia: audio is not decoded, a downloaded clip is a
// plain AudioClip), UnityEngine.WWWForm (url-encoded fields) and the legacy UnityEngine.WWW (a GET
// to yield on, read as text or a texture): real HTTP through
// HttpClient (file:// read from disk); the response is applied on the main thread by the player
// loop, which then completes the AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Holds only three of Unity's AudioType members. The values given match Unity's numbering.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, MPEG = 13, WAV = 20 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;
        public WWW(string url) { m_Request = Networking.UnityWebRequest.Get(url); m_Request.SendWebRequest(); }
        public override bool keepWaiting => !m_Request.isDone;
        public string text => m_Request.downloadHandler.text;
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(m_Request.downloadHandler.data ?? new byte[0]); return t; } }
        public void Dispose() => m_Request.Dispose();
    }

    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        /// <summary>
        /// Always reports url-encoded form data. Unity switches to multipart/form-data once binary
        /// data is added, but this stub has no AddBinaryData.
        /// </summary>
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value))));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public string error { get; internal set; }
        internal virtual void Receive(byte[] bytes) { m_Data = bytes; isDone = true; }
        /// <summary>
        /// Does nothing here, unlike Unity, where Dispose frees the handler's native memory.
        /// </summary>
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        public DownloadHandlerTexture() { }
        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            var t = new Texture2D(2, 2);
            if (bytes != null && bytes.Length > 0 && t.LoadImage(bytes)) texture = t; else error = "Failed to decode texture";
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        internal UploadHandler(byte[] data) => this.data = data;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation op;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandler(formData.data));
            r.uploadHandler.contentType = formData.headers["Content-Type"];
            return r;
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        /// <summary>Starts the request; it completes on a later frame, on the main thread.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            op = new UnityWebRequestAsyncOperation();
            var task = Task.Run(Send);
            PlayerLoopRunner.AddPoller(() =>
            {
                if (!task.IsCompleted) return false;
                Finish(task);
                return true;
            });
            return op;
        }

        sealed class Response { public long code; public string reason; public byte[] body; public string failure; }

        async Task<Response> Send()
        {
            try
            {
                var u = new Uri(url);
                if (u.IsFile) return File.Exists(u.LocalPath) ? new Response { code = 200, body = File.ReadAllBytes(u.LocalPath) } : new Response { failure = "Cannot connect to destination host" };
                var msg = new HttpRequestMessage(new HttpMethod(method), u);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in requestHeaders)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    { msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                using (var resp = await s_Client.SendAsync(msg).ConfigureAwait(false))
                {
                    var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    return new Response { code = (long)resp.StatusCode, reason = resp.ReasonPhrase, body = body };
                }
            }
            catch (Exception) { return new Response { failure = "Cannot connect to destination host" }; }
        }

        void Finish(Task<Response> task)
        {
            var r = task.Result;
            if (r.failure != null) { result = Result.ConnectionError; error = r.failure; responseCode = 0; }
            else
            {
                responseCode = r.code;
                downloadHandler?.Receive(r.body);
                if (r.code >= 400) { result = Result.ProtocolError; error = $"HTTP/1.1 {r.code} {r.reason}"; }
                else if (downloadHandler?.error != null) { result = Result.DataProcessingError; error = downloadHandler.error; }
                else result = Result.Success;
            }
            isDone = true;
            op.Complete();
        }

        /// <summary>
        /// Unlike Unity's Dispose, this does not abort a request still in flight. The background
        /// task and the poller run on and still complete the operation.
        /// </summary>
        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public AudioClip audioClip { get; private set; }
        /// <summary>
        /// Both arguments are ignored in this stub.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        internal override void Receive(byte[] bytes) { base.Receive(bytes); audioClip = new AudioClip(); }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }
}
