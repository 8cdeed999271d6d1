/*
 * Plain serializable classes whose public fields mirror a nested configuration response: endpoint
 * URLs, feature flags, version and update details, announcements, image addresses, service keys
 * and agreement links. The root EndPointDataParse holds one instance of each section. A JSON
 * serializer fills them by matching field names to keys, so renaming a field breaks that match.
 */
using System.Collections.Generic;

[System.Serializable]
public class EndPointDataParse
{
    public Endpoint endpoint;
    public Flag flag;
    public VersionInfo version;
    /// <summary>
    /// A list, so the response can carry any number of announcements, each with its own title,
    /// description, image and creation time.
    /// </summary>
    public List<AnnounceDataClass> app_announce;
    public AppImage app_image;
    public ApiKey api_key;
    public Agreement agreement;
}

[System.Serializable]
public class Endpoint
{
    public string verifyDevice;
    public string playlist;
    public string mackey;
    public string login;
    public string cloud;
    public string cloudrec;
    public string link;
    public string avtar_url;
    public string ai_url;
    public string tmdb;
    public string app_api_endpoint;
}

[System.Serializable]
public class Flag
{
    public bool login_code_universal;
    public bool login_activate;
    public bool ai;
}

[System.Serializable]
public class VersionInfo
{
    public string version_check;
    public string version_code;
    public string version_name;
    public string version_download_url;
    public string version_download_url_apk;
    /// <summary>
    /// Kept as a string, not a bool, so any consumer must parse or compare the text itself.
    /// </summary>
    public string version_force_update;
    public string version_update_msg;
    public string[] version_changelog;
}

[System.Serializable]
public class AnnounceDataClass
{
    public string title;
    public string short_description;
    public string image;
    public string created_at;
}

[System.Serializable]
public class AppImage
{
    public string app_img;
    public string app_video;
    public string app_logo;
    public string app_mobile_icon;
    public string app_tv_banner;
    public string splash_image;
    public string back_image;
}

[System.Serializable]
public class ApiKey
{
    public string imdb_api;
    public string g_api_key;
    public string image_imdb;
    public string trakt_api_key;
    public string weather_api;
    public string check_ip;
    public string vpn;
    public string vpn_url;
    public string vpn_username;
    public string vpn_password;
    public string analyt_key;
    public string analyt_server;
    public string appcenter;
}

[System.Serializable]
public class Agreement
{
    public string privacy_policy;
    public string terms_condtion;
    public string copyright_complaint;
}
