// The stand-in's own transport (not Unity's API) behind UnityWebRequest and WWW: file:// from disk, http(s) through HttpClient, results on the main loop.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace UnityEngine.Networking
{
    internal static class Web
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>GETs the url, or POSTs body when given; done(status, data, error) runs at the next frame, error null unless the transport failed.</summary>
        internal static CancellationTokenSource Fetch(string url, byte[] body, string contentType, int timeoutSeconds, Action<long, byte[], string> done)
        {
            var cancel = new CancellationTokenSource();
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.IsFile || uri.Scheme == "http" || uri.Scheme == "https"))
                EngineLoop.Post(() => done(0, null, "Cannot resolve destination host"));
            else if (uri.IsFile)
            {
                byte[] data = null;
                string error = null;
                try { data = File.ReadAllBytes(uri.LocalPath); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Cannot read file: " + e.Message; }
                EngineLoop.Post(() => done(error == null ? 200 : 404, data, error));
            }
            else
            {
                if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                Http(uri, body, contentType, cancel.Token, done);
            }
            return cancel;
        }

        private static async void Http(Uri uri, byte[] body, string contentType, CancellationToken token, Action<long, byte[], string> done)
        {
            long status = 0;
            byte[] data = null;
            string error = null;
            // Any failure other than cancellation is reported as a failed connection, an unknown
            // host included, where Unity reports "Cannot resolve destination host"; a cancellation
            // from the timeout reads as "Request timeout".
            try
            {
                var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, uri);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
                }
                using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
                {
                    status = (long)response.StatusCode;
                    data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) { error = "Request timeout"; }
            catch (Exception) { error = "Cannot connect to destination host"; }
            EngineLoop.Post(() => done(status, data, error));
        }
    }
}
