// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: a GET whose result reaches its download handler at a later frame.
using System;
using System.Threading;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        private AsyncOperation operation;
        private CancellationTokenSource cancel;

        public UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() }; }

        public string url { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }

        /// <summary>A transport failure or abort, as Unity's isError; an HTTP status is no error (see responseCode).</summary>
        public bool isError { get { return error != null; } }

        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get { return isDone ? 1f : 0f; } }

        /// <summary>Starts the request; a download handler that holds the content already (a cached bundle) answers without it.</summary>
        public AsyncOperation Send()
        {
            operation = new AsyncOperation();
            var cached = downloadHandler == null ? null : downloadHandler.Cached();
            if (cached != null) EngineLoop.Post(() => Complete(200, cached, null));
            else cancel = Web.Fetch(url, null, null, timeout, Complete);
            return operation;
        }

        private void Complete(long status, byte[] data, string failure)
        {
            if (isDone) return;
            responseCode = status;
            error = failure;
            if (failure == null && downloadHandler != null) downloadHandler.Receive(data);
            isDone = true;
            operation.Finish();
        }

        public void Abort()
        {
            if (operation == null || isDone) return;
            if (cancel != null) cancel.Cancel();
            error = "Request aborted";
            isDone = true;
            operation.Finish();
        }

        public void Dispose() { Abort(); }
    }
}
