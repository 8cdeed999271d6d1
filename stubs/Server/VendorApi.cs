// Stand-in for the vendor's account server (endpoint.login): /api/register, /api/login,
// /api/forgot-password, /api/change-password, /api/delete-account and the account's cloud playlists
// (/api/add-playlists, /api/get-playlists, /api/delete-playlist), with Laravel-style replies.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        private bool HandleVendor(Exchange ex)
        {
            string action = ex.path.Substring("/api/".Length);
            lock (Gate)
            {
                switch (action)
                {
                    case "register":
                        return Post(ex, Register);
                    case "login":
                        return Post(ex, Login);
                    case "forgot-password":
                        return Post(ex, ForgotPassword);
                    case "change-password":
                        return Post(ex, e => WithAccount(e, ChangePassword));
                    case "delete-account":
                        return Method(ex, "DELETE", e => WithAccount(e, DeleteAccount));
                    case "add-playlists":
                        return Post(ex, e => WithAccount(e, AddPlaylist));
                    case "get-playlists":
                        return Method(ex, "GET", e => WithAccount(e, GetPlaylists));
                    case "delete-playlist":
                        return Method(ex, "DELETE", e => WithAccount(e, DeletePlaylist));
                }
            }
            return false;
        }

        private static bool Post(Exchange ex, Action<Exchange> handler)
        {
            return Method(ex, "POST", handler);
        }

        private static bool Method(Exchange ex, string method, Action<Exchange> handler)
        {
            if (ex.method != method)
            {
                ex.Message(405, "The " + ex.method + " method is not supported for route " + ex.path + ". Supported methods: " + method + ".");
                return true;
            }
            handler(ex);
            return true;
        }

        /// <summary>The account of the request's Bearer token.</summary>
        public VendorAccount AccountFromToken(string token)
        {
            string userId = ReadToken("vendor", token);
            return userId == null ? null : Accounts.accounts.Find(a => a.user_id == userId);
        }

        /// <summary>The token /api/login hands out for the account.</summary>
        public string VendorToken(VendorAccount account)
        {
            return MakeToken("vendor", account.user_id);
        }

        private void WithAccount(Exchange ex, Action<Exchange, VendorAccount> handler)
        {
            VendorAccount account = AccountFromToken(ex.BearerToken());
            if (account == null)
            {
                ex.Message(401, "Unauthenticated.");
                return;
            }
            handler(ex, account);
        }

        private static JObject UserJson(VendorAccount a)
        {
            return new JObject
            {
                ["user_id"] = a.user_id,
                ["customer_id"] = a.customer_id,
                ["first_name"] = a.first_name,
                ["last_name"] = a.last_name,
                ["email"] = a.email,
                ["profile_picture"] = a.profile_picture ?? "",
                ["phone_no"] = a.phone_no ?? "",
                ["status"] = a.status,
                ["deleted_at"] = null
            };
        }

        private VendorAccount FindAccount(string email)
        {
            email = (email ?? "").Trim();
            return Accounts.accounts.Find(a => string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
        }

        private static void Invalid(Exchange ex, string field, string message)
        {
            ex.Json(422, new JObject
            {
                ["success"] = false,
                ["message"] = message,
                ["errors"] = new JObject { [field] = new JArray(message) }
            });
        }

        private void Register(Exchange ex)
        {
            string firstName = ex.Param("first_name")?.Trim();
            string lastName = ex.Param("last_name")?.Trim();
            string email = ex.Param("email")?.Trim();
            string password = ex.Param("password");

            foreach (var field in new[] { ("first_name", firstName), ("last_name", lastName), ("email", email), ("password", password) })
            {
                if (string.IsNullOrEmpty(field.Item2))
                {
                    Invalid(ex, field.Item1, "The " + field.Item1.Replace('_', ' ') + " field is required.");
                    return;
                }
            }
            if (!email.Contains("@"))
            {
                Invalid(ex, "email", "The email field must be a valid email address.");
                return;
            }
            if (password.Length < 6)
            {
                Invalid(ex, "password", "The password field must be at least 6 characters.");
                return;
            }
            if (FindAccount(email) != null)
            {
                Invalid(ex, "email", "The email has already been taken.");
                return;
            }

            lastUserId = Math.Max(lastUserId, Accounts.accounts.Select(a => int.TryParse(a.user_id, out int n) ? n : 0).DefaultIfEmpty(1000).Max());
            int next = ++lastUserId;
            VendorAccount account = new VendorAccount
            {
                user_id = next.ToString(),
                customer_id = "CUS" + next,
                first_name = firstName,
                last_name = lastName,
                email = email,
                password = password,
                phone_no = "",
                status = 1,
                email_verified = !Accounts.settings.require_email_verification
            };
            Accounts.accounts.Add(account);

            ex.Json(200, new JObject
            {
                ["success"] = true,
                ["message"] = account.email_verified ? "User registered successfully." : "User registered successfully. Please verify your email.",
                ["data"] = new JObject { ["user"] = UserJson(account) }
            });
        }

        private void Login(Exchange ex)
        {
            VendorAccount account = FindAccount(ex.Param("email"));
            if (account == null)
            {
                ex.Message(404, "Email not registered");
                return;
            }
            if ((ex.Param("password") ?? "").Trim() != account.password.Trim())
            {
                ex.Message(401, "Invalid email or password");
                return;
            }
            if (account.status != 1)
            {
                ex.Message(403, "Your account is inactive. Please contact support.");
                return;
            }
            if (!account.email_verified)
            {
                ex.Message(403, "Please verify your email before logging in.");
                return;
            }
            ex.Json(200, new JObject
            {
                ["success"] = true,
                ["message"] = "Login Successfully",
                ["data"] = new JObject
                {
                    ["token"] = VendorToken(account),
                    ["user"] = UserJson(account)
                }
            });
        }

        private void ForgotPassword(Exchange ex)
        {
            VendorAccount account = FindAccount(ex.Param("email"));
            if (account == null)
            {
                ex.Message(404, "No User Is asoociated with this account");
                return;
            }
            PasswordResetRequests.Add(account.email);
            ex.Message(200, "Password Reset link has been sent to  User Email id");
        }

        private void ChangePassword(Exchange ex, VendorAccount account)
        {
            string current = ex.Param("current_password") ?? "";
            string next = ex.Param("new_password") ?? "";
            if (current != account.password)
            {
                ex.Message(400, "Invalid current password");
                return;
            }
            if (next == current)
            {
                Invalid(ex, "new_password", "The new password and current password must be different.");
                return;
            }
            if (next.Trim().Length < 6)
            {
                Invalid(ex, "new_password", "The new password field must be at least 6 characters.");
                return;
            }
            account.password = next;
            ex.Message(200, "Password changed successfully");
        }

        private void DeleteAccount(Exchange ex, VendorAccount account)
        {
            Accounts.accounts.Remove(account);
            Accounts.media_users.RemoveAll(m => m.username == account.user_id);
            ex.Message(200, "Account deleted successfully");
        }

        /// <summary>Ids are never given twice, even after an account or playlist is deleted.</summary>
        private int lastUserId;
        private int lastPlaylistId;

        private int NextPlaylistId()
        {
            IEnumerable<string> ids = Accounts.accounts.SelectMany(a => a.playlists).Concat(Accounts.portal_playlists).Select(p => p.id);
            lastPlaylistId = Math.Max(lastPlaylistId, ids.Select(id => int.TryParse(id, out int n) ? n : 0).DefaultIfEmpty(300).Max());
            return ++lastPlaylistId;
        }

        private void AddPlaylist(Exchange ex, VendorAccount account)
        {
            string id = ex.Param("playlist_id");
            string name = ex.Param("playlist_name");
            string type = ex.Param("type");
            if (string.IsNullOrEmpty(name))
            {
                Invalid(ex, "playlist_name", "The playlist name field is required.");
                return;
            }
            if (string.IsNullOrEmpty(type))
            {
                Invalid(ex, "type", "The type field is required.");
                return;
            }

            CloudPlaylist playlist;
            string message;
            if (!string.IsNullOrEmpty(id) && id != "0")
            {
                playlist = account.playlists.Find(p => p.id == id);
                if (playlist == null)
                {
                    ex.Message(404, "Playlist not found");
                    return;
                }
                message = "Playlist updated successfully";
            }
            else
            {
                playlist = new CloudPlaylist { id = NextPlaylistId().ToString(), user_id = account.user_id };
                account.playlists.Add(playlist);
                message = "Playlist added successfully";
            }

            playlist.playlist_name = name;
            playlist.type = type;
            playlist.username = ex.Param("username") ?? playlist.username;
            playlist.password = ex.Param("password") ?? playlist.password;
            playlist.dns = ex.Param("dns") ?? playlist.dns;
            playlist.m3u_url = ex.Param("m3u_url") ?? playlist.m3u_url;
            playlist.epg = ex.Param("epg") ?? playlist.epg;
            playlist.reseller_code = ex.Param("reseller_code") ?? playlist.reseller_code;

            ex.Json(200, new JObject
            {
                ["success"] = true,
                ["message"] = message,
                ["data"] = JObject.FromObject(playlist)
            });
        }

        private void GetPlaylists(Exchange ex, VendorAccount account)
        {
            ex.Json(200, new JObject
            {
                ["success"] = true,
                ["message"] = "Playlists fetched successfully",
                ["data"] = new JArray(account.playlists.Select(p => JObject.FromObject(p)))
            });
        }

        private void DeletePlaylist(Exchange ex, VendorAccount account)
        {
            string id = ex.Param("playlist_id");
            if (account.playlists.RemoveAll(p => p.id == id) == 0)
            {
                ex.Message(404, "Playlist not found");
                return;
            }
            ex.Message(200, "Playlist deleted successfully");
        }
    }
}
