// Stand-in for BestHTTP's HTTPRequest / HTTPResponse (the HTTP client plugin MNNetwork sends all
// server traffic through): a real HTTP POST of the form fields with HttpClient. The finished
// callback runs on the frame loop (main thread), never on a worker thread; on a failed request it
// gets a null response. A reply that comes after the world was reset is dropped.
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

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public Uri Uri { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            Callback = callback;
        }

        /// <summary>Adds a form field; the fields go in the body, url-encoded.</summary>
        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public HTTPRequest Send()
        {
            int ticket = FrameQueue.BeginOutside();
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, Uri);
            message.Content = new FormUrlEncodedContent(_fields);
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (HttpResponseMessage answer = await _client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse(data);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("[BestHTTP stand-in] " + Uri + ": " + e.Message);
                }
                finally
                {
                    message.Dispose();
                }
                FrameQueue.Post(() =>
                {
                    if (FrameQueue.EndOutside(ticket) && Callback != null) Callback(this, response);
                });
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        public byte[] Data { get; private set; }

        /// <summary>The body decoded as UTF-8.</summary>
        public string DataAsText
        {
            get { return Data == null ? null : System.Text.Encoding.UTF8.GetString(Data); }
        }

        internal HTTPResponse(byte[] data)
        {
            Data = data;
        }
    }
}
