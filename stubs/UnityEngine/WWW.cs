// Stand-in for UnityEngine (plain stand-in of the engine): WWW and WWWForm. WWW does real HTTP
// with HttpClient in the background: GET, or POST when post data is given, with the headers given
// (Content-Type goes on the body). isDone turns true when the answer (or the failure) is in;
// error is null on a 2xx answer, else the status line ("404 Not Found") or the failure's message;
// text and bytes hold the body. Nothing waits for the frame loop: a caller polls isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private string failure;
        private byte[] body = new byte[0];

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                        {
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            Task.Run(() => Send(request));
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                failure = inner.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
        }

        public string url { get; private set; }

        public bool isDone { get { return done; } }

        public string error { get { return done ? failure : null; } }

        public string text
        {
            get
            {
                if (!done)
                {
                    return "";
                }
                string s = Encoding.UTF8.GetString(body);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        /// <summary>Cancels a request still under way.</summary>
        public void Dispose()
        {
            if (!done)
            {
                cancel.Cancel();
            }
        }
    }
}
