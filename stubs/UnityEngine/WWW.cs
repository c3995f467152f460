// Stand-in for Unity's WWW: fetches over HTTP for real. The setting UNITY_WWW_HOSTS points named
// hosts at other base addresses ("www.example.com=http://127.0.0.1:8080;other=..."), so runs and
// tests use a server on this machine. A failed fetch sets error, as in Unity. A coroutine that
// yields a WWW resumes once the download is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public const string HostsSetting = "UNITY_WWW_HOSTS";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<string> download;
        private string errorText;
        private string body;

        public WWW(string url)
        {
            this.url = url;
            string target = Redirect(url);
            Engine.Record("www", url + (target != url ? " -> " + target : string.Empty));
            download = Fetch(target);
        }

        public string url { get; }

        public string error
        {
            get
            {
                WaitUntilDone();
                return errorText;
            }
        }

        /// <summary>
        /// Blocks until the fetch ends and then gives the body, or an empty string after a failure;
        /// Unity's WWW does not wait, and callers there check isDone, which this stub lacks.
        /// </summary>
        public string text
        {
            get
            {
                WaitUntilDone();
                return body ?? string.Empty;
            }
        }

        internal void WaitUntilDone()
        {
            if (body != null || errorText != null)
                return;
            try
            {
                body = download.GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                errorText = e is HttpRequestException http && http.StatusCode != null
                    ? (int)http.StatusCode + " " + http.StatusCode
                    : e.GetBaseException().Message;
            }
        }

        private static async Task<string> Fetch(string target)
        {
            using (HttpResponseMessage response = await client.GetAsync(target).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        private static string Redirect(string url)
        {
            string setting = Environment.GetEnvironmentVariable(HostsSetting);
            if (string.IsNullOrEmpty(setting) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return url;
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                    return parts[1].Trim().TrimEnd('/') + uri.PathAndQuery;
            }
            return url;
        }

        /// <summary>
        /// Does nothing, so the fetch keeps running, unlike Unity's Dispose, which aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
