// Stand-in for the vendor's device activation server (endpoint.verifyDevice, .playlist, .mackey):
// activation codes and devices (ID + key) with the playlists a provider gave them, and the provider
// portal's "add device" form (/portal/devices) that links a device to playlists.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class StubServer
    {
        private bool HandleDevice(Exchange ex)
        {
            lock (Gate)
            {
                switch (ex.path)
                {
                    case "/device/verifyDevice":
                        return Post(ex, VerifyDevice);
                    case "/device/playlist":
                        return Post(ex, PlaylistsByCode);
                    case "/device/mackey":
                        return Post(ex, PlaylistsByMacKey);
                }
            }
            return false;
        }

        private bool HandlePortal(Exchange ex)
        {
            if (ex.path != "/portal/devices")
            {
                return false;
            }
            return Post(ex, e =>
            {
                string macId = e.Param("mac_id");
                string macKey = e.Param("mac_key");
                if (string.IsNullOrEmpty(macId) || string.IsNullOrEmpty(macKey))
                {
                    Invalid(e, "mac_id", "The device id and device key fields are required.");
                    return;
                }
                string[] ids = (e.Param("playlist_id") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                LinkDevice(macId, macKey, ids);
                e.Message(200, "Device added successfully");
            });
        }

        private bool CodeExpired(ActivationCode code)
        {
            return StartedAt.AddDays(code.expires_in_days) < DateTimeOffset.UtcNow;
        }

        /// <summary>Null when the code can be used, else the reason ("Code not found", ...).</summary>
        private string CodeProblem(ActivationCode code)
        {
            if (code == null)
            {
                return "Code not found";
            }
            if (!string.Equals(code.status, "Active", StringComparison.OrdinalIgnoreCase))
            {
                return "Code is Inactive";
            }
            if (CodeExpired(code))
            {
                return "Code is Expired";
            }
            return null;
        }

        private Dictionary<string, string> VerifyFields(Exchange ex)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string key in ex.form.AllKeys.Where(k => k != null))
            {
                fields[key] = ex.form[key];
            }
            fields["remote_ip"] = ex.remoteIp;
            return fields;
        }

        /// <summary>Checks an activation code (device_code) or a device (mac_id + mac_key); the outcome is in
        /// the message of a 200 reply, which the app reads.</summary>
        private void VerifyDevice(Exchange ex)
        {
            string deviceCode = ex.Param("device_code");
            if (!string.IsNullOrEmpty(deviceCode))
            {
                ActivationCode code = Accounts.activation_codes.Find(c => c.code == deviceCode.Trim());
                string problem = CodeProblem(code);
                if (code != null)
                {
                    code.last_verify = VerifyFields(ex);
                }
                Verified(ex, problem);
                return;
            }

            string macId = ex.Param("mac_id");
            Device device = Accounts.devices.Find(d => d.mac_id == macId);
            if (device == null)
            {
                Verified(ex, "Device not found");
                return;
            }
            device.last_verify = VerifyFields(ex);
            Verified(ex, device.mac_key == ex.Param("mac_key") ? null : "Invalid Device Key");
        }

        private static void Verified(Exchange ex, string problem)
        {
            ex.Json(200, new JObject { ["success"] = problem == null, ["message"] = problem ?? "Code Verified successfully" });
        }

        private JObject PlaylistsReply(IEnumerable<string> playlistIds, string deviceId)
        {
            JArray data = new JArray();
            string stamp = StartedAt.ToString("yyyy-MM-ddTHH:mm:ss.000000Z");
            foreach (string id in playlistIds)
            {
                CloudPlaylist playlist = Accounts.portal_playlists.Find(p => p.id == id);
                if (playlist == null)
                {
                    continue;
                }
                data.Add(new JObject
                {
                    ["id"] = data.Count + 1,
                    ["user_id"] = playlist.user_id,
                    ["playlist_id"] = playlist.id,
                    ["device_id"] = deviceId,
                    ["created_at"] = stamp,
                    ["updated_at"] = stamp,
                    ["deleted_at"] = null,
                    ["playlist"] = JObject.FromObject(playlist)
                });
            }
            return new JObject { ["success"] = true, ["message"] = "Get Playlist successfully", ["data"] = data };
        }

        private void PlaylistsByCode(Exchange ex)
        {
            string deviceCode = (ex.Param("device_code") ?? "").Trim();
            ActivationCode code = Accounts.activation_codes.Find(c => c.code == deviceCode);
            string problem = CodeProblem(code);
            if (problem != null)
            {
                ex.Message(code == null ? 404 : 403, problem);
                return;
            }
            ex.Json(200, PlaylistsReply(code.playlists, code.code));
        }

        private void PlaylistsByMacKey(Exchange ex)
        {
            string macId = ex.Param("mac_id");
            Device device = Accounts.devices.Find(d => d.mac_id == macId);
            if (device == null)
            {
                // A device the portal removed is reported in a 200 reply, as verifyDevice does.
                Verified(ex, "Device not found");
                return;
            }
            if (device.mac_key != ex.Param("mac_key"))
            {
                ex.Message(401, "Invalid Device Key");
                return;
            }
            ex.Json(200, PlaylistsReply(device.playlists, device.mac_id));
        }
    }
}
