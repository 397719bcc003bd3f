// Stands in for the order service's API that the program calls at its API address setting.
// It keeps one store in memory, loaded at start from store.json beside it, and serves files/.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ApiServer
{
    public static class Program
    {
        private static JsonObject store;
        private static string filesFolder;

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:5000/";
            store = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.json")), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).AsObject();
            filesFolder = Path.Combine(AppContext.BaseDirectory, "files");

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string method = context.Request.HttpMethod;
                string path = context.Request.Url.AbsolutePath.Trim('/');
                string line;
                try
                {
                    line = Handle(context, method, path);
                }
                catch (Exception)
                {
                    // A body that is not JSON, or not the JSON the request takes.
                    line = Reply(context, 400, "요청 본문을 읽을 수 없습니다.");
                }
                Console.WriteLine(method + " /" + path + " " + line);
            }
        }

        /// <summary>Answers one request and returns what it did, for the log line.</summary>
        private static string Handle(HttpListenerContext context, string method, string path)
        {
            string[] parts = path.Split('/');
            JsonArray devices = store["devices"].AsArray();

            if (method == "GET" && path == "preference")
            {
                JsonObject data = store.DeepClone().AsObject();
                data.Remove("printerCount");
                Send(context, 200, new JsonObject { ["result"] = Result(1, "성공"), ["data"] = data });
                return "-> " + store["storeName"];
            }
            if (parts.Length == 2 && parts[0] == "devices" && method == "PUT")
            {
                string name = (string)ReadBody(context)?["name"];
                if (name == null)
                {
                    return Reply(context, 400, "기기 이름이 없습니다.");
                }
                JsonNode device = devices.FirstOrDefault(d => (string)d["ID"] == parts[1]);
                if (device == null)
                {
                    devices.Add(new JsonObject { ["ID"] = parts[1], ["name"] = name, ["lastLoginDate"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                    return Reply(context, 200, "added " + parts[1] + " as " + name);
                }
                string oldName = (string)device["name"];
                device["name"] = name;
                return Reply(context, 200, "renamed " + parts[1] + " from " + oldName + " to " + name);
            }
            if (parts.Length == 2 && parts[0] == "devices" && method == "DELETE")
            {
                JsonNode device = devices.FirstOrDefault(d => (string)d["ID"] == parts[1]);
                if (device == null)
                {
                    return Reply(context, 404, "등록되지 않은 기기입니다.");
                }
                devices.Remove(device);
                return Reply(context, 200, "removed " + parts[1]);
            }
            if (method == "POST" && path == "printers")
            {
                JsonNode count = ReadBody(context)?["count"];
                if (count == null || count.GetValueKind() != JsonValueKind.Number)
                {
                    return Reply(context, 400, "프린터 수가 없습니다.");
                }
                string before = store["printerCount"].ToJsonString();
                store["printerCount"] = count.GetValue<int>();
                return Reply(context, 200, "printers " + before + " -> " + store["printerCount"]);
            }
            if (method == "GET" && parts.Length == 2 && parts[0] == "files")
            {
                string file = Path.Combine(filesFolder, Path.GetFileName(parts[1]));
                if (!File.Exists(file))
                {
                    return Reply(context, 404, "파일이 없습니다.");
                }
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.ContentType = file.EndsWith(".html") ? "text/html; charset=utf-8" : "application/octet-stream";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return "-> " + bytes.Length + " bytes";
            }
            return Reply(context, 404, "지원하지 않는 요청입니다.");
        }

        private static JsonNode ReadBody(HttpListenerContext context)
        {
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return JsonNode.Parse(reader.ReadToEnd());
            }
        }

        private static JsonObject Result(int code, string message)
        {
            return new JsonObject { ["code"] = code, ["message"] = message };
        }

        /// <summary>Sends a result alone: code 1 on success, 0 with the message on an error.</summary>
        private static string Reply(HttpListenerContext context, int status, string message)
        {
            Send(context, status, new JsonObject { ["result"] = status == 200 ? Result(1, "성공") : Result(0, message) });
            return message;
        }

        private static void Send(HttpListenerContext context, int status, JsonObject body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
