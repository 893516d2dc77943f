// Stands in for the mobile push service that the Web API's NotificationSender posts to (the PushNotificationURL
// setting, e.g. http://127.0.0.1:8733/push). Listens on 127.0.0.1:<MPPA_PUSH_PORT, default 8733>. A POST of
// {"title", "body", "devices": [{"token", "os"}]} sends one push per device: each is appended to pushes.jsonl in
// MPPA_PUSH_DIR (default <temp>/mppa/push) as {"time","token","os","title","text"}, and the answer is
// {"ok":true,"sent":<count>}. A GET answers all pushes kept so far as a JSON array.
// Run until killed: mono stubs/PushService/bin/PushService.exe
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace PushService
{
    public static class Program
    {
        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_PUSH_PORT") ?? "8733");
            var folder = Environment.GetEnvironmentVariable("MPPA_PUSH_DIR") ?? Path.Combine(Path.GetTempPath(), "mppa", "push");
            var file = Path.Combine(folder, "pushes.jsonl");
            Directory.CreateDirectory(folder);
            var json = new JavaScriptSerializer();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("PushService on http://127.0.0.1:" + port + "/, pushes in " + file);
            while (true)
            {
                var context = listener.GetContext();
                string answer;
                try
                {
                    if (context.Request.HttpMethod == "GET")
                        answer = "[" + (File.Exists(file) ? string.Join(",", File.ReadAllLines(file)) : "") + "]";
                    else
                    {
                        var push = json.Deserialize<Dictionary<string, object>>(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                        var lines = new List<string>();
                        foreach (Dictionary<string, object> device in (IEnumerable)push["devices"])
                            lines.Add(json.Serialize(new { time = DateTime.UtcNow.ToString("o"), token = device["token"], os = device["os"], title = push["title"], text = push["body"] }));
                        File.AppendAllLines(file, lines);
                        answer = json.Serialize(new { ok = true, sent = lines.Count });
                    }
                    context.Response.StatusCode = 200;
                }
                catch (Exception e)
                {
                    answer = json.Serialize(new { ok = false, error = e.Message });
                    context.Response.StatusCode = 400;
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
