// Stand-in for the OneStream panel API (/play/b2c/v1/...): auth (a token for username + password),
// user-info, categories/TYPE, content/TYPE, short_epg/live, epg/live, info/vod, info/series, and the
// stream links its items carry (stream/TYPE/ID.EXT?token=...). TYPE is live, vod or series.
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        private async Task<bool> OneStreamApi(Exchange ex, Panel panel, string route)
        {
            string[] parts = route.Split('/');
            if (route == "auth")
            {
                lock (Gate)
                {
                    Post(ex, e => OneStreamAuth(e, panel));
                }
                return true;
            }

            string token = ex.Param("token") ?? ex.Header("token") ?? ex.BearerToken();
            IptvAccount account;
            lock (Gate)
            {
                account = OneStreamAccount(panel, token);
            }
            if (account == null)
            {
                ex.Json(401, new JObject { ["message"] = "Invalid or expired token" });
                return true;
            }
            if (!IptvActive(account))
            {
                ex.Json(403, new JObject { ["message"] = "Account is " + IptvStatus(account) });
                return true;
            }

            string type = parts.Length > 1 ? parts[1] : "";
            if (parts.Length == 3 && parts[0] == "stream" && (type == "live" || type == "vod" || type == "series"))
            {
                if (!parts[2].EndsWith(".wav"))
                {
                    ex.RedirectToExtension("wav");
                    return true;
                }
                return await SendStream(ex, account, type, Path.GetFileNameWithoutExtension(parts[2]));
            }

            string root = BaseUrl + panel.path;
            LinkMaker links = (kind, id, extension) =>
            {
                string url = root + "/play/b2c/v1/stream/" + kind + "/" + id + ".";
                string query = "?token=" + Uri.EscapeDataString(token);
                if (kind == "live")
                {
                    return new JObject { ["m3u8"] = url + "m3u8" + query, ["ts"] = url + "ts" + query };
                }
                return new JObject { [extension] = url + extension + query };
            };

            lock (Gate)
            {
                switch (parts[0] + (parts.Length > 1 ? "/" + type : ""))
                {
                    case "user-info":
                        ex.Json(200, new JObject
                        {
                            ["user_info"] = new JObject
                            {
                                ["username"] = account.username,
                                ["status"] = IptvStatus(account),
                                ["active_connections"] = ActiveStreams(account.username),
                                ["created_at"] = Unix(StartedAt.AddDays(-account.created_days_ago)).ToString(),
                                ["expire_at"] = Unix(ExpiresAt(account)).ToString(),
                                ["max_connections"] = int.TryParse(account.max_connections, out int max) ? max : 1
                            }
                        });
                        return true;
                    case "categories/live":
                        ex.Json(200, new JObject { ["content"] = CategoriesJson(Panels.live_categories) });
                        return true;
                    case "categories/vod":
                        ex.Json(200, new JObject { ["content"] = CategoriesJson(Panels.vod_categories) });
                        return true;
                    case "categories/series":
                        ex.Json(200, new JObject { ["content"] = CategoriesJson(Panels.series_categories) });
                        return true;
                    case "content/live":
                        ex.Json(200, new JObject { ["content"] = ChannelsJson(ex.Param("category_id"), links) });
                        return true;
                    case "content/vod":
                        ex.Json(200, new JObject { ["content"] = MoviesJson(ex.Param("category_id"), links) });
                        return true;
                    case "content/series":
                        ex.Json(200, new JObject { ["content"] = SeriesJson(ex.Param("category_id"), true) });
                        return true;
                    case "short_epg/live":
                        ex.Json(200, ShortEpgJson(ex.Param("stream_id"), ex.Param("limit")));
                        return true;
                    case "epg/live":
                        ex.Json(200, EpgTableJson(ex.Param("stream_id")));
                        return true;
                    case "info/vod":
                        ex.Json(200, VodInfoJson(ex.Param("vod_id")));
                        return true;
                    case "info/series":
                        ex.Json(200, SeriesDetailJson(ex.Param("series_id"), links));
                        return true;
                }
            }
            return false;
        }

        private void OneStreamAuth(Exchange ex, Panel panel)
        {
            IptvAccount account = FindIptvAccount(panel, ex.Param("username"), ex.Param("password"));
            if (account == null)
            {
                ex.Json(401, new JObject { ["message"] = "Invalid username or password" });
                return;
            }
            if (!IptvActive(account))
            {
                ex.Json(403, new JObject { ["message"] = "Account is " + IptvStatus(account) });
                return;
            }
            long expires = NowUnix() + Panels.token_lifetime_days * 86400L;
            ex.Json(200, new JObject
            {
                ["auth_token"] = MakeToken("onestream", panel.name + "\n" + account.username + "\n" + expires),
                ["exp"] = expires,
                ["token_type"] = "bearer"
            });
        }

        /// <summary>The account a OneStream token was given to on this panel, or null (unknown or expired token).</summary>
        private IptvAccount OneStreamAccount(Panel panel, string token)
        {
            string payload = ReadToken("onestream", token);
            string[] fields = payload?.Split('\n');
            if (fields == null || fields.Length != 3 || fields[0] != panel.name ||
                !long.TryParse(fields[2], out long expires) || expires < NowUnix())
            {
                return null;
            }
            return Panels.iptv_accounts.Find(a => a.username == fields[1] && (a.panels == null || a.panels.Contains(panel.name)));
        }
    }
}
