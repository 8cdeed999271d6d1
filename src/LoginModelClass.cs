/*
 * Serializable data classes mirroring the JSON of login and reseller-configuration responses.
 * AnnouncementManager fills CodeDataParse with JsonUtility.FromJson from the decoded reseller
 * response, and its nested fields pull in most of the other classes here. Each public field name
 * is the JSON key it is read from, so renaming a field, even to change its spelling, stops that
 * value from being filled. Most values are held as strings, including ones that look like flags or
 * numbers.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Wrapper for a response whose user data sits under a user_info key.
/// </summary>
[Serializable]
public class UserInfoRoot
{
    public UserInfo user_info;  // Expected structure
}

[Serializable]
public class UserInfo
{
    public string username;
    public string password;

    public string message;
    /// <summary>
    /// auth is the only integer in this class; every other field is a string.
    /// </summary>
    public int auth;
    public string status;
    public string exp_date;
    public string is_trial;
    public string active_cons;
    public string created_at;
    /// <summary>
    /// active_cons and max_connections arrive as strings, so numeric comparisons need them parsed
    /// first.
    /// </summary>
    public string max_connections;
}

/// <summary>
/// Root of the decoded reseller configuration; AnnouncementManager reads only app_announce and
/// treats a null list like a failed fetch.
/// </summary>
[Serializable]
public class CodeDataParse
{
    public string app_mode;
    public string app_mode_universal;
    public InAppPurchase in_app_purchase;
    public Ads ads;
    public AppConfClass app_conf;
    public List<DnsData> app_dns;
    public AppImage app_image;
    public About about;
    public Support support;
    public VersionInfo version;
    public CEndpoint endpoint;
    public CApiKey api_key;
    public Weather weather;
    public CBackground background;
    public Language language;
    public Themes themes;
    public CPlayer player;
    public List<object> private_menu;
    /// <summary>
    /// Same element type the announcement list renders, so this list goes straight into
    /// CreateAnnounceObj.
    /// </summary>
    public List<AnnounceDataClass> app_announce;
    public List<object> maintenance_msg;
    public List<PluginList> plugin_list;
}


[Serializable]
public class InAppPurchase
{
    public string in_app_purchase_id;
    public string lic_key;
    public string in_app_status;
}

[Serializable]
public class Ads
{
    public string ads_app_id;
    public string ads_banner;
    public string ads_intrestial;
    public string ads_rewarded;
    public string ads_native;
    /// <summary>
    /// The only integer in Ads; the other settings, the two status values included, are strings.
    /// </summary>
    public int ads_intrestial_time_delay;
    public string ads_ios_status;
    public string ads_status;
}
/// <summary>
/// A flat set of app settings held as strings, apart from default_device_select, which is a nested
/// object.
/// </summary>
[Serializable]
public class AppConfClass
{
    public string allow_4k;
    public string content_4k;
    public string domain_url;
    public string login_url;
    public string package_name;
    public string privacy_policy;
    public string private_access;
    public string private_video_url;
    public string startup_msg;
    public string vpn;
    public string vpn_sub_splash;
    public string vpn_login_screen;
    public string allow_cast;
    public string remote_support;
    public string setting_option;
    public string wifi_option;
    public string sub_splash;
    public string clear_catch;
    public string app_list_status;
    public string private_menu;
    public string epg_timeshift;
    public string epg_catchup;
    public string catchup;
    public string user_logging;
    public string epg_roku;
    public string dashbord_ticker;
    public string login_ticker;
    public string sub_profile;
    public string set_default_play;
    public string set_recent_play;
    public string remind_me;
    public string cloud_remind_me;
    public string cloud_remind_me_url;
    public string cloud_recording;
    public string cloud_recent_fav;
    public string cloud_recent_fav_url;
    public string multi_recording;
    public string recording;
    public string app_external_plugin;
    public string chat_url;
    public string startup_plugin_install;
    public string startup_archive_category;
    public string header_key;
    public string header_value;
    public string smtp_server;
    public string smtp_port;
    public string smtp_username;
    public string smtp_password;
    public string smtp_from_email;
    public string channel_reporting;
    public string channel_reporting_to_email;
    public string movie_show_reqest;
    public string movie_show_reqest_to_email;
    public string channel_report_email_subject;
    public string movie_shows_reqest_email_subject;
    public string p2p;
    public string p2p_signal;
    public string p2p_setting_default;
    public string intro_video;
    public string theme_change_allow;
    public string theme_change_layout;
    public string report_issue_from_email;
    public string report_issue_to_email;
    public string report_issue;
    public string reporting_api;
    public string mqtt_server;
    public string mqtt_endpoint;
    public string auto_login;
    public string multi_profile;
    public string server_selection;
    public string app_settings;
    public string app_settings_passcode;
    public string app_general_settings;
    public string multi_profile_auto_login;
    public string sub_user_profile;
    public string sub_user_profile_allow;
    public string sub_user_profile_default;
    public string sub_user_profile_setting;
    public string sub_user_profile_select_on_start;
    public string stream_format;
    public string startup_auto_boot;
    public string startup_device_select;
    public string manual_device_select;
    /// <summary>
    /// An object, not a string, so the JSON needs an object with detect and device keys here for it
    /// to be filled.
    /// </summary>
    public DefaultDeviceSelect default_device_select;
    public string one_signal_app_id;
    public string one_signal_google_project_no;
}

[Serializable]
public class DefaultDeviceSelect
{
    public string detect;
    public string device;
}
/// <summary>
/// One DNS entry from the app_dns list; dns_id is an integer and all URL fields are strings.
/// </summary>
[Serializable]
public class DnsData
{
    public int dns_id;
    public string dns_title;
    public string url;
    public string live_dns;
    public string epg_dns;
    public string movie_dns;
    public string series_dns;
    public string catchup_dns;
}

[Serializable]
public class About
{
    public string description;
    public string developed;
    public string name;
    public string skype;
    public string telegram;
    public string whatsapp;
}

[Serializable]
public class Support
{
    public string email;
    public string web;
    public string skype;
    public string telegram;
    public string whatsapp;
}

[Serializable]
public class CEndpoint
{
    public string m3u_parse;
    public string login;
    public string register;
    public string list_get;
    public string list_xstream_update;
    public string deleteurl;
    public string list_m3u_update;
    public string epg_endpoint;
}

/// <summary>
/// Each value is copied as given from the api_key object; JsonUtility does no format checks on
/// them.
/// </summary>
[Serializable]
public class CApiKey
{
    public string imdb_api;
    public string g_api_key;
    public string image_imdb;
    public string trakt_api_key;
    public string weather_api;
    public string ip_stack_key;
    public string check_ip;
    public string vpn_url;
    public string vpn_username;
    public string vpn_password;
}

[Serializable]
public class Weather
{
    public string city_name;
    public string city_id;
}
/// <summary>
/// background_url is the only list; the remaining fields, the colour code included, are strings.
/// </summary>
[Serializable]
public class CBackground
{
    public string back_remote_change;
    public string background_auto_change;
    public string background_mannual_change;
    public List<object> background_url;
    public string back_orverlay_remote_change;
    public string background_orverlay_color_code;
}

[Serializable]
public class Language
{
    public string defult_language;
    public string firstime_select_language;
}

/// <summary>
/// Colours are kept as the strings sent, not Unity Color values, so they must be parsed before use.
/// </summary>
[Serializable]
public class Themes
{
    public string theme_defult_layout;
    public string theme_color_1;
    public string theme_color_2;
    public string theme_color_3;
    public string roku_color_primary;
    public string roku_color_secondary;
    public string roku_button_focus;
    public string roku_button_unfocus;
    public string theme_change;
    public string roku_background_overlay;
}

/// <summary>
/// Fields hold the player setting for each content kind, as strings.
/// </summary>
[Serializable]
public class CPlayer
{
    public string live_tv;
    public string vod;
    public string series;
    public string catch_up;
}

/// <summary>
/// One entry of plugin_list; version and status are strings, not numbers or flags.
/// </summary>
[Serializable]
public class PluginList
{
    public string name;
    public string version;
    public string playstore_url;
    public string apk_url;
    public string status;
    public string pkg_name;
}
