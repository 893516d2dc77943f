using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Starts the program with the README's scripts (scripts/start.sh) once for the web tests and stops it after them.</summary>
    public class HostFixture : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        public static readonly Dictionary<string, string> Settings = File.ReadAllLines(Path.Combine(Root, "scripts", "settings.env"))
            .Select(l => Regex.Match(l, @"^(\w+)=\$\{\w+:-(.*)\}$")).Where(m => m.Success)
            .ToDictionary(m => m.Groups[1].Value, m => Environment.GetEnvironmentVariable(m.Groups[1].Value) ?? m.Groups[2].Value);
        public readonly string BaseUrl = "http://127.0.0.1:" + Settings["MPPA_HTTP_PORT"] + "/";

        /// <summary>The run folder of the started program, where the stand-ins keep what they were told.</summary>
        public static readonly string RunDir = Environment.GetEnvironmentVariable("MPPA_RUN_DIR") ?? Path.Combine(Root, ".run");
        private readonly bool _started;

        /// <summary>A program that was already running is used as it is and left running.</summary>
        public HostFixture() { _started = !Script("start.sh").Contains("already running"); }

        public void Dispose() { if (_started) Script("stop.sh"); }

        static string Script(string name)
        {
            var p = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "scripts", name)) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Root });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(name + " failed: " + output);
            return output;
        }

        /// <summary>A client for one signed-in (or anonymous, cookie null) caller.</summary>
        public HttpClient Client(string cookie = null)
        {
            var client = new HttpClient(new HttpClientHandler { UseCookies = false }) { BaseAddress = new Uri(BaseUrl) };
            if (cookie != null) client.DefaultRequestHeaders.Add("Cookie", "ASP_COOKIE=" + cookie);
            return client;
        }

        public HttpResponseMessage LogInResponse(string user, string password, bool website = true, string cookie = null)
        {
            var body = new JObject { ["Username"] = user, ["Password"] = password, ["ComesFromWebsite"] = website };
            return Client(cookie).PostAsync("api/controllers/v2/account/LogIn", new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
        }

        /// <summary>Signs in and returns the ASP_COOKIE value.</summary>
        public string LogIn(string user = null, string password = null, bool website = true)
        {
            var response = LogInResponse(user ?? Settings["MPPA_ADMIN_USER"], password ?? Settings["MPPA_ADMIN_PASSWORD"], website);
            var cookie = response.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP_COOKIE="));
            return cookie.Substring("ASP_COOKIE=".Length).Split(';')[0];
        }
    }

    [CollectionDefinition("Web")]
    public class WebCollection : ICollectionFixture<HostFixture> { }
}
