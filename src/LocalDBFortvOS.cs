/*
 * Keeps the app's playlists, profiles, categories, live/movie/series catalogues, favorites and a
 * device ID and key in one SQLite file, and maps rows to and from the app's data classes. Every
 * statement goes through four private hooks: `_SQLite_Open`, `_SQLite_Execute`, `_SQLite_Query`
 * and `_SQLite_Close`. Query results come back as JSON text, which Query turns into dictionaries
 * keyed by column name. Values are spliced into SQL text as literals, with single quotes doubled
 * by Esc or inline Replace. `Awake` publishes the singleton and `StartFortvOS` must run next to
 * open the file and create tables. Other tables point to a playlist through its `playlist_id`
 * text, which holds either the playlist's `local_id` or its server `id`.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

/// <summary>
/// tvOS local database manager.
/// </summary>
public class LocalDBFortvOS : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several instances exist the last one to wake wins.
    /// </summary>
    public static LocalDBFortvOS Instance { get; private set; }
    /// <summary>
    /// Becomes true only inside StartFortvOS, after the open call reports success and CreateTables
    /// has run; it is never reset to false.
    /// </summary>
    private bool isReady = false;

    /// <summary>
    /// Returns true only after the SQLite DB has been opened & tables created.
    /// </summary>
    public bool IsReady => isReady;

    /// <summary>
    /// The four native hooks share one open connection. `_SQLite_Query` must return a JSON array
    /// with one object per row, which Query parses; a null, empty or "[]" result counts as no rows.
    /// </summary>
    private bool _SQLite_Open(string path) { return false; }
    private void _SQLite_Close() { }
    private bool _SQLite_Execute(string sql) { return false; }
    private string _SQLite_Query(string sql) { return null; }

    /// <summary>
    /// Runs before StartFortvOS can be called through Instance, so callers can reach the object as
    /// soon as the scene loads.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        // Disabling the component stops Unity from calling its per-frame callbacks; the database
        // work is driven only by explicit calls, starting with StartFortvOS.
        this.enabled = false;
    }

    /// <summary>
    /// Opens or creates the database file, drops all tables once per install, then ensures the
    /// schema exists. IsReady is set only when the open succeeds, so callers should check it before
    /// any other call.
    /// </summary>
    public void StartFortvOS()
    {
        string path = Application.persistentDataPath;
        // Falls back to the cache folder when the persistent path is unavailable; the file name
        // stays the same either way.
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning("[LocalDBFortvOS] Application.persistentDataPath is empty, trying temporaryCachePath");
            path = Application.temporaryCachePath;
        }

        string dbFile = Path.Combine(path, "purple_tvos.sqlite");
        Debug.Log($"[LocalDBFortvOS] Attempting to open DB at: {dbFile}");

        // A failure to create the folder is only logged; the open is still attempted and reports
        // its own failure.
        try
        {
            string dir = Path.GetDirectoryName(dbFile);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"[LocalDBFortvOS] Failed to create directory for DB: {e.Message}");
        }

        if (_SQLite_Open(dbFile))
        {
            Debug.Log($"[LocalDBFortvOS] DB Opened successfully at {dbFile}");
            // GetInt returns 0 when the key has never been stored. The drop block therefore runs
            // on the first launch, and again only if PlayerPrefs are cleared. The flag is written
            // before the drops, so an interrupted drop is not retried.
            if (PlayerPrefs.GetInt("FirstTimeDBClear_tvOS") == 0)
            {
                PlayerPrefs.SetInt("FirstTimeDBClear_tvOS", 1);
                Debug.Log("[LocalDBFortvOS] First time clearing database tables");
                _SQLite_Execute("DROP TABLE IF EXISTS PlaylistDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS ProfileDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS CategoryDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS LiveContentDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS MovieContentDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS SeriesContentDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS FavoriteDataDB");
                _SQLite_Execute("DROP TABLE IF EXISTS DeviceIDTable");
                _SQLite_Execute("DROP TABLE IF EXISTS DeviceKeyTable");
            }
            // Every statement uses IF NOT EXISTS, so running this on each start keeps existing
            // rows, and after the one-time drop it rebuilds empty tables.
            CreateTables();
            isReady = true;
        }
        else
        {
            Debug.LogError($"[LocalDBFortvOS] Failed to open DB at path: {dbFile}");
        }
    }

    /// <summary>
    /// Builds the schema. Each data table has an autoincrement `local_id`. Lists inside content
    /// records are kept as JSON text in the *_json columns. Schema changes to an existing table
    /// will not apply here, because CREATE TABLE IF NOT EXISTS skips tables already present.
    /// </summary>
    private void CreateTables()
    {
        _SQLite_Execute("CREATE TABLE IF NOT EXISTS DeviceIDTable (DeviceID TEXT PRIMARY KEY)");
        _SQLite_Execute("CREATE TABLE IF NOT EXISTS DeviceKeyTable (DeviceKey TEXT PRIMARY KEY)");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS PlaylistDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT,
            id TEXT,
            user_id TEXT,
            playlist_name TEXT,
            type TEXT,
            dns TEXT,
            dns_id TEXT,
            username TEXT,
            password TEXT,
            reseller_code TEXT,
            m3u_url TEXT,
            epg TEXT,
            user_agent TEXT,
            status INTEGER,
            created_at TEXT,
            updated_at TEXT,
            deleted_at TEXT,
            auth_token TEXT,
            activateDeviceCode TEXT
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS ProfileDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT,
            profile_id TEXT,
            _id TEXT,
            deviceId TEXT,
            last_used TEXT,
            parental_pin TEXT,
            pin TEXT,
            playlist_id TEXT,
            profile_image TEXT,
            profile_name TEXT,
            user_id TEXT
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS CategoryDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT, 
            playlist_id TEXT, 
            stream_type TEXT, 
            category_id TEXT, 
            category_name TEXT, 
            parent_id INTEGER
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS LiveContentDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT, 
            playlist_id TEXT, 
            num INTEGER, 
            name TEXT, 
            stream_type TEXT, 
            stream_id TEXT, 
            stream_icon TEXT, 
            epg_channel_id TEXT, 
            added TEXT, 
            is_adult TEXT, 
            category_id TEXT, 
            custom_sid TEXT, 
            tv_archive INTEGER, 
            direct_source TEXT, 
            tv_archive_duration INTEGER, 
            created_at TEXT, 
            categories_json TEXT, 
            links_json TEXT
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS MovieContentDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT, 
            playlist_id TEXT, 
            num INTEGER, 
            name TEXT, 
            stream_type TEXT, 
            stream_id TEXT, 
            tmdb_id INTEGER, 
            stream_icon TEXT, 
            rating TEXT, 
            rating_5based REAL, 
            added TEXT, 
            is_adult TEXT, 
            category_id TEXT, 
            container_extension TEXT, 
            custom_sid TEXT, 
            direct_source TEXT, 
            categories_json TEXT, 
            links_json TEXT
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS SeriesContentDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT, 
            playlist_id TEXT, 
            num INTEGER, 
            name TEXT, 
            series_id TEXT, 
            tmdb_id INTEGER, 
            cover TEXT, 
            plot TEXT, 
            cast TEXT, 
            director TEXT, 
            genre TEXT, 
            releaseDate TEXT, 
            last_modified TEXT, 
            rating TEXT, 
            rating_5based REAL, 
            youtube_trailer TEXT, 
            episode_run_time TEXT, 
            category_id TEXT, 
            backdrop_path_json TEXT, 
            categories_json TEXT
        )");

        _SQLite_Execute(@"CREATE TABLE IF NOT EXISTS FavoriteDataDB (
            local_id INTEGER PRIMARY KEY AUTOINCREMENT,
            _id TEXT,
            content_id TEXT,
            content_type TEXT,
            content_url TEXT,
            episode TEXT,
            favorite_id TEXT,
            imdb TEXT,
            profile_id TEXT,
            season TEXT,
            tmdb TEXT
        )");
    }

    /// <summary>
    /// Escapes a value for use inside a single-quoted SQL literal.
    /// </summary>
    private static string Esc(string value)
    {
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// Accepts only plain column identifiers (letters, digits, underscore).
    /// </summary>
    private static bool IsSafeColumnName(string name)
    {
        if (string.IsNullOrEmpty(name)) return false;
        foreach (char ch in name)
        {
            if (!char.IsLetterOrDigit(ch) && ch != '_') return false;
        }
        return true;
    }

    /// <summary>
    /// Run a SELECT query and return the result as a list of key→value rows.
    /// </summary>
    private List<Dictionary<string, object>> Query(string sql)
    {
        string jsonString = _SQLite_Query(sql);
        if (string.IsNullOrEmpty(jsonString) || jsonString == "[]")
        {
            return new List<Dictionary<string, object>>();
        }

        try
        {
            var jArray = JArray.Parse(jsonString);
            var list = new List<Dictionary<string, object>>();

            foreach (JToken token in jArray)
            {
                // Array elements that are not JSON objects are skipped silently.
                if (token is JObject obj)
                {
                    var row = new Dictionary<string, object>();
                    foreach (JProperty prop in obj.Properties())
                    {
                        JToken value = prop.Value;
                        if (value == null || value.Type == JTokenType.Null)
                        {
                            row[prop.Name] = null;
                        }
                        else if (value is JValue val)
                        {
                            row[prop.Name] = val.Value;
                        }
                        else
                        {
                            // Nested arrays or objects are kept as their JSON text.
                            row[prop.Name] = value.ToString();
                        }
                    }
                    list.Add(row);
                }
            }
            return list;
        }
        catch (Exception e)
        {
            Debug.LogError($"[LocalDBFortvOS] JSON Query Error: {e.Message}\nJSON length: {jsonString.Length}");
            return new List<Dictionary<string, object>>();
        }
    }

    /// <summary>
    /// Returns the first stored device ID, or generates, stores and returns a new one when the
    /// table is empty. The result of the insert is not checked before returning.
    /// </summary>
    public string GetOrCreateDeviceID()
    {
        var rows = Query("SELECT * FROM DeviceIDTable LIMIT 1");
        if (rows.Count > 0)
        {
            // Throws if the row has no DeviceID key or its value is null, since ToString is called
            // directly.
            return rows[0]["DeviceID"].ToString();
        }

        string newDeviceID = GenerateDeviceID();
        _SQLite_Execute($"INSERT INTO DeviceIDTable (DeviceID) VALUES ('{newDeviceID}')");
        return newDeviceID;
    }

    /// <summary>
    /// The result is always 14 digits. Example: a clock of 5000000042 ms gives 5000000042 %
    /// 1000000000 = 42, formatted "000000042"; a random value of 12345 then gives "00000004212345".
    /// </summary>
    private string GenerateDeviceID()
    {
        string timestamp = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % 1000000000).ToString("D9");
        // Unity's integer Range excludes the upper bound, so this yields 10000 to 99998, always
        // five digits.
        int random5Digits = UnityEngine.Random.Range(10000, 99999);
        return $"{timestamp}{random5Digits}";
    }

    /// <summary>
    /// Same lookup-or-create pattern as GetOrCreateDeviceID, applied to a four-digit key.
    /// </summary>
    public string GetOrCreateDeviceKey()
    {
        var rows = Query("SELECT * FROM DeviceKeyTable LIMIT 1");
        if (rows.Count > 0)
        {
            return rows[0]["DeviceKey"].ToString();
        }

        string key = GenerateDeviceKey(4);
        _SQLite_Execute($"INSERT INTO DeviceKeyTable (DeviceKey) VALUES ('{key}')");
        return key;
    }

    /// <summary>
    /// Each digit is drawn 0 to 9 (Next excludes 10), so leading zeros are possible, for example
    /// "0375". The TEXT column keeps them.
    /// </summary>
    private string GenerateDeviceKey(int length)
    {
        System.Random random = new System.Random();
        string key = "";
        for (int i = 0; i < length; i++)
        {
            key += random.Next(0, 10).ToString();
        }
        return key;
    }

    /* Playlist Management */
    public void AddPlaylistDB(PlaylistDataClass playlist, bool addDemoProfile)
    {
        // A null or empty name returns without inserting anything; the demo profile is then
        // skipped too.
        if (string.IsNullOrEmpty(playlist.playlist_name)) return;
        string cleanName = playlist.playlist_name.Replace("'", "''");

        // Only twelve columns are written. `dns_id`, `status` and the timestamp columns stay NULL.
        string sql = $@"INSERT INTO PlaylistDataDB (
            id, user_id, playlist_name, type, dns, username, password, reseller_code, m3u_url, epg, auth_token, activateDeviceCode
        ) VALUES (
            '{Esc(playlist.id)}', '{Esc(playlist.user_id)}', '{cleanName}', '{Esc(playlist.type)}', '{Esc(playlist.dns)}', 
            '{Esc(playlist.username)}', '{Esc(playlist.password)}', '{Esc(playlist.reseller_code)}', '{Esc(playlist.m3u_url)}', 
            '{Esc(playlist.epg)}', '{Esc(playlist.auth_token)}', '{Esc(playlist.activateDeviceCode)}'
        )";
        _SQLite_Execute(sql);

        if (addDemoProfile)
        {
            // Names may repeat, so the highest `local_id` with this name is taken as the row just
            // inserted.
            var rows = Query($"SELECT local_id FROM PlaylistDataDB WHERE playlist_name = '{cleanName}' ORDER BY local_id DESC LIMIT 1");
            if (rows.Count > 0)
            {
                // The demo profile links through the playlist's `local_id` as text, which is one
                // of the two keys DeletePlaylistDB uses to find profiles.
                string newPlaylistId = rows[0]["local_id"].ToString();
                ProfileDataClass demoProfile = new ProfileDataClass
                {
                    playlist_id = newPlaylistId,
                    profile_name = "demoProfile",
                    pin = "",
                    parental_pin = "",
                    profile_image = ""
                };
                AddProfileDB(demoProfile);
            }
        }
    }

    /// <summary>
    /// `profile_name` must not be null, because Replace is called on it directly; the other fields
    /// may be null and are stored as empty strings.
    /// </summary>
    public void AddProfileDB(ProfileDataClass profile)
    {
        string cleanName = profile.profile_name.Replace("'", "''");
        string sql = $@"INSERT INTO ProfileDataDB (
            profile_id, _id, deviceId, last_used, parental_pin, pin, playlist_id, profile_image, profile_name, user_id
        ) VALUES (
            '{Esc(profile.profile_id)}', '{Esc(profile._id)}', '{Esc(profile.deviceId)}', '{Esc(profile.last_used)}', 
            '{Esc(profile.parental_pin)}', '{Esc(profile.pin)}', '{Esc(profile.playlist_id)}', '{Esc(profile.profile_image)}', 
            '{cleanName}', '{Esc(profile.user_id)}'
        )";
        _SQLite_Execute(sql);
    }

    /// <summary>
    /// Reads every playlist. Columns that no insert writes, such as `dns_id` and `status`, are not
    /// mapped. A NULL `local_id` would become 0 through Convert.ToInt32.
    /// </summary>
    public List<PlaylistDataClass> GetAllPlaylistsDB()
    {
        var rows = Query("SELECT * FROM PlaylistDataDB");
        var list = new List<PlaylistDataClass>();
        foreach (var row in rows)
        {
            list.Add(new PlaylistDataClass
            {
                local_id = Convert.ToInt32(row["local_id"]),
                id = row["id"]?.ToString(),
                user_id = row["user_id"]?.ToString(),
                playlist_name = row["playlist_name"]?.ToString(),
                type = row["type"]?.ToString(),
                dns = row["dns"]?.ToString(),
                username = row["username"]?.ToString(),
                password = row["password"]?.ToString(),
                reseller_code = row["reseller_code"]?.ToString(),
                m3u_url = row["m3u_url"]?.ToString(),
                epg = row["epg"]?.ToString(),
                auth_token = row["auth_token"]?.ToString(),
                activateDeviceCode = row["activateDeviceCode"]?.ToString()
            });
        }
        return list;
    }

    /// <summary>
    /// Rewrites the same twelve columns AddPlaylistDB writes, for the row with this `local_id`. A
    /// null field becomes an empty string, and a null `playlist_name` throws. An unknown `local_id`
    /// updates nothing.
    /// </summary>
    public void UpdatePlaylistDB(int local_id, PlaylistDataClass pdc)
    {
        string cleanName = pdc.playlist_name.Replace("'", "''");
        string sql = $@"UPDATE PlaylistDataDB SET 
            id = '{Esc(pdc.id)}', user_id = '{Esc(pdc.user_id)}', playlist_name = '{cleanName}', type = '{Esc(pdc.type)}', dns = '{Esc(pdc.dns)}',
            username = '{Esc(pdc.username)}', password = '{Esc(pdc.password)}', reseller_code = '{Esc(pdc.reseller_code)}', m3u_url = '{Esc(pdc.m3u_url)}',
            epg = '{Esc(pdc.epg)}', auth_token = '{Esc(pdc.auth_token)}', activateDeviceCode = '{Esc(pdc.activateDeviceCode)}'
            WHERE local_id = {local_id}";
        _SQLite_Execute(sql);
    }

    /// <summary>
    /// Does nothing when no playlist has this `local_id`. The row is read first so its server `id`
    /// is known before the row is deleted.
    /// </summary>
    public void DeletePlaylistDB(int local_id)
    {
        var rows = Query($"SELECT * FROM PlaylistDataDB WHERE local_id = {local_id}");
        if (rows.Count > 0)
        {
            string serverId = rows[0]["id"]?.ToString();
            // Profiles may point to a playlist by server id or by local id, so both are cleared.
            // Each profile deletion also clears that profile's favorites.
            DeleteProfilesByPlaylistId(serverId);
            DeleteProfilesByPlaylistId(local_id.ToString());

            _SQLite_Execute($"DELETE FROM PlaylistDataDB WHERE local_id = {local_id}");
            // Categories and content are stored under the local id text, the same key
            // SaveCategoryDB and the Save*ContentDB methods receive from callers that use
            // `local_id`.
            DeleteCategoryDB(local_id.ToString(), "live");
            DeleteCategoryDB(local_id.ToString(), "movie");
            DeleteCategoryDB(local_id.ToString(), "series");
            DeleteLiveContentDB(local_id.ToString());
            DeleteMovieContentDB(local_id.ToString());
            DeleteSeriesContentDB(local_id.ToString());
        }
    }

    /// <summary>
    /// Counts playlists with exactly this name, so a result above 1 means duplicates.
    /// `playlistName` must not be null.
    /// </summary>
    public int ExistsPlaylistCountDB(string playlistName)
    {
        string cleanName = playlistName.Replace("'", "''");
        var rows = Query($"SELECT COUNT(*) as count FROM PlaylistDataDB WHERE playlist_name = '{cleanName}'");
        if (rows.Count > 0)
        {
            return Convert.ToInt32(rows[0]["count"]);
        }
        return 0;
    }

    /// <summary>
    /// COUNT(*) always yields one row, so the `rows.Count` check only guards against an empty list
    /// from a failed query.
    /// </summary>
    public bool PlaylistExistsDB(int local_id)
    {
        var rows = Query($"SELECT COUNT(*) as count FROM PlaylistDataDB WHERE local_id = {local_id}");
        return rows.Count > 0 && Convert.ToInt32(rows[0]["count"]) > 0;
    }

    /// <summary>
    /// Looks up the first playlist whose column `key` equals `value`, for example key "id" and
    /// value "abc". Returns null for a rejected column name or when nothing matches. A column
    /// missing from the table makes the query fail, which Query reports as no rows.
    /// </summary>
    public PlaylistDataClass GetPlaylistFromKeyDB(string key, string value)
    {
        if (!IsSafeColumnName(key)) return null;
        var rows = Query($"SELECT * FROM PlaylistDataDB WHERE {key} = '{Esc(value)}' LIMIT 1");
        if (rows.Count == 0) return null;

        var row = rows[0];
        return new PlaylistDataClass
        {
            local_id = Convert.ToInt32(row["local_id"]),
            id = row["id"]?.ToString(),
            user_id = row["user_id"]?.ToString(),
            playlist_name = row["playlist_name"]?.ToString(),
            type = row["type"]?.ToString(),
            dns = row["dns"]?.ToString(),
            username = row["username"]?.ToString(),
            password = row["password"]?.ToString(),
            reseller_code = row["reseller_code"]?.ToString(),
            m3u_url = row["m3u_url"]?.ToString(),
            epg = row["epg"]?.ToString(),
            auth_token = row["auth_token"]?.ToString(),
            activateDeviceCode = row["activateDeviceCode"]?.ToString()
        };
    }

    /* Profile Management */
    public void UpdateProfileDB(int local_id, string pin = null, string profileImage = null, string profileName = null)
    {
        List<string> sets = new List<string>();
        if (pin != null) sets.Add($"pin = '{Esc(pin)}'");
        if (profileImage != null) sets.Add($"profile_image = '{Esc(profileImage)}'");
        if (profileName != null) sets.Add($"profile_name = '{profileName.Replace("'", "''")}'");

        if (sets.Count > 0)
        {
            _SQLite_Execute($"UPDATE ProfileDataDB SET {string.Join(", ", sets)} WHERE local_id = {local_id}");
        }
    }

    /// <summary>
    /// Overwrites all ten profile columns. A null field is stored as an empty string, and a null
    /// `profile_name` throws.
    /// </summary>
    public void UpdateWholeProfileDB(int local_id, ProfileDataClass pdc)
    {
        string cleanName = pdc.profile_name.Replace("'", "''");
        string sql = $@"UPDATE ProfileDataDB SET 
            profile_id = '{Esc(pdc.profile_id)}', _id = '{Esc(pdc._id)}', deviceId = '{Esc(pdc.deviceId)}', last_used = '{Esc(pdc.last_used)}',
            parental_pin = '{Esc(pdc.parental_pin)}', pin = '{Esc(pdc.pin)}', playlist_id = '{Esc(pdc.playlist_id)}',
            profile_image = '{Esc(pdc.profile_image)}', profile_name = '{cleanName}', user_id = '{Esc(pdc.user_id)}'
            WHERE local_id = {local_id}";
        _SQLite_Execute(sql);
    }

    public void DeleteProfileDB(int local_id)
    {
        _SQLite_Execute($"DELETE FROM ProfileDataDB WHERE local_id = {local_id}");
    }

    /// <summary>
    /// Matches `playlist_id` as text exactly, so "12" does not match a profile saved with a server
    /// id. Each matching row is deleted one by one by its `local_id`.
    /// </summary>
    public void DeleteProfilesByPlaylistId(string playlistId)
    {
        var rows = Query($"SELECT * FROM ProfileDataDB WHERE playlist_id = '{Esc(playlistId)}'");
        foreach (var row in rows)
        {
            string localId = row["local_id"].ToString();
            string profileId = row["profile_id"]?.ToString();
            _SQLite_Execute($"DELETE FROM ProfileDataDB WHERE local_id = {localId}");
            // Favorites are keyed by the profile's `profile_id`, so a profile without one has no
            // favorites removed through this branch.
            if (!string.IsNullOrEmpty(profileId))
            {
                DeleteFavoritesByProfileId(profileId);
            }
            DeleteFavoritesByProfileId(playlistId);
        }
    }

    /* ===== Profile Management ===== */
    public List<ProfileDataClass> GetAllProfileDB()
    {
        var rows = Query("SELECT * FROM ProfileDataDB");
        var list = new List<ProfileDataClass>();
        foreach (var row in rows)
        {
            list.Add(new ProfileDataClass
            {
                local_id = Convert.ToInt32(row["local_id"]),
                profile_id = row["profile_id"]?.ToString(),
                _id = row["_id"]?.ToString(),
                deviceId = row["deviceId"]?.ToString(),
                last_used = row["last_used"]?.ToString(),
                parental_pin = row["parental_pin"]?.ToString(),
                pin = row["pin"]?.ToString(),
                playlist_id = row["playlist_id"]?.ToString(),
                profile_image = row["profile_image"]?.ToString(),
                profile_name = row["profile_name"]?.ToString(),
                user_id = row["user_id"]?.ToString()
            });
        }
        return list;
    }

    /* ===== Category Management ===== */
    public void SaveCategoryDB(string playlistID, string streamType, List<CategoryDataClass> CategoryList)
    {
        _SQLite_Execute("BEGIN TRANSACTION");
        foreach (var c in CategoryList)
        {
            // A null `category_name` throws here, after BEGIN has run and before COMMIT.
            string cleanName = c.category_name.Replace("'", "''");
            // `parent_id` is an int and goes in unquoted.
            _SQLite_Execute($@"INSERT INTO CategoryDataDB (playlist_id, stream_type, category_id, category_name, parent_id) 
                VALUES ('{Esc(playlistID)}', '{Esc(streamType)}', '{Esc(c.category_id)}', '{cleanName}', {c.parent_id})");
        }
        _SQLite_Execute("COMMIT");
    }

    /// <summary>
    /// Returns categories in whatever order SQLite yields them. A NULL `parent_id` is read as 0.
    /// </summary>
    public List<CategoryDataClass> GetCategoryDB(string playlistId, string streamType)
    {
        var rows = Query($"SELECT * FROM CategoryDataDB WHERE playlist_id = '{Esc(playlistId)}' AND stream_type = '{Esc(streamType)}'");
        var list = new List<CategoryDataClass>();
        foreach (var row in rows)
        {
            list.Add(new CategoryDataClass
            {
                category_id = row["category_id"]?.ToString(),
                category_name = row["category_name"]?.ToString(),
                parent_id = Convert.ToInt32(row["parent_id"])
            });
        }
        return list;
    }

    /// <summary>
    /// `streamType` must match the exact string used when saving, such as "live", "movie" or
    /// "series" as DeletePlaylistDB passes.
    /// </summary>
    public void DeleteCategoryDB(string playlistID, string streamType)
    {
        _SQLite_Execute($"DELETE FROM CategoryDataDB WHERE playlist_id = '{Esc(playlistID)}' AND stream_type = '{Esc(streamType)}'");
    }

    /* ===== Content Management ===== */
    public void SaveLiveContentDB(string playlistID, List<LiveContentDataClass> liveList, int chunkSize = 500)
    {
        _SQLite_Execute("BEGIN TRANSACTION");
        foreach (var live in liveList)
        {
            string cleanName = live.name.Replace("'", "''");
            // A null list or links object serializes to the text "null", which reads back as null
            // rather than an empty list.
            string jsonCategories = JsonConvert.SerializeObject(live.categories);
            string jsonLinks = JsonConvert.SerializeObject(live.links);

            _SQLite_Execute($@"INSERT INTO LiveContentDataDB (playlist_id, num, name, stream_type, stream_id, stream_icon, epg_channel_id, added, is_adult, category_id, custom_sid, tv_archive, direct_source, tv_archive_duration, created_at, categories_json, links_json) 
                VALUES ('{Esc(playlistID)}', {live.num}, '{cleanName}', '{Esc(live.stream_type)}', '{Esc(live.stream_id)}', '{Esc(live.stream_icon)}', '{Esc(live.epg_channel_id)}', '{Esc(live.added)}', '{Esc(live.is_adult)}', '{Esc(live.category_id)}', '{Esc(live.custom_sid)}', {live.tv_archive}, '{Esc(live.direct_source)}', {live.tv_archive_duration}, '{Esc(live.created_at)}', '{Esc(jsonCategories)}', '{Esc(jsonLinks)}')");
        }
        _SQLite_Execute("COMMIT");
    }

    /// <summary>
    /// Rebuilds each record from its row. The JSON columns fall back to "[]" or "{}" only when the
    /// column itself is NULL. NULL integer columns become 0.
    /// </summary>
    public List<LiveContentDataClass> GetLiveContentDB(string playlistId)
    {
        var rows = Query($"SELECT * FROM LiveContentDataDB WHERE playlist_id = '{Esc(playlistId)}'");
        var list = new List<LiveContentDataClass>();
        foreach (var row in rows)
        {
            list.Add(new LiveContentDataClass
            {
                num = Convert.ToInt32(row["num"]),
                name = row["name"]?.ToString(),
                stream_type = row["stream_type"]?.ToString(),
                stream_id = row["stream_id"]?.ToString(),
                stream_icon = row["stream_icon"]?.ToString(),
                epg_channel_id = row["epg_channel_id"]?.ToString(),
                added = row["added"]?.ToString(),
                is_adult = row["is_adult"]?.ToString(),
                category_id = row["category_id"]?.ToString(),
                custom_sid = row["custom_sid"]?.ToString(),
                tv_archive = Convert.ToInt32(row["tv_archive"]),
                direct_source = row["direct_source"]?.ToString(),
                tv_archive_duration = Convert.ToInt32(row["tv_archive_duration"]),
                created_at = row["created_at"]?.ToString(),
                categories = JsonConvert.DeserializeObject<List<int>>(row["categories_json"]?.ToString() ?? "[]", _safeSettings),
                links = JsonConvert.DeserializeObject<LinksClass>(row["links_json"]?.ToString() ?? "{}", _safeSettings)
            });
        }
        return list;
    }

    /// <summary>
    /// Removes every live row for the playlist id text, with no category filter.
    /// </summary>
    public void DeleteLiveContentDB(string playlistID)
    {
        _SQLite_Execute($"DELETE FROM LiveContentDataDB WHERE playlist_id = '{Esc(playlistID)}'");
    }

    /// <summary>
    /// Same append-in-one-transaction pattern as SaveLiveContentDB.
    /// </summary>
    public void SaveMovieContentDB(string playlistID, List<MovieContentDataClass> movieList, int chunkSize = 500)
    {
        _SQLite_Execute("BEGIN TRANSACTION");
        foreach (var m in movieList)
        {
            string cleanName = m.name.Replace("'", "''");
            string jsonCategories = JsonConvert.SerializeObject(m.categories);
            string jsonLinks = JsonConvert.SerializeObject(m.links);

            // tmdb_id is nullable; a null is written as NULL.
            _SQLite_Execute($@"INSERT INTO MovieContentDataDB (playlist_id, num, name, stream_type, stream_id, tmdb_id, stream_icon, rating, rating_5based, added, is_adult, category_id, container_extension, custom_sid, direct_source, categories_json, links_json) 
                VALUES ('{Esc(playlistID)}', {m.num}, '{cleanName}', '{Esc(m.stream_type)}', '{Esc(m.stream_id)}', {m.tmdb_id?.ToString() ?? "NULL"}, '{Esc(m.stream_icon)}', '{Esc(m.rating)}', {m.rating_5based.ToString(CultureInfo.InvariantCulture)}, '{Esc(m.added)}', '{Esc(m.is_adult)}', '{Esc(m.category_id)}', '{Esc(m.container_extension)}', '{Esc(m.custom_sid)}', '{Esc(m.direct_source)}', '{Esc(jsonCategories)}', '{Esc(jsonLinks)}')");
        }
        _SQLite_Execute("COMMIT");
    }

    /// <summary>
    /// `tmdb_id` comes back as null only when the column is NULL. A NULL `rating_5based` reads as
    /// 0.
    /// </summary>
    public List<MovieContentDataClass> GetMovieContentDB(string playlistId)
    {
        var rows = Query($"SELECT * FROM MovieContentDataDB WHERE playlist_id = '{Esc(playlistId)}'");
        var list = new List<MovieContentDataClass>();
        foreach (var row in rows)
        {
            list.Add(new MovieContentDataClass
            {
                num = Convert.ToInt32(row["num"]),
                name = row["name"]?.ToString(),
                stream_type = row["stream_type"]?.ToString(),
                stream_id = row["stream_id"]?.ToString(),
                tmdb_id = row["tmdb_id"] != null ? (int?)Convert.ToInt32(row["tmdb_id"]) : null,
                stream_icon = row["stream_icon"]?.ToString(),
                rating = row["rating"]?.ToString(),
                rating_5based = Convert.ToSingle(row["rating_5based"]),
                added = row["added"]?.ToString(),
                is_adult = row["is_adult"]?.ToString(),
                category_id = row["category_id"]?.ToString(),
                container_extension = row["container_extension"]?.ToString(),
                custom_sid = row["custom_sid"]?.ToString(),
                direct_source = row["direct_source"]?.ToString(),
                categories = JsonConvert.DeserializeObject<List<int>>(row["categories_json"]?.ToString() ?? "[]", _safeSettings),
                links = JsonConvert.DeserializeObject<LinksClass>(row["links_json"]?.ToString() ?? "{}", _safeSettings)
            });
        }
        return list;
    }

    public void DeleteMovieContentDB(string playlistID)
    {
        _SQLite_Execute($"DELETE FROM MovieContentDataDB WHERE playlist_id = '{Esc(playlistID)}'");
    }

    /// <summary>
    /// Same pattern as SaveMovieContentDB, with series metadata columns.
    /// </summary>
    public void SaveSeriesContentDB(string playlistID, List<SeriesContentDataClass> seriesList, int chunkSize = 500)
    {
        _SQLite_Execute("BEGIN TRANSACTION");
        foreach (var s in seriesList)
        {
            string cleanName = s.name.Replace("'", "''");
            // Null `plot`, `cast` and `director` become empty strings before quoting; `name` gets
            // no such fallback and must be non-null.
            string cleanPlot = (s.plot ?? "").Replace("'", "''");
            string cleanCast = (s.cast ?? "").Replace("'", "''");
            string cleanDir = (s.director ?? "").Replace("'", "''");
            
            string jsonBackdrops = JsonConvert.SerializeObject(s.backdrop_path);
            string jsonCategories = JsonConvert.SerializeObject(s.categories);

            _SQLite_Execute($@"INSERT INTO SeriesContentDataDB (playlist_id, num, name, series_id, tmdb_id, cover, plot, cast, director, genre, releaseDate, last_modified, rating, rating_5based, youtube_trailer, episode_run_time, category_id, backdrop_path_json, categories_json) 
                VALUES ('{Esc(playlistID)}', {s.num}, '{cleanName}', '{Esc(s.series_id)}', {s.tmdb_id?.ToString() ?? "NULL"}, '{Esc(s.cover)}', '{cleanPlot}', '{cleanCast}', '{cleanDir}', '{Esc(s.genre)}', '{Esc(s.releaseDate)}', '{Esc(s.last_modified)}', '{Esc(s.rating)}', {s.rating_5based.ToString(CultureInfo.InvariantCulture)}, '{Esc(s.youtube_trailer)}', '{Esc(s.episode_run_time)}', '{Esc(s.category_id)}', '{Esc(jsonBackdrops)}', '{Esc(jsonCategories)}')");
        }
        _SQLite_Execute("COMMIT");
    }

    /// <summary>
    /// Backdrop paths and categories are decoded from their JSON columns. The other fields map one
    /// to one, with NULL numbers read as 0.
    /// </summary>
    public List<SeriesContentDataClass> GetSeriesContentDB(string playlistId)
    {
        var rows = Query($"SELECT * FROM SeriesContentDataDB WHERE playlist_id = '{Esc(playlistId)}'");
        var list = new List<SeriesContentDataClass>();
        foreach (var row in rows)
        {
            list.Add(new SeriesContentDataClass
            {
                num = Convert.ToInt32(row["num"]),
                name = row["name"]?.ToString(),
                series_id = row["series_id"]?.ToString(),
                tmdb_id = row["tmdb_id"] != null ? (int?)Convert.ToInt32(row["tmdb_id"]) : null,
                cover = row["cover"]?.ToString(),
                plot = row["plot"]?.ToString(),
                cast = row["cast"]?.ToString(),
                director = row["director"]?.ToString(),
                genre = row["genre"]?.ToString(),
                releaseDate = row["releaseDate"]?.ToString(),
                last_modified = row["last_modified"]?.ToString(),
                rating = row["rating"]?.ToString(),
                rating_5based = Convert.ToSingle(row["rating_5based"]),
                youtube_trailer = row["youtube_trailer"]?.ToString(),
                episode_run_time = row["episode_run_time"]?.ToString(),
                category_id = row["category_id"]?.ToString(),
                backdrop_path = JsonConvert.DeserializeObject<List<string>>(row["backdrop_path_json"]?.ToString() ?? "[]", _safeSettings),
                categories = JsonConvert.DeserializeObject<List<int>>(row["categories_json"]?.ToString() ?? "[]", _safeSettings)
            });
        }
        return list;
    }

    public void DeleteSeriesContentDB(string playlistID)
    {
        _SQLite_Execute($"DELETE FROM SeriesContentDataDB WHERE playlist_id = '{Esc(playlistID)}'");
    }

    /* ===== Favorite Management ===== */
    public void AddFavoriteDB(FavoriteDataClass favorite)
    {
        _SQLite_Execute($@"INSERT INTO FavoriteDataDB (_id, content_id, content_type, content_url, episode, favorite_id, imdb, profile_id, season, tmdb) 
            VALUES ('{Esc(favorite._id)}', '{Esc(favorite.content_id)}', '{Esc(favorite.content_type)}', '{Esc(favorite.content_url)}', '{Esc(favorite.episode)}', '{Esc(favorite.favorite_id)}', '{Esc(favorite.imdb)}', '{Esc(favorite.profile_id)}', '{Esc(favorite.season)}', '{Esc(favorite.tmdb)}')");
    }

    /// <summary>
    /// Deletes one favorite by the `local_id` that GetAllFavoritesDB returns.
    /// </summary>
    public void DeleteFevoriteDB(int local_id)
    {
        _SQLite_Execute($"DELETE FROM FavoriteDataDB WHERE local_id = {local_id}");
    }

    /// <summary>
    /// Removes every favorite whose `profile_id` text matches exactly; a null argument matches rows
    /// stored with an empty string.
    /// </summary>
    public void DeleteFavoritesByProfileId(string profileId)
    {
        _SQLite_Execute($"DELETE FROM FavoriteDataDB WHERE profile_id = '{Esc(profileId)}'");
    }

    /// <summary>
    /// Returns favorites for all profiles; callers filter by `profile_id` themselves.
    /// </summary>
    public List<FavoriteDataClass> GetAllFavoritesDB()
    {
        var rows = Query("SELECT * FROM FavoriteDataDB");
        var list = new List<FavoriteDataClass>();
        foreach (var row in rows)
        {
            list.Add(new FavoriteDataClass
            {
                local_id = Convert.ToInt32(row["local_id"]),
                _id = row["_id"]?.ToString(),
                content_id = row["content_id"]?.ToString(),
                content_type = row["content_type"]?.ToString(),
                content_url = row["content_url"]?.ToString(),
                episode = row["episode"]?.ToString(),
                favorite_id = row["favorite_id"]?.ToString(),
                imdb = row["imdb"]?.ToString(),
                profile_id = row["profile_id"]?.ToString(),
                season = row["season"]?.ToString(),
                tmdb = row["tmdb"]?.ToString()
            });
        }
        return list;
    }

    /// <summary>
    /// Releases the native connection when the component's GameObject is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        _SQLite_Close();
    }

    /// <summary>
    /// Shared by every DeserializeObject call in the read methods. The converter list is empty, so
    /// Json.NET's default handling applies. Being static readonly, it is built before any instance
    /// method can use it.
    /// </summary>
    private static readonly JsonSerializerSettings _safeSettings = new JsonSerializerSettings
    {
        Converters = new List<JsonConverter>()
    };
}
