// Stand-in for UnityEngine.Networking (UnityWebRequest module): download and upload handlers kept in memory. Not the real library.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] _data;
        private string _contentType;

        public bool isDone { get; private set; }
        public string error { get; internal set; }
        /// <summary>The received body (empty before anything arrived).</summary>
        public byte[] data => _data ?? Array.Empty<byte>();
        /// <summary>The body decoded with the response charset, UTF-8 by default.</summary>
        public string text => _data == null ? string.Empty : GetEncoding().GetString(_data);

        internal void Receive(byte[] body, string contentType)
        {
            _data = body;
            _contentType = contentType;
            isDone = true;
        }

        private Encoding GetEncoding()
        {
            const string key = "charset=";
            int at = _contentType?.IndexOf(key, StringComparison.OrdinalIgnoreCase) ?? -1;
            if (at < 0) return Encoding.UTF8;
            try { return Encoding.GetEncoding(_contentType.Substring(at + key.Length).Trim().Trim('"', ';')); }
            catch (ArgumentException) { return Encoding.UTF8; }
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        /// <summary>Sent as Content-Type unless the request sets that header itself (application/octet-stream when null).</summary>
        public string contentType { get; set; }
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }
}
