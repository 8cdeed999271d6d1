// Stand-in for the IPTV panels (Xtream Codes): player_api.php with every action the app asks for,
// get.php (the M3U list), and the stream URLs /live/, /movie/, /series/ and /timeshift/, each checked
// against the panel's accounts. A panel marked down answers 503 to everything.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        private readonly ConcurrentDictionary<string, int> activeStreams = new ConcurrentDictionary<string, int>();

        /// <summary>Streams an account is being sent now (user_info.active_cons).</summary>
        public int ActiveStreams(string username)
        {
            return activeStreams.TryGetValue(username, out int n) ? n : 0;
        }

        private async Task<bool> HandlePanel(Exchange ex, Panel panel, string sub)
        {
            if (panel.status == "down")
            {
                ex.Text(503, "Service Unavailable");
                return true;
            }
            if (sub == "/player_api.php")
            {
                lock (Gate)
                {
                    XtreamApi(ex, panel);
                }
                return true;
            }
            if (sub == "/get.php")
            {
                lock (Gate)
                {
                    M3uList(ex, panel);
                }
                return true;
            }
            if (sub.StartsWith("/play/b2c/v1/"))
            {
                return await OneStreamApi(ex, panel, sub.Substring("/play/b2c/v1/".Length));
            }
            string[] parts = sub.Trim('/').Split('/');
            if ((parts.Length == 4 && (parts[0] == "live" || parts[0] == "movie" || parts[0] == "series")) ||
                (parts.Length == 6 && parts[0] == "timeshift"))
            {
                return await XtreamStream(ex, panel, parts);
            }
            return false;
        }

        #region Accounts

        public IptvAccount FindIptvAccount(Panel panel, string username, string password)
        {
            if (string.IsNullOrEmpty(username) || password == null)
            {
                return null;
            }
            return Panels.iptv_accounts.Find(a => a.username == username && a.password == password &&
                (a.panels == null || a.panels.Contains(panel.name)));
        }

        private DateTimeOffset ExpiresAt(IptvAccount a)
        {
            return StartedAt.AddDays(a.expires_in_days);
        }

        /// <summary>The status a panel shows: the account's, or "Expired" once its date has passed.</summary>
        public string IptvStatus(IptvAccount a)
        {
            if (a.status == "Active" && ExpiresAt(a) < DateTimeOffset.UtcNow)
            {
                return "Expired";
            }
            return a.status;
        }

        private bool IptvActive(IptvAccount a)
        {
            return IptvStatus(a) == "Active";
        }

        #endregion

        #region player_api.php

        private void XtreamApi(Exchange ex, Panel panel)
        {
            IptvAccount account = FindIptvAccount(panel, ex.Param("username"), ex.Param("password"));
            if (account == null)
            {
                ex.Json(200, new JObject { ["user_info"] = new JObject { ["auth"] = 0 } });
                return;
            }

            string action = ex.Param("action");
            if (string.IsNullOrEmpty(action))
            {
                ex.Json(200, LoginInfo(account, panel));
                return;
            }
            if (!IptvActive(account))
            {
                ex.Json(200, new JArray());
                return;
            }

            string category = ex.Param("category_id");
            switch (action)
            {
                case "get_live_categories":
                    ex.Json(200, CategoriesJson(Panels.live_categories));
                    break;
                case "get_vod_categories":
                    ex.Json(200, CategoriesJson(Panels.vod_categories));
                    break;
                case "get_series_categories":
                    ex.Json(200, CategoriesJson(Panels.series_categories));
                    break;
                case "get_live_streams":
                    ex.Json(200, ChannelsJson(category, null));
                    break;
                case "get_vod_streams":
                    ex.Json(200, MoviesJson(category, null));
                    break;
                case "get_series":
                    ex.Json(200, SeriesJson(category, false));
                    break;
                case "get_vod_info":
                    ex.Json(200, VodInfoJson(ex.Param("vod_id")));
                    break;
                case "get_series_info":
                    ex.Json(200, SeriesDetailJson(ex.Param("series_id"), null));
                    break;
                case "get_short_epg":
                    ex.Json(200, ShortEpgJson(ex.Param("stream_id"), ex.Param("limit")));
                    break;
                case "get_simple_data_table":
                    ex.Json(200, EpgTableJson(ex.Param("stream_id")));
                    break;
                default:
                    ex.Json(200, LoginInfo(account, panel));
                    break;
            }
        }

        private JObject LoginInfo(IptvAccount a, Panel panel)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            return new JObject
            {
                ["user_info"] = new JObject
                {
                    ["username"] = a.username,
                    ["password"] = a.password,
                    ["message"] = "Welcome to " + (panel.title ?? panel.name),
                    ["auth"] = 1,
                    ["status"] = IptvStatus(a),
                    ["exp_date"] = Unix(ExpiresAt(a)).ToString(),
                    ["is_trial"] = a.is_trial ?? "0",
                    ["active_cons"] = ActiveStreams(a.username).ToString(),
                    ["created_at"] = Unix(StartedAt.AddDays(-a.created_days_ago)).ToString(),
                    ["max_connections"] = a.max_connections ?? "1",
                    ["allowed_output_formats"] = new JArray("m3u8", "ts")
                },
                ["server_info"] = new JObject
                {
                    ["url"] = "127.0.0.1",
                    ["port"] = Port.ToString(),
                    ["https_port"] = "",
                    ["server_protocol"] = "http",
                    ["rtmp_port"] = "",
                    ["timezone"] = "UTC",
                    ["timestamp_now"] = Unix(now),
                    ["time_now"] = now.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                }
            };
        }

        #endregion

        #region get.php

        /// <summary>The account's M3U list: live channels, movies and episodes, with tvg-id, tvg-name,
        /// tvg-logo and group-title in the m3u_plus form.</summary>
        private void M3uList(Exchange ex, Panel panel)
        {
            IptvAccount a = FindIptvAccount(panel, ex.Param("username"), ex.Param("password"));
            if (a == null)
            {
                ex.Text(401, "Unauthorized");
                return;
            }
            if (!IptvActive(a))
            {
                ex.Text(403, "Forbidden");
                return;
            }

            bool plus = ex.Param("type") != "m3u";
            string output = ex.Param("output") == "m3u8" || ex.Param("output") == "hls" ? "m3u8" : "ts";
            string root = BaseUrl + panel.path;
            string credentials = Uri.EscapeDataString(a.username) + "/" + Uri.EscapeDataString(a.password);

            StringBuilder m3u = new StringBuilder("#EXTM3U\n");
            void Entry(string tvgId, string name, string logo, string group, string url)
            {
                if (plus)
                {
                    m3u.Append("#EXTINF:-1 tvg-id=\"").Append(tvgId).Append("\" tvg-name=\"").Append(name)
                        .Append("\" tvg-logo=\"").Append(logo).Append("\" group-title=\"").Append(group).Append("\",").Append(name).Append('\n');
                }
                else
                {
                    m3u.Append("#EXTINF:-1,").Append(name).Append('\n');
                }
                m3u.Append(url).Append('\n');
            }
            string CategoryName(System.Collections.Generic.List<Category> list, string id)
            {
                return list.Find(c => c.category_id == id)?.category_name ?? "";
            }

            foreach (Channel c in Panels.channels)
            {
                Entry(c.epg_channel_id ?? "", c.name, ImageUrl("live", c.stream_id), CategoryName(Panels.live_categories, c.category_id),
                    root + "/live/" + credentials + "/" + c.stream_id + "." + output);
            }
            foreach (Movie m in Panels.movies)
            {
                Entry("", m.name, ImageUrl("movie", m.stream_id), CategoryName(Panels.vod_categories, m.category_id),
                    root + "/movie/" + credentials + "/" + m.stream_id + "." + m.container_extension);
            }
            foreach (Series s in Panels.series)
            {
                foreach (SeriesSeason season in s.seasons)
                {
                    for (int n = 1; n <= season.episodes.Count; n++)
                    {
                        long id = EpisodeId(s, season, n);
                        string name = s.name + " S" + season.season_number.ToString("00") + " E" + n.ToString("00");
                        Entry("", name, ImageUrl("series", s.series_id), CategoryName(Panels.series_categories, s.category_id),
                            root + "/series/" + credentials + "/" + id + "." + s.container_extension);
                    }
                }
            }
            ex.Text(200, m3u.ToString(), "audio/x-mpegurl; charset=utf-8");
        }

        #endregion

        #region Streams

        private static double LiveTone(long id)
        {
            return 300 + (id % 10) * 45;
        }

        private static double MovieTone(long id)
        {
            return 440 + (id % 7) * 30;
        }

        private static double EpisodeTone(long id)
        {
            return 500 + (id % 9) * 25;
        }

        /// <summary>/live|movie|series/USER/PASS/ID.EXT and /timeshift/USER/PASS/MINUTES/yyyy-MM-dd:HH-mm/ID.EXT.
        /// Like panels, which send stream requests on to a streaming server, any EXT but wav answers 302 to the
        /// same stream as ID.wav: VLC reads a ".m3u8" body as a playlist whatever it holds, HLS segments cannot
        /// carry WAV, and a ".ts" name makes VLC probe long for other formats first.</summary>
        private async Task<bool> XtreamStream(Exchange ex, Panel panel, string[] parts)
        {
            IptvAccount account;
            lock (Gate)
            {
                account = FindIptvAccount(panel, parts[1], parts[2]);
            }
            if (account == null)
            {
                ex.Text(401, "Unauthorized");
                return true;
            }
            if (!IptvActive(account))
            {
                ex.Text(403, "Forbidden");
                return true;
            }

            if (!parts[parts.Length - 1].EndsWith(".wav"))
            {
                ex.RedirectToExtension("wav");
                return true;
            }
            string id = Path.GetFileNameWithoutExtension(parts[parts.Length - 1]);
            if (parts[0] == "timeshift")
            {
                return await Timeshift(ex, account, parts[3], parts[4], id);
            }
            return await SendStream(ex, account, parts[0] == "movie" ? "vod" : parts[0], id);
        }

        /// <summary>Sends a channel (kind "live"), a movie ("vod") or an episode ("series"); 404 for an unknown id.</summary>
        private async Task<bool> SendStream(Exchange ex, IptvAccount account, string kind, string id)
        {
            Func<Task> send = null;
            lock (Gate)
            {
                if (kind == "live")
                {
                    Channel c = Panels.channels.Find(x => x.stream_id.ToString() == id);
                    if (c != null)
                    {
                        send = () => Media.SendLive(ex, LiveTone(c.stream_id), stopping.Token);
                    }
                }
                else if (kind == "vod")
                {
                    Movie m = Panels.movies.Find(x => x.stream_id.ToString() == id);
                    if (m != null)
                    {
                        send = () => Media.SendClip(ex, m.duration_secs, MovieTone(m.stream_id), false, stopping.Token);
                    }
                }
                else if (kind == "series")
                {
                    (Series s, SeriesSeason season, int n) = FindEpisode(id);
                    if (s != null)
                    {
                        send = () => Media.SendClip(ex, s.episode_secs, EpisodeTone(EpisodeId(s, season, n)), false, stopping.Token);
                    }
                }
            }
            if (send == null)
            {
                ex.Text(404, "Not Found");
                return true;
            }
            await Counted(account, send);
            return true;
        }

        private async Task Counted(IptvAccount account, Func<Task> send)
        {
            activeStreams.AddOrUpdate(account.username, 1, (_, n) => n + 1);
            try
            {
                await send();
            }
            finally
            {
                activeStreams.AddOrUpdate(account.username, 0, (_, n) => n - 1);
            }
        }

        /// <summary>A recorded programme: the channel must have catch-up and the start must lie in its archive.</summary>
        private async Task<bool> Timeshift(Exchange ex, IptvAccount account, string minutesText, string startText, string id)
        {
            Channel c;
            lock (Gate)
            {
                c = Panels.channels.Find(x => x.stream_id.ToString() == id);
            }
            if (c == null || c.tv_archive != 1 ||
                !int.TryParse(minutesText, out int minutes) || minutes <= 0 ||
                !DateTime.TryParseExact(startText, "yyyy-MM-dd:HH-mm", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime start))
            {
                ex.Text(404, "Not Found");
                return true;
            }
            long startUnix = Unix(new DateTimeOffset(start, TimeSpan.Zero));
            long now = NowUnix();
            if (startUnix >= now || startUnix < now - c.tv_archive_duration * 86400L - SlotSeconds(c))
            {
                ex.Text(404, "Not Found");
                return true;
            }
            long slot = startUnix / SlotSeconds(c);
            await Counted(account, () => Media.SendClip(ex, minutes * 60L, 250 + (slot % 8) * 50, true, stopping.Token));
            return true;
        }

        #endregion
    }
}
