// Stand-in for BestHTTP's HTTPRequest / HTTPResponse (the HTTP client plugin MNNetwork sends all
// server traffic through): a real HTTP POST of the form fields with HttpClient. The finished
// callback runs on the frame loop (main thread), never on a worker thread. On a failed request the
// callback gets a null response and the request's State and Exception tell why, as in BestHTTP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using StandInSupport;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Post
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            State = HTTPRequestStates.Initial;
        }

        /// <summary>Adds a form field; the fields go in the body, url-encoded.</summary>
        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public HTTPRequest Send()
        {
            FrameQueue.EnsureRunner();
            State = HTTPRequestStates.Processing;
            FrameQueue.BeginOutside();
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, Uri);
            message.Content = new FormUrlEncodedContent(_fields);
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                Exception error = null;
                try
                {
                    using (HttpResponseMessage answer = await _client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    message.Dispose();
                }
                FrameQueue.Post(() => Finish(response, error));
            });
            return this;
        }

        private void Finish(HTTPResponse response, Exception error)
        {
            FrameQueue.EndOutside();
            Response = response;
            Exception = error;
            State = error == null ? HTTPRequestStates.Finished : HTTPRequestStates.Error;
            if (Callback != null) Callback(this, response);
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }

        /// <summary>True for a 2xx status.</summary>
        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        /// <summary>The body decoded as UTF-8.</summary>
        public string DataAsText
        {
            get { return Data == null ? null : System.Text.Encoding.UTF8.GetString(Data); }
        }

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }
    }
}
