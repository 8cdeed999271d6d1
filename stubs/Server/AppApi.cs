// Stand-in for the vendor's app servers: the config JSON the app fetches at start (gp, and rb for a
// rebranded start), the reseller-code API (its reply base64-encoded four times), the public-IP check,
// the profile-image API, the picture host, and the agreement and download pages.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        /// <summary>/config/gp/NAME.json (the app) and /config/rb/NAME.json (a rebranded app).</summary>
        private bool HandleConfig(Exchange ex)
        {
            string[] parts = ex.path.Split('/');
            if (parts.Length != 4 || (parts[2] != "gp" && parts[2] != "rb") || !parts[3].EndsWith(".json"))
            {
                return false;
            }
            JObject config;
            lock (Gate)
            {
                config = (JObject)App.config.DeepClone();
            }
            ex.Json(200, config);
            return true;
        }

        /// <summary>/code/CODE: the code's app settings (CodeDataParse), or "App not found".</summary>
        private bool HandleCode(Exchange ex)
        {
            string code = ex.path.Substring("/code/".Length).Trim();
            string text = null;
            lock (Gate)
            {
                ResellerCode rc = App.codes.Find(c => string.Equals(c.code, code, StringComparison.OrdinalIgnoreCase));
                if (rc != null)
                {
                    text = CodeSettings(rc, App.config).ToString(Formatting.None);
                }
            }
            if (text == null)
            {
                ex.Json(200, new JObject { ["status"] = false, ["message"] = "App not found" });
                return true;
            }

            for (int i = 0; i < 4; i++)
            {
                text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            }
            ex.Text(200, text);
            return true;
        }

        private JObject CodeSettings(ResellerCode rc, JObject config)
        {
            JArray dns = new JArray();
            for (int i = 0; i < rc.dns.Count; i++)
            {
                Panel panel = Panels.panels.Find(p => p.name == rc.dns[i]);
                if (panel == null)
                {
                    continue;
                }
                dns.Add(new JObject
                {
                    ["dns_id"] = i + 1,
                    ["dns_title"] = panel.title ?? panel.name,
                    ["url"] = BaseUrl + panel.path
                });
            }

            string images = BaseUrl + "/img/codes/" + Uri.EscapeDataString(rc.code);
            string Colour(int i) => i < rc.theme.Count ? rc.theme[i] : "";

            return new JObject
            {
                ["app_mode"] = rc.app_mode,
                ["app_conf"] = new JObject
                {
                    ["multi_profile"] = rc.multi_profile ? "true" : "false",
                    ["server_selection"] = rc.server_selection ? "true" : "false",
                    ["startup_msg"] = rc.startup_msg ?? ""
                },
                ["app_dns"] = dns,
                ["app_image"] = new JObject
                {
                    ["app_logo"] = images + "/logo.png",
                    ["splash_image"] = images + "/splash.png",
                    ["back_image"] = images + "/background.png"
                },
                ["version"] = (rc.version ?? config["version"])?.DeepClone() ?? new JObject(),
                ["themes"] = new JObject
                {
                    ["theme_color_1"] = Colour(0),
                    ["theme_color_2"] = Colour(1),
                    ["theme_color_3"] = Colour(2)
                },
                ["app_announce"] = new JArray(rc.announcements.Select(a => a.DeepClone()))
            };
        }

        /// <summary>/ip: the caller's address, as a what-is-my-IP service answers.</summary>
        private bool HandleIp(Exchange ex)
        {
            ex.Json(200, new JObject { ["ip"] = ex.remoteIp });
            return true;
        }

        /// <summary>/avatars: the profile images by category.</summary>
        private bool HandleAvatars(Exchange ex)
        {
            JArray categories = new JArray();
            lock (Gate)
            {
                foreach (AvatarCategory category in App.avatars)
                {
                    JArray items = new JArray();
                    foreach (string item in category.items)
                    {
                        items.Add(new JObject
                        {
                            ["title"] = item,
                            ["imageUrl"] = BaseUrl + "/img/avatars/" + Slug(category.name) + "/" + Slug(item) + ".png"
                        });
                    }
                    categories.Add(new JObject { ["name"] = category.name, ["items"] = items });
                }
            }
            ex.Json(200, new JObject { ["categories"] = categories });
            return true;
        }

        /// <summary>The pages the config links to: the agreements and the download page.</summary>
        private bool HandlePage(Exchange ex)
        {
            string page;
            lock (Gate)
            {
                App.pages.TryGetValue(ex.path, out page);
            }
            if (page == null)
            {
                return false;
            }
            ex.Text(200, "<!DOCTYPE html><html><body>" + page + "</body></html>", "text/html; charset=utf-8");
            return true;
        }

        /// <summary>/img/...: any picture is a blank PNG.</summary>
        private bool HandleImage(Exchange ex)
        {
            string lower = ex.path.ToLowerInvariant();
            if (!(lower.EndsWith(".png") || lower.EndsWith(".jpg") || lower.EndsWith(".jpeg")))
            {
                return false;
            }
            ex.Bytes(200, Media.BlankPng, "image/png");
            return true;
        }
    }
}
