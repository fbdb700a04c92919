/*
 * Sends one HTTP request as a coroutine on the owner MonoBehaviour and reports the outcome through
 * at most one of three delegates. OnDone gets the finished WWW, OnFail gets its error text, and
 * OnDisposed fires when Timeout passes first. Set the delegates, form data and headers before
 * calling Request: the request is built as the coroutine starts, and the delegates and Timeout are
 * read as it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Gallerex.Impl
{
    /// <summary>
    /// 서버 요청. 폼 데이터가 있으면 POST, 없으면 GET.
    /// </summary>
    public class NetworkClient
    {
        public delegate void FinishedDelegate(WWW www);
        public delegate void FailedDelegate(string error);
        public delegate void DisposedDelegate();

        public FinishedDelegate OnDone;
        public FailedDelegate OnFail;
        public DisposedDelegate OnDisposed;

        /// <summary>
        /// 타임아웃(초).
        /// </summary>
        public float Timeout;

        private MonoBehaviour owner;
        private string url;
        private bool debugMode;
        /// <summary>
        /// Keys are unique, so calling AddData again with the same key replaces the earlier value.
        /// </summary>
        private Dictionary<string, string> formData = new Dictionary<string, string>();
        private Dictionary<string, string> headers = new Dictionary<string, string>();

        public NetworkClient(MonoBehaviour owner, string url)
        {
            this.owner = owner;
            this.url = url;
        }

        public void SetDebugMode(bool debugMode)
        {
            this.debugMode = debugMode;
        }

        public void AddData(string key, string value)
        {
            formData[key] = value;
        }

        public void AddHeader(string key, string value)
        {
            headers[key] = value;
        }

        public string GetFormData()
        {
            List<string> fields = new List<string>();
            foreach (KeyValuePair<string, string> field in formData)
            {
                // Keys and values are both percent-encoded; key "a b" with value "x&y" gives
                // "a%20b=x%26y". A null value makes EscapeDataString throw.
                fields.Add(Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(field.Value));
            }
            return String.Join("&", fields.ToArray());
        }

        public void Request()
        {
            owner.StartCoroutine(CoRequest());
        }

        private IEnumerator CoRequest()
        {
            WWW www;
            // Headers are sent only with POST; a GET request leaves them out.
            if (formData.Count > 0)
            {
                www = new WWW(url, Encoding.UTF8.GetBytes(GetFormData()), headers);
            }
            else
            {
                www = new WWW(url);
            }
            if (debugMode)
            {
                Logger.Log("[NetworkClient] request: " + url + " " + GetFormData());
            }

            DateTime startTime = DateTime.Now;
            // Timeout is checked once per engine frame, so the request can run up to one frame
            // past it. With Timeout 10 and 10 ms frames, for example, disposal happens shortly
            // after 10 s.
            while (!www.isDone)
            {
                if ((DateTime.Now - startTime).TotalSeconds > Timeout)
                {
                    // After Dispose the coroutine ends here, so neither OnFail nor OnDone runs for
                    // this request.
                    www.Dispose();
                    if (OnDisposed != null)
                    {
                        OnDisposed();
                    }
                    yield break;
                }
                yield return null;
            }

            if (debugMode)
            {
                Logger.Log("[NetworkClient] response: " + www.text + " error: " + www.error);
            }
            // A non-empty error takes precedence even when text was received; with the WWW used
            // here, a non-2xx reply goes to OnFail rather than OnDone.
            if (!String.IsNullOrEmpty(www.error))
            {
                if (OnFail != null)
                {
                    OnFail(www.error);
                }
            }
            else if (OnDone != null)
            {
                OnDone(www);
            }
        }
    }
}
