// بديل خادم الـ VPN على 127.0.0.1
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace VPNClientApp.Stubs
{
    public class VpnServer
    {
        private readonly HttpListener listener = new HttpListener();
        public string Version, ReleaseNotes, InstallerPath, DownloadUrl;
        public int Logouts;

        public VpnServer(int port) => listener.Prefixes.Add($"http://127.0.0.1:{port}/");

        public static void Main(string[] args)
        {
            new VpnServer(int.Parse(args[0])) { Version = args[1], ReleaseNotes = args[2], InstallerPath = args[3] }.Start();
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                    try { Answer(listener.GetContext()); } catch { }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
            byte[] body = null;
            if (request == "GET /updates/version.json")
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { version = Version, release_notes = ReleaseNotes, download_url = DownloadUrl ?? $"http://{context.Request.UserHostName}/setup.exe" }));
            else if (request == "GET /setup.exe" && File.Exists(InstallerPath))
                body = File.ReadAllBytes(InstallerPath);
            else if (request == "POST /api/logout")
            {
                Logouts++;
                Console.WriteLine("تسجيل خروج");
                body = new byte[0];
            }
            if (body == null) context.Response.StatusCode = 404;
            else context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
