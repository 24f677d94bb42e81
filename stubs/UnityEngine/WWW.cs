// Engine stand-in: WWW, a real request run on a background task (file://, the Android asset URL read from StreamingAssets, and http).
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try { m_bytes = await Fetch(url, m_cancel.Token); }
                catch (Exception ex) { m_error = ex is HttpRequestException h && h.StatusCode.HasValue ? (int)h.StatusCode + " " + h.StatusCode : ex.Message; }
                finally { m_done = true; }
            });
        }

        static async Task<byte[]> Fetch(string url, CancellationToken token)
        {
            const string jar = "jar:file://";
            int bang = url.IndexOf("!/assets/", StringComparison.Ordinal);
            if (url.StartsWith(jar) && bang > 0) return File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, url.Substring(bang + 9)));
            if (url.StartsWith("file://")) return File.ReadAllBytes(new Uri(url).LocalPath);
            if (!url.Contains("://")) return File.ReadAllBytes(url);
            using (var response = await s_http.GetAsync(url, token))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync();
            }
        }

        public string url { get; }
        public bool isDone => m_done;
        /// <summary>
        /// Progress jumps straight from 0 to 1 when the task ends in this stub, unlike Unity's WWW,
        /// which reports fractions of the download in between.
        /// </summary>
        public float progress => m_done ? 1f : 0f;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes : new byte[0];
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public override bool keepWaiting => !m_done;
        public void Dispose() { if (!m_done) m_cancel.Cancel(); }
    }
}
