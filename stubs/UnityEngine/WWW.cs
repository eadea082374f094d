// Stands in for Unity's engine: WWW, a real HTTP request run in the background. The environment
// variable WWW_HOSTS (host=address pairs, comma-separated, e.g. cdn.contentful.com=127.0.0.1:5055)
// sends a named host's requests to that address over http, keeping path and query; other hosts
// (but loopback) fail, as with no network, so no request leaves the machine. Game time is
// simulated, so a request counts as done in the frame that first asks (isDone, or a yield of it):
// that frame waits for the reply.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly string m_url;
        volatile bool m_done;
        Task m_fetch;
        byte[] m_bytes;
        string m_error;
        AssetBundle m_assetBundle;

        public WWW(string url) : this(url, -1) { }

        WWW(string url, int cacheVersion)
        {
            m_url = url;
            if (cacheVersion >= 0 && Caching.IsVersionCached(url, cacheVersion))
            {
                Finish(File.ReadAllBytes(Caching.PathFor(url, cacheVersion)), null);
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Finish(null, "Cannot resolve destination host");
            }
            else
            {
                m_fetch = Task.Run(() => Fetch(cacheVersion));
            }
        }

        /// <summary>Reads the bundle from the cache when that URL's version is there, else downloads and keeps it.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }

        public override bool keepWaiting { get { return !isDone; } }

        public bool isDone { get { m_fetch?.Wait(); return m_done; } }

        /// <summary>Null on success; otherwise what went wrong, e.g. "404 Not Found".</summary>
        public string error { get { return m_done ? m_error : null; } }

        public string text
        {
            get
            {
                byte[] b = m_done && m_bytes != null ? m_bytes : new byte[0];
                int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, bom, b.Length - bom);
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (m_assetBundle == null && m_done && m_bytes != null)
                {
                    m_assetBundle = AssetBundle.LoadFromMemory(m_bytes);
                }
                return m_assetBundle;
            }
        }

        public void Dispose()
        {
            m_cancel.Cancel();
        }

        async Task Fetch(int cacheVersion)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.GetAsync(Rewrite(new Uri(m_url)), m_cancel.Token))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        Finish(body, (int)response.StatusCode + " " + response.ReasonPhrase);
                        return;
                    }
                    if (cacheVersion >= 0)
                    {
                        string path = Caching.PathFor(m_url, cacheVersion);
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, body);
                    }
                    Finish(body, null);
                }
            }
            catch (Exception e)
            {
                Finish(null, e is OperationCanceledException ? "Request aborted" : e.Message);
            }
        }

        void Finish(byte[] body, string error)
        {
            m_bytes = body;
            m_error = error;
            m_done = true;
        }

        /// <summary>The address WWW_HOSTS gives the URL's host, over http; a loopback URL as it is; else refused.</summary>
        static Uri Rewrite(Uri uri)
        {
            string hosts = Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "";
            foreach (string pair in hosts.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                string[] parts = pair.Split('=', 2);
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    Uri address = new Uri("http://" + parts[1].Trim());
                    UriBuilder b = new UriBuilder(uri) { Scheme = "http", Host = address.Host, Port = address.Port };
                    return b.Uri;
                }
            }
            return uri.IsLoopback ? uri : throw new HttpRequestException("Cannot resolve destination host");
        }
    }
}
