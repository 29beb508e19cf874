using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace XHttp
{
    public class RequestState
    {
        public List<byte> bytes = new List<byte>();
        public int status;
        public object userData;
        public WWW wwwResponse;
    }

    /// <summary>
    /// GET requests over WWW, each waited for in a coroutine, so every answer comes on a later frame.
    /// onProgress gets the bytes since the last call, the bytes so far and the length the server
    /// gave (0 when it gave none).
    /// </summary>
    public class HttpRequestManager : PersistentSingleton<HttpRequestManager>
    {
        public void Get(string url, Action<RequestState> onSuccess, Action<RequestState> onError,
                        Action<RequestState, long, long, long> onProgress, object userData)
        {
            StartCoroutine(request(url, onSuccess, onError, onProgress, userData));
        }

        private IEnumerator request(string url, Action<RequestState> onSuccess, Action<RequestState> onError,
                                    Action<RequestState, long, long, long> onProgress, object userData)
        {
            RequestState state = new RequestState();
            state.userData = userData;
            state.wwwResponse = new WWW(url);
            long last = 0;
            do
            {
                yield return null;
                string length;
                if (onProgress != null && state.wwwResponse.responseHeaders.TryGetValue("CONTENT-LENGTH", out length))
                {
                    long now = state.wwwResponse.bytesDownloaded;
                    onProgress(state, now - last, now, long.Parse(length));
                    last = now;
                }
            } while (!state.wwwResponse.isDone);

            string status;
            if (state.wwwResponse.responseHeaders.TryGetValue("STATUS", out status))
                state.status = int.Parse(status.Split(' ')[1]);
            if (state.wwwResponse.error == null)
            {
                state.bytes.AddRange(state.wwwResponse.bytes);
                onSuccess(state);
            }
            else if (onError != null)
            {
                onError(state);
            }
        }
    }
}
