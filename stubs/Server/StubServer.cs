// Stand-in for every server the app talks to, on 127.0.0.1: the vendor's config, code, account,
// media cloud and device servers, and the IPTV panels. This part starts and stops it, loads the data
// files, keeps the state clients change, and sends each request to its handler.
//
// Routes (BASE = http://127.0.0.1:PORT; PANEL = BASE for the main panel, BASE/panel/NAME for the others):
//   BASE/config/gp/v1.json, BASE/config/rb/v1.json      the app's config (EndPointDataParse)
//   BASE/code/CODE                                      reseller code settings, base64 x4, or "App not found"
//   BASE/ip, BASE/avatars, BASE/img/..., BASE/legal/..., BASE/download
//   BASE/api/register|login|forgot-password|change-password|delete-account|add-playlists|get-playlists|delete-playlist
//   BASE/cloud/register|login, BASE/cloud/profiles[/delete|/rename|/ID/change_profile_image|/ID/change_pin]
//   BASE/device/verifyDevice|playlist|mackey, BASE/portal/devices
//   PANEL/player_api.php, PANEL/get.php, PANEL/live|movie|series/USER/PASS/ID.EXT,
//   PANEL/timeshift/USER/PASS/MINUTES/yyyy-MM-dd:HH-mm/ID.EXT, PANEL/play/b2c/v1/...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Server
{
    public partial class StubServer
    {
        private readonly string dataDir;
        private HttpListener listener;
        private CancellationTokenSource stopping;
        private readonly List<string> requestLog = new List<string>();

        /// <summary>Guards the state below; handlers run on several threads.</summary>
        public readonly object Gate = new object();

        /// <summary>e.g. "http://127.0.0.1:5123" (no trailing slash).</summary>
        public string BaseUrl { get; private set; }

        /// <summary>The config JSON the app fetches first (ScreenManager's ENDPOINT_URL).</summary>
        public string ConfigUrl
        {
            get { return BaseUrl + "/config/gp/v1.json"; }
        }

        public int Port { get; private set; }

        /// <summary>Expiry and creation dates in the data count from here.</summary>
        public DateTimeOffset StartedAt { get; private set; }

        /// <summary>The config, reseller codes, profile images and the pages the config links to (data/app.json).</summary>
        public AppData App { get; private set; }

        /// <summary>Vendor accounts with their cloud playlists, media cloud users with their profiles, and the
        /// device portal: playlists, activation codes, devices (data/accounts.json).</summary>
        public AccountData Accounts { get; private set; }

        /// <summary>The IPTV panels, their accounts and the catalogue (data/panels.json).</summary>
        public PanelData Panels { get; private set; }

        /// <summary>Emails that asked for a password reset, in order.</summary>
        public readonly List<string> PasswordResetRequests = new List<string>();

        public StubServer(string dataDir = null)
        {
            this.dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
        }

        /// <summary>Every request so far, as "METHOD /path?query".</summary>
        public string[] RequestLog
        {
            get
            {
                lock (requestLog)
                {
                    return requestLog.ToArray();
                }
            }
        }

        /// <summary>Loads the data files and serves on 127.0.0.1; port 0 picks a free port.</summary>
        public void Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }

            Port = port;
            BaseUrl = "http://127.0.0.1:" + port;
            StartedAt = DateTimeOffset.UtcNow;
            App = Load<AppData>("app.json");
            Accounts = Load<AccountData>("accounts.json");
            Panels = Load<PanelData>("panels.json");

            stopping = new CancellationTokenSource();
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            stopping.Cancel();
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            listener = null;
        }

        /// <summary>What a provider does on the portal: adds (or changes) a device with its key and playlists.</summary>
        public Device LinkDevice(string macId, string macKey, params string[] playlistIds)
        {
            lock (Gate)
            {
                Device device = Accounts.devices.Find(d => d.mac_id == macId);
                if (device == null)
                {
                    device = new Device { mac_id = macId };
                    Accounts.devices.Add(device);
                }
                device.mac_key = macKey;
                device.playlists = playlistIds.ToList();
                return device;
            }
        }

        /// <summary>Reads a data file, with "{base}" replaced by the base URL.</summary>
        private T Load<T>(string fileName)
        {
            string text = File.ReadAllText(Path.Combine(dataDir, fileName)).Replace("{base}", BaseUrl);
            return JsonConvert.DeserializeObject<T>(text);
        }

        private async Task Listen()
        {
            HttpListener current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                Exchange ex = new Exchange(context);
                lock (requestLog)
                {
                    requestLog.Add(ex.method + " " + context.Request.Url.PathAndQuery);
                }
                if (!await Route(ex))
                {
                    ex.Message(404, "Not Found");
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException || e is OperationCanceledException)
            {
                // The client went away, or the server is stopping.
            }
            catch (Exception e)
            {
                try
                {
                    context.Response.StatusCode = 500;
                    byte[] data = Encoding.UTF8.GetBytes("Server Error: " + e.Message);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.OutputStream.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private async Task<bool> Route(Exchange ex)
        {
            string path = ex.path;

            foreach (Panel panel in Panels.panels.Where(p => !string.IsNullOrEmpty(p.path)).OrderByDescending(p => p.path.Length))
            {
                if (path == panel.path || path.StartsWith(panel.path + "/"))
                {
                    return await HandlePanel(ex, panel, path.Substring(panel.path.Length));
                }
            }

            if (path.StartsWith("/config/"))
            {
                return HandleConfig(ex);
            }
            if (path.StartsWith("/code/"))
            {
                return HandleCode(ex);
            }
            if (path == "/ip")
            {
                return HandleIp(ex);
            }
            if (path == "/avatars")
            {
                return HandleAvatars(ex);
            }
            if (path.StartsWith("/img/"))
            {
                return HandleImage(ex);
            }
            if (path.StartsWith("/api/"))
            {
                return HandleVendor(ex);
            }
            if (path.StartsWith("/cloud/"))
            {
                return HandleMediaCloud(ex);
            }
            if (path.StartsWith("/device/"))
            {
                return HandleDevice(ex);
            }
            if (path.StartsWith("/portal/"))
            {
                return HandlePortal(ex);
            }

            if (HandlePage(ex))
            {
                return true;
            }

            Panel root = Panels.panels.Find(p => string.IsNullOrEmpty(p.path));
            return root != null && await HandlePanel(ex, root, path);
        }

        #region Helpers

        internal static long Unix(DateTimeOffset time)
        {
            return time.ToUnixTimeSeconds();
        }

        internal static long NowUnix()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>Hex HMAC-SHA256 of the text with the data's secret.</summary>
        internal string Sign(string text)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Accounts.settings.secret ?? "")))
            {
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
            }
        }

        internal static string Base64Url(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        internal static string FromBase64Url(string text)
        {
            string s = text.Replace('-', '+').Replace('_', '/');
            s = s.PadRight(s.Length + (4 - s.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>A signed token "payload.signature" carrying the given text.</summary>
        internal string MakeToken(string kind, string payload)
        {
            string body = Base64Url(payload);
            return body + "." + Sign(kind + ":" + body);
        }

        /// <summary>The text inside a token made by MakeToken, or null when it is not one of ours.</summary>
        internal string ReadToken(string kind, string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            int dot = token.LastIndexOf('.');
            if (dot <= 0)
            {
                return null;
            }
            string body = token.Substring(0, dot);
            if (token.Substring(dot + 1) != Sign(kind + ":" + body))
            {
                return null;
            }
            try
            {
                return FromBase64Url(body);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        internal static string Slug(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text.ToLowerInvariant())
            {
                sb.Append(char.IsLetterOrDigit(c) ? c : '-');
            }
            return sb.ToString().Trim('-');
        }

        #endregion
    }
}
