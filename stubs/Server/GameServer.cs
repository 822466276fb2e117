// Stand-in for the game server and its content server (CDN): one HttpListener on 127.0.0.1 that answers
// the client's JSON calls (POST) from the in-memory GameState and serves the manifest and blank art (GET).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Quatatia.Server
{
    /// <summary>
    /// POST, any path: one call {"id":..,"service":..,"method":..,"params":[..]}, answered by
    /// {"id":..,"result":..} or {"id":..,"error":{"code":..,"message":..}}.
    /// GET /assets/Manifests/manifest_all.xml: the manifest; any other GET under /assets/: a blank
    /// placeholder file; GET /crosspromo/: the promoted games. Each call and each GET is written to the console as one line.
    /// </summary>
    public class GameServer
    {
        public const int DefaultPort = 8642;
        public const string PortVariable = "QUATATIA_SERVER_PORT";
        public const string ManifestPath = "/assets/Manifests/manifest_all.xml";

        // A 1x1 transparent PNG, served for every image the content server is asked for.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private Thread _thread;

        public GameServer(int port, string dataFile)
        {
            Port = port;
            BaseUrl = "http://127.0.0.1:" + port;
            State = new GameState(JsonNode.Parse(File.ReadAllText(dataFile)).AsObject(), BaseUrl);
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public int Port { get; private set; }

        /// <summary>
        /// The server's own address without a trailing slash; also the content host it names.
        /// </summary>
        public string BaseUrl { get; private set; }

        public GameState State { get; private set; }

        /// <summary>
        /// The port from "--port N" (or a lone number) in args, else from QUATATIA_SERVER_PORT,
        /// else 8642.
        /// </summary>
        public static int ReadPort(string[] args)
        {
            int port;
            for (int i = 0; args != null && i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port))
                {
                    return port;
                }
                if (int.TryParse(args[i], out port))
                {
                    return port;
                }
            }
            if (int.TryParse(Environment.GetEnvironmentVariable(PortVariable), out port))
            {
                return port;
            }
            return DefaultPort;
        }

        /// <summary>
        /// data.json next to the server's assembly (the build copies it there).
        /// </summary>
        public static string DefaultDataFile
        {
            get { return Path.Combine(AppContext.BaseDirectory, "data.json"); }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
            if (_thread != null)
            {
                _thread.Join(2000);
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                if (context.Request.HttpMethod == "POST")
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    string answer;
                    lock (_lock)
                    {
                        answer = Answer(body);
                    }
                    Send(context, 200, "application/json", Encoding.UTF8.GetBytes(answer));
                }
                else if (context.Request.HttpMethod == "GET")
                {
                    Serve(context, context.Request.Url.AbsolutePath);
                }
                else
                {
                    Send(context, 405, "text/plain", Encoding.UTF8.GetBytes("method not allowed"));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[GameServer] " + e);
                try
                {
                    Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// One call in, one answer out; an unreadable call is answered with error code 400.
        /// </summary>
        public string Answer(string body)
        {
            JsonNode id = null;
            var answer = new JsonObject();
            try
            {
                JsonObject call = JsonNode.Parse(body).AsObject();
                id = call["id"] != null ? call["id"].DeepClone() : null;
                string service = (string)call["service"];
                string method = (string)call["method"];
                JsonArray args = call["params"] as JsonArray ?? new JsonArray();
                Console.WriteLine("[GameServer] " + service + "." + method);
                JsonNode result = State.Call(service, method, args);
                answer["id"] = id;
                answer["result"] = result;
            }
            catch (RpcException e)
            {
                answer["id"] = id;
                answer["error"] = new JsonObject { ["code"] = e.Code, ["message"] = e.Message };
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException)
            {
                answer["id"] = id;
                answer["error"] = new JsonObject { ["code"] = 400, ["message"] = "bad call: " + e.Message };
            }
            return answer.ToJsonString();
        }

        private void Serve(HttpListenerContext context, string path)
        {
            Console.WriteLine("[GameServer] GET " + path);
            if (path == ManifestPath)
            {
                string manifest;
                lock (_lock)
                {
                    manifest = Manifest.Write(State.Data);
                }
                Send(context, 200, "text/xml", Encoding.UTF8.GetBytes(manifest));
            }
            else if (path.StartsWith("/assets/", StringComparison.Ordinal))
            {
                string extension = Path.GetExtension(path).ToLowerInvariant();
                bool image = extension == ".png" || extension == ".jpg" || extension == ".jpeg";
                Send(context, 200, image ? "image/png" : "application/octet-stream", image ? BlankPng : new byte[0]);
            }
            else if (path == "/crosspromo/")
            {
                // The cross promotion's ad server: the games it promotes.
                Send(context, 200, "application/json", Encoding.UTF8.GetBytes(State.Data["crosspromo"].ToJsonString()));
            }
            else
            {
                Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
        }

        private static void Send(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }
    }
}
