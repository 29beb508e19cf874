// Stand-in for the Unity engine's WWW: reads a file path or file:// URL at once and fetches an
// http:// URL in the background. A coroutine that yields it resumes once it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data = new byte[0];
        long received, length;

        public WWW(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                Task.Run(() => download(url));
                return;
            }
            try
            {
                data = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
                received = length = data.Length;
            }
            catch (IOException e)
            {
                error = e.Message;
            }
            done = true;
        }

        async Task download(string url)
        {
            try
            {
                using HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                length = response.Content.Headers.ContentLength ?? 0;
                responseHeaders = new Dictionary<string, string> {
                    { "STATUS", "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase },
                    { "CONTENT-LENGTH", length.ToString() } };
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                using Stream stream = await response.Content.ReadAsStreamAsync();
                MemoryStream all = new MemoryStream();
                byte[] buffer = new byte[8192];
                int n;
                while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    all.Write(buffer, 0, n);
                    Interlocked.Add(ref received, n);
                }
                data = all.ToArray();
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is TaskCanceledException)
            {
                error = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        /// <summary>
        /// Always UTF-8 here; Unity's WWW takes the charset from the response's Content-Type and
        /// falls back to UTF-8.
        /// </summary>
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return (int)Interlocked.Read(ref received); } }
        public float progress { get { return done ? 1 : length > 0 ? (float)bytesDownloaded / length : 0; } }
        public override bool keepWaiting { get { return !done; } }

        /// <summary>Lets go of what was read.</summary>
        public void Dispose() { data = new byte[0]; }
    }
}
