// Stand-in for the game's own server (which cannot be had): the HTTP side.
// One POST endpoint (any path) takes the form field "commands" = {"cmd":…,"params":{…}} as
// MNNetwork.Protocol_Send builds it and answers "[{envelope}]": MNNetwork.CallBack_Result cuts one
// character from each end before parsing. Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        private HttpListener _listener;
        private Thread _thread;
        private readonly Game _game;

        /// <summary>The URL the client posts to (NetworkEntityData.DevServerURL), set by Start.</summary>
        public string Url { get; private set; }
        /// <summary>The game state, for tests that look at an account.</summary>
        public Game Game { get { return _game; } }

        private int _requestCount;
        /// <summary>How many requests have reached the server, for tests that look for none.</summary>
        public int RequestCount { get { return Volatile.Read(ref _requestCount); } }

        /// <param name="dataDir">Folder of the spec data files; default: "data" beside the program.</param>
        /// <param name="seed">Seed of the box and mission draws (Game's random); 0: a new one each run.</param>
        public Server(string dataDir = null, int seed = 0)
        {
            if (dataDir == null)
                dataDir = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "data");
            _game = new Game(new Specs(dataDir), seed);
        }

        /// <summary>
        /// Starts listening on 127.0.0.1. Port 0 picks a free port. Returns the URL to post to.
        /// </summary>
        public string Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Url = "http://127.0.0.1:" + port + "/api.php";
            _thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
            return Url;
        }

        public void Stop()
        {
            if (_listener == null) return;
            HttpListener l = _listener;
            _listener = null;
            try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
            if (_thread != null && _thread != Thread.CurrentThread) _thread.Join(2000);
            _thread = null;
        }

        private void Loop()
        {
            HttpListener l = _listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            string body;
            int status = 200;
            Interlocked.Increment(ref _requestCount);
            try
            {
                if (ctx.Request.HttpMethod != "POST")
                {
                    status = 405;
                    body = "POST only";
                }
                else
                {
                    string raw;
                    using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                        raw = r.ReadToEnd();
                    string commands = FormField(raw, "commands");
                    if (commands == null)
                    {
                        status = 400;
                        body = "missing form field 'commands'";
                    }
                    else
                    {
                        body = Handle(commands);
                    }
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = e.GetType().Name + ": " + e.Message;
                Console.Error.WriteLine(e);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Answers one "commands" value in the wire form: the reply object wrapped in [ ].
        /// </summary>
        public string Handle(string commands)
        {
            JObject packet = JObject.Parse(commands);
            string cmd = (string)packet["cmd"];
            JObject prms = packet["params"] as JObject ?? new JObject();
            JObject reply = _game.Handle(cmd, prms);
            return "[" + reply.ToString(Formatting.None) + "]";
        }

        /// <summary>Reads a field from a url-encoded form body (as the BestHTTP stand-in sends it).</summary>
        internal static string FormField(string raw, string name)
        {
            foreach (string pair in raw.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                if (Uri.UnescapeDataString(key.Replace('+', ' ')) != name) continue;
                return eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }
    }
}
