// Stand-in for the databases behind the vendor's servers and the IPTV panels: the records the stub
// server loads from data/*.json at start and changes in memory as clients call it.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>data/app.json: the config served to the app, the reseller codes, the profile images and the
    /// pages the config links to.</summary>
    public class AppData
    {
        public JObject config;
        public List<ResellerCode> codes = new List<ResellerCode>();
        public List<AvatarCategory> avatars = new List<AvatarCategory>();
        /// <summary>HTML pages by path: the agreement and download links.</summary>
        public Dictionary<string, string> pages = new Dictionary<string, string>();
    }

    public class ResellerCode
    {
        public string code;
        public string app_mode;
        public bool server_selection;
        public bool multi_profile;
        /// <summary>Panel names, in the order the app lists or tries them.</summary>
        public List<string> dns = new List<string>();
        /// <summary>Three hex colours: theme_color_1..3.</summary>
        public List<string> theme = new List<string>();
        public string startup_msg;
        /// <summary>The code's own version block; the config's when absent.</summary>
        public JObject version;
        public List<JObject> announcements = new List<JObject>();
    }

    public class AvatarCategory
    {
        public string name;
        public List<string> items = new List<string>();
    }

    /// <summary>data/accounts.json: the vendor accounts, the media cloud, and the device portal.</summary>
    public class AccountData
    {
        public AccountSettings settings = new AccountSettings();
        public List<VendorAccount> accounts = new List<VendorAccount>();
        public List<MediaUser> media_users = new List<MediaUser>();
        public List<CloudPlaylist> portal_playlists = new List<CloudPlaylist>();
        public List<ActivationCode> activation_codes = new List<ActivationCode>();
        public List<Device> devices = new List<Device>();
    }

    public class AccountSettings
    {
        /// <summary>Signs the tokens, so they stay valid while the server runs again with the same data.</summary>
        public string secret = "stub-server-secret";
        /// <summary>New accounts must verify their email before they can log in.</summary>
        public bool require_email_verification;
        public long media_token_lifetime_seconds = 86400;
    }

    public class VendorAccount
    {
        public string user_id;
        public string customer_id;
        public string first_name;
        public string last_name;
        public string email;
        public string password;
        public string phone_no;
        public string profile_picture;
        /// <summary>1 active, 0 inactive.</summary>
        public int status;
        public bool email_verified;
        /// <summary>The account's cloud playlists.</summary>
        public List<CloudPlaylist> playlists = new List<CloudPlaylist>();
    }

    /// <summary>A playlist as the account and device APIs send it (the app's PlaylistDataClass).</summary>
    public class CloudPlaylist
    {
        public string id;
        public string user_id;
        public string playlist_name;
        public string type;
        public string dns;
        public string username;
        public string password;
        public string reseller_code;
        public string m3u_url;
        public string epg;
        public string auth_token;
    }

    /// <summary>A media cloud user; its username is the vendor account's user_id.</summary>
    public class MediaUser
    {
        public string username;
        public string password;
        public List<CloudProfile> profiles = new List<CloudProfile>();
    }

    /// <summary>A profile as the media cloud sends it (the app's ProfileDataClass).</summary>
    public class CloudProfile
    {
        public string _id;
        public string profile_id;
        public string user_id;
        public string playlist_id;
        public string profile_name;
        public string pin;
        public string parental_pin;
        public string profile_image;
        public string deviceId;
        public string last_used;
    }

    public class ActivationCode
    {
        public string code;
        /// <summary>"Active" or "Inactive".</summary>
        public string status;
        /// <summary>Days from the server's start; negative means already expired.</summary>
        public int expires_in_days;
        /// <summary>Ids of portal_playlists.</summary>
        public List<string> playlists = new List<string>();
        /// <summary>The fields of the last verifyDevice call for this code.</summary>
        [JsonIgnore]
        public Dictionary<string, string> last_verify;
    }

    /// <summary>A device added on the portal: its ID and key as the app shows them.</summary>
    public class Device
    {
        public string mac_id;
        public string mac_key;
        /// <summary>Ids of portal_playlists.</summary>
        public List<string> playlists = new List<string>();
        /// <summary>The fields of the last verifyDevice call for this device.</summary>
        [JsonIgnore]
        public Dictionary<string, string> last_verify;
    }

    /// <summary>data/panels.json: the IPTV panels, their accounts and the catalogue they all serve.</summary>
    public class PanelData
    {
        public int token_lifetime_days = 30;
        public List<Panel> panels = new List<Panel>();
        public List<IptvAccount> iptv_accounts = new List<IptvAccount>();
        public List<Category> live_categories = new List<Category>();
        public List<Category> vod_categories = new List<Category>();
        public List<Category> series_categories = new List<Category>();
        public List<Channel> channels = new List<Channel>();
        public List<Movie> movies = new List<Movie>();
        public List<Series> series = new List<Series>();
    }

    public class Panel
    {
        public string name;
        /// <summary>The name the code API gives it (dns_title).</summary>
        public string title;
        /// <summary>Path under the server's base URL ("" for the root).</summary>
        public string path;
        /// <summary>"up", or "down" (every request gets 503).</summary>
        public string status;
    }

    public class IptvAccount
    {
        public string username;
        public string password;
        /// <summary>"Active", "Banned", "Disabled"; shown as "Expired" once expires_in_days has passed.</summary>
        public string status;
        public int expires_in_days;
        public int created_days_ago;
        public string is_trial;
        public string max_connections;
        /// <summary>Panel names the account exists on; all panels when absent.</summary>
        public List<string> panels;
    }

    public class Category
    {
        public string category_id;
        public string category_name;
    }

    public class Channel
    {
        public int stream_id;
        public string name;
        public string category_id;
        public string epg_channel_id;
        public int tv_archive;
        /// <summary>Days of catch-up.</summary>
        public int tv_archive_duration;
        public string added;
        /// <summary>Length of each programme in the guide.</summary>
        public int slot_minutes = 30;
        /// <summary>Programme titles, repeated in turn; no guide when empty.</summary>
        public List<string> programmes = new List<string>();
        /// <summary>Programmes the guide lists from the one on now (a day's when 0).</summary>
        public int guide_ahead;
    }

    public class Movie
    {
        public int stream_id;
        public string name;
        public string category_id;
        public string container_extension;
        public int duration_secs;
        public string added;
        public string rating;
        public int tmdb_id;
        public string genre;
        public string releasedate;
        public string director;
        public string cast;
        public string plot;
        public string youtube_trailer;
    }

    public class Series
    {
        public int series_id;
        public string name;
        public string category_id;
        public string container_extension;
        public int episode_secs;
        public string last_modified;
        public string rating;
        public int tmdb_id;
        public string genre;
        public string releaseDate;
        public string director;
        public string cast;
        public string plot;
        public string youtube_trailer;
        public List<SeriesSeason> seasons = new List<SeriesSeason>();
    }

    public class SeriesSeason
    {
        public int season_number;
        public string air_date;
        /// <summary>Episode titles in order; an episode's id is series_id * 1000 + season * 100 + number.</summary>
        public List<string> episodes = new List<string>();
    }
}
