// Unity 엔진의 대역(stand-in): 실제 HTTP 요청. 실패했거나 2xx 가 아닌 응답이면 error 가 채워진다.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static HttpClient client = new HttpClient();

        private CancellationTokenSource cancel = new CancellationTokenSource();
        private string responseText;
        private string responseError;
        private volatile bool done;

        public WWW(string url)
        {
            Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
            request.Content = new ByteArrayContent(postData);
            request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            Send(request);
        }

        public string text { get { return responseText; } }

        public string error { get { return responseError; } }

        public bool isDone { get { return done; } }

        private void Send(HttpRequestMessage request)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    HttpResponseMessage response = client.Send(request, cancel.Token);
                    responseText = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        responseError = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    responseError = e.Message;
                }
                done = true;
            });
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
