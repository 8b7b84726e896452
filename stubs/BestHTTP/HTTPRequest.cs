// Stand-in for BestHTTP's HTTPRequest/HTTPResponse: a GET sent through the web requests' transport, its callback run on the main loop.
using System;
using System.Net;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>response is null when the request failed (no connection, timeout).</summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send()
        {
            UnityEngine.Networking.Web.Fetch(uri.AbsoluteUri, null, null, 60, (status, data, error) =>
            {
                if (error != null)
                {
                    Debug.LogWarning(string.Format("HTTPRequest {0} failed: {1}", uri, error));
                    callback(this, null);
                    return;
                }
                // Message here is the HttpStatusCode enum name, so 404 gives "NotFound". BestHTTP
                // instead gives the reason text from the server's status line.
                callback(this, new HTTPResponse((int)status, ((HttpStatusCode)status).ToString(), data));
            });
            return this;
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
