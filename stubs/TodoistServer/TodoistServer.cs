// Stands in for the Todoist service: on 127.0.0.1 serves a JSON data file's "projects", "items" and
// "labels" at /projects, /items, /labels to one bearer token; any other token gets 401.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Todoist.Server
{
    public class TodoistServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly string _token;

        public TodoistServer(int port, string token, string dataPath)
        {
            _token = token;
            _data = JObject.Parse(File.ReadAllText(dataPath));
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var response = context.Response;
                var list = _data[context.Request.Url.AbsolutePath.Trim('/')];
                response.StatusCode = context.Request.Headers["Authorization"] != "Bearer " + _token ? 401 : list == null ? 404 : 200;
                if (response.StatusCode == 200)
                {
                    var body = Encoding.UTF8.GetBytes(list.ToString());
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // Arguments [port] [token], else TODOIST_PORT and TODOIST_TOKEN, else 8090 and test-token.
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TODOIST_PORT") ?? "8090";
            var token = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("TODOIST_TOKEN") ?? "test-token";
            new TodoistServer(int.Parse(port), token, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "todoist-data.json"));
            Console.WriteLine("Todoist stand-in at http://127.0.0.1:" + port + "/; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
