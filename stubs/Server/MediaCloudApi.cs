// Stand-in for the vendor's media cloud (endpoint.cloud): /register and /login with JSON bodies
// (replies in the manner of a Flask-JWT service), and the profiles kept per user and playlist:
// /profiles (list, create), /profiles/delete, /profiles/rename, /profiles/ID/change_profile_image,
// /profiles/ID/change_pin.
using System;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        private bool HandleMediaCloud(Exchange ex)
        {
            string[] parts = ex.path.Substring("/cloud/".Length).Split('/');
            lock (Gate)
            {
                if (parts.Length == 1 && parts[0] == "register")
                {
                    return Post(ex, MediaRegister);
                }
                if (parts.Length == 1 && parts[0] == "login")
                {
                    return Post(ex, MediaLogin);
                }
                if (parts[0] != "profiles")
                {
                    return false;
                }
                if (parts.Length == 1)
                {
                    if (ex.method == "GET")
                    {
                        WithMediaUser(ex, ListProfiles);
                        return true;
                    }
                    return Post(ex, e => WithMediaUser(e, CreateProfile));
                }
                if (parts.Length == 2 && parts[1] == "delete")
                {
                    return Method(ex, "DELETE", e => WithMediaUser(e, DeleteProfile));
                }
                if (parts.Length == 2 && parts[1] == "rename")
                {
                    return Method(ex, "PUT", e => WithMediaUser(e, RenameProfile));
                }
                if (parts.Length == 3 && parts[2] == "change_profile_image")
                {
                    return Method(ex, "PUT", e => WithMediaUser(e, (e2, user) => ChangeProfileImage(e2, user, parts[1])));
                }
                if (parts.Length == 3 && parts[2] == "change_pin")
                {
                    return Method(ex, "PUT", e => WithMediaUser(e, (e2, user) => ChangePin(e2, user, parts[1])));
                }
            }
            return false;
        }

        private static void Reply(Exchange ex, int status, string message)
        {
            ex.Json(status, new JObject { ["message"] = message });
        }

        private void MediaRegister(Exchange ex)
        {
            string username = ex.Param("username");
            string password = ex.Param("password");
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                Reply(ex, 400, "Username and password are required");
                return;
            }
            if (Accounts.media_users.Exists(m => m.username == username))
            {
                Reply(ex, 409, "User already exists");
                return;
            }
            Accounts.media_users.Add(new MediaUser { username = username, password = password });
            Reply(ex, 201, "User registered successfully");
        }

        private void MediaLogin(Exchange ex)
        {
            string username = ex.Param("username");
            MediaUser user = Accounts.media_users.Find(m => m.username == username);
            if (user == null || user.password != ex.Param("password"))
            {
                Reply(ex, 401, "Bad username or password");
                return;
            }
            long expires = NowUnix() + Accounts.settings.media_token_lifetime_seconds;
            ex.Json(200, new JObject { ["access_token"] = MakeToken("media", user.username + ":" + expires) });
        }

        private void WithMediaUser(Exchange ex, Action<Exchange, MediaUser> handler)
        {
            string token = ex.BearerToken();
            if (token == null)
            {
                ex.Json(401, new JObject { ["msg"] = "Missing Authorization Header" });
                return;
            }
            string payload = ReadToken("media", token);
            int colon = payload == null ? -1 : payload.LastIndexOf(':');
            if (colon <= 0)
            {
                ex.Json(422, new JObject { ["msg"] = "Signature verification failed" });
                return;
            }
            if (!long.TryParse(payload.Substring(colon + 1), out long expires) || expires < NowUnix())
            {
                ex.Json(401, new JObject { ["msg"] = "Token has expired" });
                return;
            }
            string username = payload.Substring(0, colon);
            MediaUser user = Accounts.media_users.Find(m => m.username == username);
            if (user == null)
            {
                ex.Json(401, new JObject { ["msg"] = "User not found" });
                return;
            }
            handler(ex, user);
        }

        private static JObject Counts()
        {
            return new JObject { ["live_tv"] = 0, ["movie"] = 0, ["show"] = 0 };
        }

        /// <summary>{"PLAYLIST_ID": [{"profile": {...}, "favorite_counts": {...}, "history_counts": {...}}]}</summary>
        private void ListProfiles(Exchange ex, MediaUser user)
        {
            JObject result = new JObject();
            foreach (var group in user.profiles.GroupBy(p => p.playlist_id ?? ""))
            {
                result[group.Key] = new JArray(group.Select(p => new JObject
                {
                    ["profile"] = JObject.FromObject(p),
                    ["favorite_counts"] = Counts(),
                    ["history_counts"] = Counts()
                }));
            }
            ex.Json(200, result);
        }

        private void CreateProfile(Exchange ex, MediaUser user)
        {
            string playlistId = ex.Param("playlist_id");
            string name = ex.Param("profile_name");
            if (string.IsNullOrEmpty(playlistId) || string.IsNullOrEmpty(name))
            {
                Reply(ex, 400, "playlist_id and profile_name are required");
                return;
            }
            CloudProfile profile = new CloudProfile
            {
                _id = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant(),
                profile_id = Guid.NewGuid().ToString("N"),
                user_id = user.username,
                playlist_id = playlistId,
                profile_name = name,
                pin = ex.Param("pin") ?? "",
                parental_pin = ex.Param("parental_pin") ?? "",
                profile_image = ex.Param("profile_image") ?? "",
                deviceId = "",
                last_used = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")
            };
            user.profiles.Add(profile);
            ex.Json(201, JObject.FromObject(profile));
        }

        private void DeleteProfile(Exchange ex, MediaUser user)
        {
            string id = ex.Param("profile_id");
            if (user.profiles.RemoveAll(p => p.profile_id == id) == 0)
            {
                Reply(ex, 404, "Profile not found");
                return;
            }
            Reply(ex, 200, "Profile deleted successfully");
        }

        private void RenameProfile(Exchange ex, MediaUser user)
        {
            string id = ex.Param("profile_id");
            CloudProfile profile = user.profiles.Find(p => p.profile_id == id);
            string name = ex.Param("profile_name");
            if (profile == null)
            {
                Reply(ex, 404, "Profile not found");
                return;
            }
            if (string.IsNullOrEmpty(name))
            {
                Reply(ex, 400, "profile_name is required");
                return;
            }
            profile.profile_name = name;
            Reply(ex, 200, "Profile renamed successfully");
        }

        private void ChangeProfileImage(Exchange ex, MediaUser user, string profileId)
        {
            CloudProfile profile = user.profiles.Find(p => p.profile_id == profileId);
            if (profile == null)
            {
                Reply(ex, 404, "Profile not found");
                return;
            }
            profile.profile_image = ex.Param("new_profile_image") ?? "";
            Reply(ex, 200, "Profile Image changed successfully");
        }

        private void ChangePin(Exchange ex, MediaUser user, string profileId)
        {
            CloudProfile profile = user.profiles.Find(p => p.profile_id == profileId);
            if (profile == null)
            {
                Reply(ex, 404, "Profile not found");
                return;
            }
            profile.pin = ex.Param("new_pin") ?? "";
            Reply(ex, 200, "PIN changed successfully");
        }
    }
}
