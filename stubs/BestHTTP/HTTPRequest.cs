// Stand-in for BestHTTP's HTTPRequest/HTTPResponse: a GET sent through HttpClient, its callback run on the main loop.
using System;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>response is null when the request failed (no connection, timeout).</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send()
        {
            Fetch();
            return this;
        }

        async void Fetch()
        {
            HTTPResponse response = null;
            Exception error = null;
            try
            {
                using (HttpResponseMessage message = await client.GetAsync(uri).ConfigureAwait(false))
                {
                    byte[] data = await message.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    response = new HTTPResponse((int)message.StatusCode, message.ReasonPhrase, data);
                }
            }
            catch (Exception e)
            {
                error = e;
            }
            EngineLoop.Post(() =>
            {
                if (error != null)
                {
                    Debug.LogWarning(string.Format("HTTPRequest {0} failed: {1}", uri, error.Message));
                }
                callback(this, response);
            });
        }
    }

    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public byte[] Data { get; private set; }
    }
}
