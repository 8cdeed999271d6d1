/*
 * Keeps the app's local SQLite data through a SimpleSQLManager. On Awake it can wipe the content
 * tables once, creates every table, and loads or creates a stored device ID and key. Each nested
 * ...DB class is one table's row shape, and the public methods copy values between those rows and
 * the program's ...DataClass objects. Deleting a playlist also removes its profiles, those
 * profiles' favorites, and its categories and live, movie and series content, all found by
 * matching stored ID strings. Content is bulk-inserted in chunks and read back per playlist, and
 * failures there are logged rather than thrown.
 */
using SimpleSQL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// A MonoBehaviour so Unity creates it and runs Awake, which must finish before other code uses
/// Instance or the tables.
/// </summary>
public class LocalDB : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so with more than one LocalDB in a scene the last one to wake is
    /// the one exposed.
    /// </summary>
    public static LocalDB Instance { get; private set; }

    /// <summary>
    /// Assigned in the Inspector; every table operation in this class goes through it, so Awake
    /// fails if it is unset.
    /// </summary>
    public SimpleSQLManager dbManager;
    public LocalDBForWeb webDBManager;
    public LocalDBFortvOS tvosDBManager;

    /// <summary>
    /// Filled once in Awake from DeviceIDTable, so later reads here need no query; NonSerialized
    /// keeps Unity from saving the value with the scene.
    /// </summary>
    [NonSerialized]
    public string deviceIDCache;
    /// <summary>
    /// Filled once in Awake from DeviceKeyTable, in the same way as deviceIDCache.
    /// </summary>
    [NonSerialized]
    public string deviceKeyCache;


    /// <summary>
    /// Sets Instance first, then runs the one-time reset, then creates the tables; the device ID
    /// and key are created last, so their caches are ready once Awake returns.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        #region FirstTime Add all Tables data
        // GetInt returns 0 when the key was never set, so the drops run only on the first launch
        // (or after PlayerPrefs is cleared). The flag is set before the drops, so a failure
        // partway through is not retried.
        if (PlayerPrefs.GetInt("FirstTimeDBClear") == 0)
        {
            PlayerPrefs.SetInt("FirstTimeDBClear", 1);
            Debug.Log("Clear Local DataBase");
            // Clear the old table if needed
            dbManager.Execute("DROP TABLE IF EXISTS PlaylistDataDB");
            // DeviceIDTable and DeviceKeyTable are not in this list, so an existing device ID and
            // key survive the reset.
            dbManager.Execute("DROP TABLE IF EXISTS ProfileDataDB");
            dbManager.Execute("DROP TABLE IF EXISTS CategoryDataDB");
            dbManager.Execute("DROP TABLE IF EXISTS LiveContentDataDB");
            dbManager.Execute("DROP TABLE IF EXISTS MovieContentDataDB");
            dbManager.Execute("DROP TABLE IF EXISTS SeriesContentDataDB");
            dbManager.Execute("DROP TABLE IF EXISTS FavoriteDataDB");
        }
        #endregion FirstTime Add all Tables data

        // CreateTable is run on every launch, so these calls must not harm tables that already
        // hold data.
        Create_Playlist_TableDB();
        Create_Profile_TableDB();
        Create_Category_Content_TableDB();
        Create_Favorite_TableDB();
        // This also reads or creates the device ID and key, so it fills deviceIDCache and
        // deviceKeyCache as a side effect.
        Create_DeviceID_DeviceKey_TableDB();
    }

    private void Start() { }

    #region Manage - Device ID - Key
    /// <summary>
    /// One-column table; GetOrCreateDeviceID reads only its first row, so it acts as a single
    /// stored value.
    /// </summary>
    public class DeviceIDTable // store Device id
    {
        [PrimaryKey]
        public string DeviceID { get; set; }
    }

    /// <summary>
    /// One-column table that holds the single stored device key, read the same way as
    /// DeviceIDTable.
    /// </summary>
    public class DeviceKeyTable
    {
        [PrimaryKey]
        public string DeviceKey { get; set; }
    }

    /// <summary>
    /// Both tables are created before the get-or-create calls, because those calls query them right
    /// away.
    /// </summary>
    private void Create_DeviceID_DeviceKey_TableDB()
    {
        dbManager.CreateTable<DeviceIDTable>();
        dbManager.CreateTable<DeviceKeyTable>();

        // --- Device ID: Get or Create ---
        deviceIDCache = GetOrCreateDeviceID();

        // --- Device Key: Get or Create ---
        deviceKeyCache = GetOrCreateDeviceKey();
    }


    #region Device ID
    /// <summary>
    /// Returns the first stored ID when there is one. Only on an empty table does it generate and
    /// insert a new ID, so the ID stays the same across launches until the table is cleared.
    /// </summary>
    private string GetOrCreateDeviceID()
    {
        // Try to fetch existing Device ID
        List<DeviceIDTable> deviceIDs = dbManager.Query<DeviceIDTable>("SELECT * FROM DeviceIDTable LIMIT 1");

        // A missing table row gives an empty list, which falls through to generating a new ID.
        if (deviceIDs != null && deviceIDs.Count > 0)
        {
            return deviceIDs[0].DeviceID; // return existing
        }

        // No record found -> generate new
        string newID = GenerateDeviceID();

        DeviceIDTable row = new DeviceIDTable
        {
            DeviceID = newID
        };

        // The new ID is stored before it is returned, so the next launch takes the early-return
        // path.
        dbManager.Insert(row);

        return newID;
    }

    /// <summary>
    /// Builds a 14-digit decimal string: the milliseconds time mod 1,000,000,000 padded to 9
    /// digits, then a 5-digit random number.
    /// </summary>
    private string GenerateDeviceID()
    {
        // Time part (last 9 digits of epoch milliseconds)
        string timestamp = (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() % 1000000000).ToString("D9");

        // Random part (5 digits)
        int rnd = UnityEngine.Random.Range(10000, 99999);

        // For example, a remainder of 42 gives "000000042", and with rnd 12345 the ID is
        // "00000004212345". Random.Range's int upper bound is exclusive, so rnd runs from 10000 to
        // 99998 and always has 5 digits.
        return $"{timestamp}{rnd}"; // 14-digit Device ID
    }
    #endregion Device ID

    #region Device Key
    /// <summary>
    /// Works like GetOrCreateDeviceID: it returns the stored key when there is one, and otherwise
    /// creates a 4-digit key, stores it and returns it.
    /// </summary>
    private string GetOrCreateDeviceKey()
    {
        // Check for an existing key
        List<DeviceKeyTable> keys = dbManager.Query<DeviceKeyTable>("SELECT * FROM DeviceKeyTable LIMIT 1");

        if (keys != null && keys.Count > 0)
        {
            return keys[0].DeviceKey; // return existing key
        }

        // No key found -> generate a new one
        string newKey = GenerateDeviceKey(4); // 4-digit key

        DeviceKeyTable row = new DeviceKeyTable
        {
            DeviceKey = newKey
        };

        dbManager.Insert(row);

        return newKey;
    }

    /// <summary>
    /// Returns length decimal digits taken from a cryptographic generator. Leading zeros are kept,
    /// so a 4-digit key can be "0042", and a length of 0 returns an empty string.
    /// </summary>
    private string GenerateDeviceKey(int length)
    {
        string key = "";
        // The using block disposes the generator after the loop ends.
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            byte[] buffer = new byte[1];
            for (int i = 0; i < length; i++)
            {
                // Bytes 250 to 255 are drawn again so that only 0 to 249 are used. That range is
                // 25 full sets of ten, so each digit comes up from exactly 25 byte values and is
                // equally likely.
                do
                {
                    rng.GetBytes(buffer);
                } while (buffer[0] >= 250);
                // Building the string with += is fine here because length is small.
                key += (buffer[0] % 10).ToString(); // random digit 0-9
            }
        }
        return key;
    }

    #endregion Device Key

    #endregion Manage - Device ID - Key

    #region Playlist Data Base
    /// <summary>
    /// Playlist row. local_id is the local key that profiles and content refer to, while id is a
    /// separate string that may come from outside. Only the columns mapped below are written by the
    /// add and update methods.
    /// </summary>
    public class PlaylistDataDB
    {
        /// <summary>
        /// Filled in by the database on insert; callers of AddPlaylistDB do not supply it.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id

        // Backend/Web ID
        public string id { get; set; }
        public string user_id { get; set; }

        // Playlist info
        public string playlist_name { get; set; }
        public string type { get; set; }
        public string dns { get; set; }
        public string dns_id { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string reseller_code { get; set; }
        public string m3u_url { get; set; }
        public string epg { get; set; }
        public string user_agent { get; set; }
        public int status { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public string deleted_at { get; set; }
        public string auth_token { get; set; }
        public string activateDeviceCode { get; set; }
    }
    private void Create_Playlist_TableDB()
    {
        dbManager.CreateTable<PlaylistDataDB>();
    }
    /// <summary>
    /// Inserts a playlist when its name is non-empty and unused. It can also add a linked
    /// "demoProfile" whose playlist_id is the new row's local_id as text.
    /// </summary>
    public void AddPlaylistDB(PlaylistDataClass playlist, bool addDemoProfile)
    {
        // A null or empty name is dropped silently, with no log.
        if (string.IsNullOrEmpty(playlist.playlist_name))
        {
            return;
        }
        // This counts the rows that already have the same playlist name. Insertion stops when
        // there is any.
        if (ExistsPlaylistCountDB(playlist.playlist_name) > 0)
        {
            Debug.LogError("Playlist with name '" + playlist.playlist_name + "' already exists! Cannot insert duplicate.");
            return;
        }

        // status, dns_id, user_agent and the timestamp columns are not copied, so they keep their
        // default values in the new row.
        PlaylistDataDB p = new PlaylistDataDB
        {
            id = playlist.id,
            user_id = playlist.user_id,

            playlist_name = playlist.playlist_name,
            type = playlist.type,
            dns = playlist.dns,
            username = playlist.username,
            password = playlist.password,
            reseller_code = playlist.reseller_code,
            m3u_url = playlist.m3u_url,
            epg = playlist.epg,
            auth_token = playlist.auth_token,
            activateDeviceCode = playlist.activateDeviceCode
        };
        // The demo-profile step below reads p.local_id after this call, so it depends on Insert
        // having filled in the auto-increment key.
        dbManager.Insert(p);
        Debug.Log(p.playlist_name + " Playlist added");

        // Now Add Demo Profile Also
        if (addDemoProfile)
        {
            // Empty pin strings rather than nulls. The profile is linked by local_id, not by the
            // playlist's id string, which is why DeletePlaylistDB also deletes by local_id.
            ProfileDataClass demoProfile = new ProfileDataClass
            {
                playlist_id = p.local_id.ToString(),
                profile_name = "demoProfile",
                pin = "",
                parental_pin = "",
                profile_image = "",
            };
            AddProfileDB(demoProfile);
        }
    }
    /// <summary>
    /// Replaces the row with the given local_id with values from pdc. A local_id that does not
    /// exist is logged and nothing is written.
    /// </summary>
    public void UpdatePlaylistDB(int local_id, PlaylistDataClass pdc)
    {
        // Check if playlist exists
        var existingPlaylist = dbManager.Query<PlaylistDataDB>(
            "SELECT * FROM PlaylistDataDB WHERE local_id = ?", local_id
        ).FirstOrDefault();
        // This lookup only confirms the row exists; its loaded values are thrown away by the new
        // object below.
        if (existingPlaylist == null)
        {
            Debug.LogError(string.Format("Playlist '{0}' does not exist to update!", local_id));
            return;
        }

        // Map everything
        existingPlaylist = new PlaylistDataDB
        {
            local_id = local_id,

            id = pdc.id,
            user_id = pdc.user_id,

            playlist_name = pdc.playlist_name,
            type = pdc.type,
            dns = pdc.dns,
            username = pdc.username,
            password = pdc.password,
            reseller_code = pdc.reseller_code,
            m3u_url = pdc.m3u_url,
            epg = pdc.epg,
            auth_token = pdc.auth_token,
            activateDeviceCode = pdc.activateDeviceCode
        };

        // Written by primary key local_id. Columns not set in the new object, such as status,
        // dns_id, user_agent and the timestamps, are stored with their default values, so any
        // earlier values in them are replaced.
        dbManager.UpdateTable(existingPlaylist);
        Debug.Log(string.Format("Playlist '{0}' updated", local_id));
    }
    /// <summary>
    /// Deletes a playlist and everything that refers to it. Profiles, and through them favorites,
    /// go first, then the playlist row, then categories for each of the three stream types, then
    /// live, movie and series content.
    /// </summary>
    public void DeletePlaylistDB(int local_id)
    {
        if (PlaylistExistsDB(local_id))
        {
            PlaylistDataDB p = dbManager.Query<PlaylistDataDB>("SELECT * FROM PlaylistDataDB WHERE local_id = ?", local_id).FirstOrDefault();
            if (p != null)
            {
                // Profiles may hold either the playlist's id string or its local_id as text, so
                // both are tried. A null id matches no rows, because "= NULL" is never true in
                // SQL.
                DeleteProfilesByPlaylistId(p.id);
                DeleteProfilesByPlaylistId(local_id.ToString());
                // Only the playlist row itself is deleted through the row object; the other tables
                // are cleaned by playlist_id.
                dbManager.Delete(p);
                // The stream types "live", "movie" and "series" must match the strings callers
                // passed to SaveCategoryDB, or those categories stay behind.
                DeleteCategoryDB(local_id.ToString(), "live");
                DeleteCategoryDB(local_id.ToString(), "movie");
                DeleteCategoryDB(local_id.ToString(), "series");
                DeleteLiveContentDB(local_id.ToString());
                DeleteMovieContentDB(local_id.ToString());
                DeleteSeriesContentDB(local_id.ToString());
                Debug.Log(p.playlist_name + " Playlist deleted");
            }
        }
        else
        {
            Debug.LogError(string.Format("Playlist '{0}' is Not Exists to Delete!", local_id));
        }
    }
    /// <summary>
    /// Reads the whole table and copies every row, with the same column subset that AddPlaylistDB
    /// writes plus local_id. An empty table gives an empty list.
    /// </summary>
    public List<PlaylistDataClass> GetAllPlaylistsDB()
    {
        List<PlaylistDataClass> playlists = new List<PlaylistDataClass>();

        foreach (var p in dbManager.Table<PlaylistDataDB>().ToList())
        {
            PlaylistDataClass playlist = new PlaylistDataClass
            {
                local_id = p.local_id,
                id = p.id,
                user_id = p.user_id,

                playlist_name = p.playlist_name,
                type = p.type,
                dns = p.dns,
                username = p.username,
                password = p.password,
                reseller_code = p.reseller_code,
                m3u_url = p.m3u_url,
                epg = p.epg,
                auth_token = p.auth_token,
                activateDeviceCode = p.activateDeviceCode
            };
            playlists.Add(playlist);
        }
        return playlists;
    }

    /// <summary>
    /// Loads every row with this name and counts them in memory. The name is compared exactly by
    /// SQL equality, so a name that differs only in letter case counts as new.
    /// </summary>
    public int ExistsPlaylistCountDB(string playlistName)
    {
        return dbManager.Query<PlaylistDataDB>("SELECT * FROM PlaylistDataDB WHERE playlist_name = ?", playlistName).Count();
    }
    /// <summary>
    /// True when a row with this local_id exists; the rows are loaded and counted in memory.
    /// </summary>
    public bool PlaylistExistsDB(int local_id)
    {
        return dbManager.Query<PlaylistDataDB>("SELECT * FROM PlaylistDataDB WHERE local_id = ?", local_id).Count() > 0;
    }
    /// <summary>
    /// Finds the first playlist whose column key equals value and copies it out, or returns null.
    /// </summary>
    public PlaylistDataClass GetPlaylistFromKeyDB(string key, string value)
    {
        // Only real column names may be used as key
        if (string.IsNullOrEmpty(key) || typeof(PlaylistDataDB).GetProperty(key) == null)
            return null;

        // key is placed into the SQL text, so it must first match a PlaylistDataDB property name
        // exactly, case included; value is passed as a bound parameter. When several rows match,
        // which one comes first is not fixed because there is no ORDER BY.
        var playlist = dbManager.Query<PlaylistDataDB>(
            $"SELECT * FROM PlaylistDataDB WHERE {key} = ?", value
        ).FirstOrDefault();
        if (playlist == null)
            return null;

        // Map to PlaylistDataClass
        return new PlaylistDataClass
        {
            local_id = playlist.local_id,
            id = playlist.id,
            user_id = playlist.user_id,

            playlist_name = playlist.playlist_name,
            type = playlist.type,
            dns = playlist.dns,
            username = playlist.username,
            password = playlist.password,
            reseller_code = playlist.reseller_code,
            m3u_url = playlist.m3u_url,
            epg = playlist.epg,
            auth_token = playlist.auth_token,
            activateDeviceCode = playlist.activateDeviceCode
        };
    }
    #endregion Playlist Data Base

    #region Profile Data Base
    /// <summary>
    /// Profile row. playlist_id links a profile to a playlist by text, and profile_id is what
    /// favorites use to point back to the profile.
    /// </summary>
    private class ProfileDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id

        public string profile_id { get; set; }
        public string _id { get; set; }
        public string deviceId { get; set; }
        public string last_used { get; set; }
        public string parental_pin { get; set; }
        public string pin { get; set; }
        public string playlist_id { get; set; }
        public string profile_image { get; set; }
        public string profile_name { get; set; }
        public string user_id { get; set; }
    }
    private void Create_Profile_TableDB()
    {
        dbManager.CreateTable<ProfileDataDB>();
    }
    /// <summary>
    /// Inserts a profile when its name is non-empty. Duplicate names are allowed, and each insert
    /// gets a new local_id.
    /// </summary>
    public void AddProfileDB(ProfileDataClass profile)
    {
        // A null or empty profile_name is dropped silently.
        if (string.IsNullOrEmpty(profile.profile_name))
        {
            return;
        }

        ProfileDataDB p = new ProfileDataDB
        {
            profile_id = profile.profile_id,
            _id = profile._id,
            deviceId = profile.deviceId,
            last_used = profile.last_used,
            parental_pin = profile.parental_pin,
            pin = profile.pin,
            playlist_id = profile.playlist_id,
            profile_image = profile.profile_image,
            profile_name = profile.profile_name,
            user_id = profile.user_id
        };
        dbManager.Insert(p);
        Debug.Log(p.profile_name + " Profile added");
    }
    /// <summary>
    /// Partial update: each argument left null keeps the stored value, while an empty string does
    /// overwrite it. For example, UpdateProfileDB(3, pin: "1234") changes only the pin of the row
    /// with local_id 3.
    /// </summary>
    public void UpdateProfileDB(int local_id, string pin = null, string profileImage = null, string profileName = null)
    {
        // Fetch existing profile
        var existing = dbManager.Query<ProfileDataDB>(
            "SELECT * FROM ProfileDataDB WHERE local_id = ?", local_id).FirstOrDefault();

        if (existing == null)
        {
            Debug.LogError(string.Format("Profile '{0}' does not exist to update!", local_id));
            return;
        }

        // Update fields only if they are not null
        if (pin != null) existing.pin = pin;
        // Only these three fields can be changed here; UpdateWholeProfileDB replaces every column.
        if (profileImage != null) existing.profile_image = profileImage;
        if (profileName != null) existing.profile_name = profileName;

        // Update in DB
        dbManager.UpdateTable(existing);
        Debug.Log(string.Format("Profile '{0}' updated", local_id));
    }
    /// <summary>
    /// Replaces all columns of the profile with the given local_id using values from pdc, so fields
    /// that are null in pdc become null in the row. A missing row is logged and nothing is written.
    /// </summary>
    public void UpdateWholeProfileDB(int local_id, ProfileDataClass pdc)
    {
        // Check if profile exists
        var existingProfile = dbManager.Query<ProfileDataDB>(
            "SELECT * FROM ProfileDataDB WHERE local_id = ?", local_id
        ).FirstOrDefault();
        if (existingProfile == null)
        {
            Debug.LogError(string.Format("Profile '{0}' does not exist to update!", local_id));
            return;
        }

        // Update all fields
        existingProfile = new ProfileDataDB
        {
            local_id = local_id,
            profile_id = pdc.profile_id,
            _id = pdc._id,
            deviceId = pdc.deviceId,
            last_used = pdc.last_used,
            parental_pin = pdc.parental_pin,
            pin = pdc.pin,
            playlist_id = pdc.playlist_id,
            profile_image = pdc.profile_image,
            profile_name = pdc.profile_name,
            user_id = pdc.user_id,
        };

        // local_id is taken from the argument, not from pdc, so the key cannot change through this
        // call.
        dbManager.UpdateTable(existingProfile);
        Debug.Log(string.Format("Profile '{0}' updated", local_id));
    }

    /// <summary>
    /// Deletes one profile by local_id. Unlike DeleteProfilesByPlaylistId, it leaves that profile's
    /// favorites in place.
    /// </summary>
    public void DeleteProfileDB(int local_id)
    {
        // Find the profile
        var existing = dbManager.Query<ProfileDataDB>(
            "SELECT * FROM ProfileDataDB WHERE local_id = ?", local_id).FirstOrDefault();

        if (existing != null)
        {
            dbManager.Delete(existing);
            Debug.Log(string.Format("{0} Profile deleted!", existing.local_id));
        }
        else
        {
            Debug.LogError(string.Format("Profile '{0}' is Not Exists to Delete!", local_id));
        }
    }

    /// <summary>
    /// Deletes every profile whose playlist_id equals playlistId. For each one it also deletes its
    /// favorites. Private, and reached only from DeletePlaylistDB.
    /// </summary>
    private void DeleteProfilesByPlaylistId(string playlistId)
    {
        // Find all profiles for this playlist
        var profiles = dbManager.Query<ProfileDataDB>(
            "SELECT * FROM ProfileDataDB WHERE playlist_id = ?", playlistId);

        if (profiles != null && profiles.Count > 0)
        {
            foreach (var profile in profiles)
            {
                dbManager.Delete(profile);
                Debug.Log(string.Format("Profile {0} ({1}) deleted!", profile.local_id, profile.profile_name));
                // Favorites are matched by the profile's profile_id, and also by its playlist_id
                // below. After the first profile, the playlist_id pass finds nothing more to
                // delete.
                DeleteFavoritesByProfileId(profile.profile_id); //to profile_id favourite id delete
                DeleteFavoritesByProfileId(profile.playlist_id); //to user_type(playlist) favourite id delete
            }
        }
    }

    /// <summary>
    /// Copies every profile row out, local_id included, so callers can later pass it to the update
    /// and delete methods.
    /// </summary>
    public List<ProfileDataClass> GetAllProfileDB()
    {
        List<ProfileDataClass> profiles = new List<ProfileDataClass>();
        foreach (var p in dbManager.Table<ProfileDataDB>().ToList())
        {
            ProfileDataClass pr = new ProfileDataClass
            {
                local_id = p.local_id,

                _id = p._id,
                deviceId = p.deviceId,
                last_used = p.last_used,
                parental_pin = p.parental_pin,
                pin = p.pin,
                playlist_id = p.playlist_id,
                profile_id = p.profile_id,
                profile_image = p.profile_image,
                profile_name = p.profile_name,
                user_id = p.user_id,
            };
            profiles.Add(pr);
        }

        return profiles;
    }

    #endregion  Profile Data Base

    #region Content Data Base

    /// <summary>
    /// Creates all four content tables together; each is filled and cleared per playlist_id by the
    /// methods below.
    /// </summary>
    private void Create_Category_Content_TableDB()
    {
        dbManager.CreateTable<CategoryDataDB>();
        dbManager.CreateTable<LiveContentDataDB>();
        dbManager.CreateTable<MovieContentDataDB>();
        dbManager.CreateTable<SeriesContentDataDB>();
    }

    #region Category Class
    /// <summary>
    /// Category row, keyed locally by local_id. It is grouped by playlist_id plus stream_type, and
    /// category_id is the source's own identifier.
    /// </summary>
    private class CategoryDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id
        public string playlist_id { get; set; }
        public string stream_type { get; set; }
        public string category_id { get; set; }
        public string category_name { get; set; }
        public int parent_id { get; set; }
    }
    /// <summary>
    /// Converts every category and inserts them all in one InsertAll call. Rows are appended, not
    /// merged, so saving the same playlist and stream type twice stores two copies unless
    /// DeleteCategoryDB runs first.
    /// </summary>
    public void SaveCategoryDB(string playlistID, string streamType, List<CategoryDataClass> CategoryList)
    {
        try
        {
            List<CategoryDataDB> categories = new List<CategoryDataDB>();
            foreach (var cat in CategoryList) // to CategoryDataClass - Multiple Category is added
            {
                // Convert CategoryDataClass to CategoryDataDB
                CategoryDataDB categoryDB = new CategoryDataDB
                {
                    playlist_id = playlistID,
                    stream_type = streamType,
                    category_id = cat.category_id,
                    category_name = cat.category_name,
                    parent_id = cat.parent_id,
                };
                categories.Add(categoryDB);
            }
            // Any exception, including a null CategoryList, is caught and only logged, so callers
            // get no sign that the save failed.
            dbManager.InsertAll(categories); // all category is added in one time to db
        }
        catch (Exception ex)
        {
            Debug.LogError("SaveCategory failed in DB: " + ex.Message);
        }
    }
    /// <summary>
    /// Returns the categories for one playlist and stream type, without the local columns. It gives
    /// an empty list both when nothing matches and when the query throws.
    /// </summary>
    public List<CategoryDataClass> GetCategoryDB(string playlistId, string streamType)
    {
        List<CategoryDataClass> result = new List<CategoryDataClass>();

        try
        {
            var categories = dbManager.Query<CategoryDataDB>(
                "SELECT * FROM CategoryDataDB WHERE playlist_id = ? AND stream_type = ?",
                playlistId, streamType);

            foreach (var cat in categories)
            {
                // Convert DB model to your plugin model
                CategoryDataClass category = new CategoryDataClass
                {
                    category_id = cat.category_id,
                    category_name = cat.category_name,
                    parent_id = cat.parent_id,
                };
                result.Add(category);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GetCategoryDB failed: " + ex.Message);
        }

        return result;
    }
    /// <summary>
    /// Removes all categories for the playlist and stream type with one SQL DELETE. No matching
    /// rows is not an error, and the success message is logged either way.
    /// </summary>
    public void DeleteCategoryDB(string playlistID, string streamType)
    {
        try
        {
            dbManager.Execute("DELETE FROM CategoryDataDB WHERE playlist_id = ? AND stream_type = ?",
                                    playlistID, streamType);
            Debug.Log("Deleted categories for playlist " + playlistID + " and streamType " + streamType);
        }
        catch (Exception ex)
        {
            Debug.LogError("DeleteCategoryDB failed: " + ex.Message);
        }
    }
    #endregion Category Class

    #region Live Class
    /// <summary>
    /// Live channel row. The list-like fields are stored as JSON text columns, because the table
    /// holds only simple values.
    /// </summary>
    private class LiveContentDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id
        public string playlist_id { get; set; }
        public int num { get; set; }
        public string name { get; set; }
        public string stream_type { get; set; }
        public string stream_id { get; set; }
        public string stream_icon { get; set; }
        public string epg_channel_id { get; set; }
        public string added { get; set; }
        public string is_adult { get; set; }
        public string category_id { get; set; }
        public string custom_sid { get; set; }
        public int tv_archive { get; set; }
        public string direct_source { get; set; }
        public int tv_archive_duration { get; set; }
        public string created_at { get; set; }
        /// <summary>
        /// The categories property below reads and writes this column; each get parses the JSON
        /// again and returns a new list, so changes made to that list are not saved.
        /// </summary>
        public string categories_json { get; set; }  // store the list as JSON
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public List<int> categories
        {
            // An empty or null column gives a new empty list. A stored JSON "null", which
            // SerializeObject writes for a null list, parses back to null instead.
            get
            {
                if (!string.IsNullOrEmpty(categories_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(categories_json);
                return new List<int>();
            }
            set { categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
        /// <summary>
        /// Stored form of links; the links property parses it again on every get, the same way
        /// categories does.
        /// </summary>
        public string links_json { get; set; }
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public LinksClass links
        {
            get
            {
                if (!string.IsNullOrEmpty(links_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<LinksClass>(links_json);
                return new LinksClass();
            }
            set { links_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
    }
    /// <summary>
    /// Inserts live rows in groups of chunkSize, which must be positive. For example, 1200 items
    /// with the default 500 are inserted as 500, 500 and 200.
    /// </summary>
    public void SaveLiveContentDB(string playlistID, List<LiveContentDataClass> liveList, int chunkSize = 500)
    {
        try
        {
            int total = liveList.Count;

            for (int i = 0; i < total; i += chunkSize)
            {
                var chunk = new List<LiveContentDataDB>();
                // Trims the last group to the items that are left: at i = 1000 of 1200, count is
                // Min(500, 200) = 200.
                int count = Mathf.Min(chunkSize, total - i);

                for (int j = 0; j < count; j++)
                {
                    var live = liveList[i + j];
                    var liveDB = new LiveContentDataDB
                    {
                        playlist_id = playlistID,

                        num = live.num,
                        name = live.name,
                        stream_type = live.stream_type,
                        stream_id = live.stream_id,
                        stream_icon = live.stream_icon,
                        epg_channel_id = live.epg_channel_id,
                        added = live.added,
                        is_adult = live.is_adult,
                        category_id = live.category_id,
                        custom_sid = live.custom_sid,
                        tv_archive = live.tv_archive,
                        direct_source = live.direct_source,
                        tv_archive_duration = live.tv_archive_duration,
                        created_at = live.created_at,
                        categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(live.categories),
                        links_json = Newtonsoft.Json.JsonConvert.SerializeObject(live.links),
                    };

                    chunk.Add(liveDB);
                }

                // The catch only logs, so groups inserted before a failure are not removed here.
                // As with categories, nothing is deduplicated, so clear the playlist's content
                // before saving it again.
                dbManager.InsertAll(chunk);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("SaveLiveContent failed in DB: " + ex.Message);
        }
    }
    /// <summary>
    /// Returns the live items for one playlist as LiveContentDataClass objects, parsing categories
    /// and links from JSON. It gives an empty list on no match or on error.
    /// </summary>
    public List<LiveContentDataClass> GetLiveContentDB(string playlistId)
    {
        List<LiveContentDataClass> result = new List<LiveContentDataClass>();
        try
        {
            var liveDBList = dbManager.Query<LiveContentDataDB>("SELECT * FROM LiveContentDataDB WHERE playlist_id = ?", playlistId);

            foreach (var liveDB in liveDBList)
            {
                var liveClass = new LiveContentDataClass
                {
                    num = liveDB.num,
                    name = liveDB.name,
                    stream_type = liveDB.stream_type,
                    stream_id = liveDB.stream_id,
                    stream_icon = liveDB.stream_icon,
                    epg_channel_id = liveDB.epg_channel_id,
                    added = liveDB.added,
                    is_adult = liveDB.is_adult,
                    category_id = liveDB.category_id,
                    custom_sid = liveDB.custom_sid,
                    tv_archive = liveDB.tv_archive,
                    direct_source = liveDB.direct_source,
                    tv_archive_duration = liveDB.tv_archive_duration,
                    created_at = liveDB.created_at,
                    categories = liveDB.categories,
                    links = liveDB.links,
                };

                result.Add(liveClass);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GetLiveContentDB failed: " + ex.Message);
        }

        return result;
    }
    /// <summary>
    /// Deletes all live rows for the playlist with one statement. No matching rows is not an error,
    /// and failures are logged, not thrown.
    /// </summary>
    public void DeleteLiveContentDB(string playlistID)
    {
        try
        {
            dbManager.Execute("DELETE FROM LiveContentDataDB WHERE playlist_id = ?",
                                    playlistID);
            Debug.Log("Deleted live content for playlist " + playlistID);
        }
        catch (Exception ex)
        {
            Debug.LogError("DeleteLiveContentDB failed: " + ex.Message);
        }
    }
    #endregion  Live Class

    #region Movie Class
    /// <summary>
    /// Movie row, stored the same way as LiveContentDataDB with JSON text for categories and links.
    /// </summary>
    private class MovieContentDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id
        public string playlist_id { get; set; }
        public int num { get; set; }
        public string name { get; set; }
        public string stream_type { get; set; }
        public string stream_id { get; set; }
        /// <summary>
        /// Nullable, so a missing value is stored as NULL and comes back as null rather than 0.
        /// </summary>
        public int? tmdb_id { get; set; }
        public string stream_icon { get; set; }
        public string rating { get; set; }
        public float rating_5based { get; set; }
        public string added { get; set; }
        public string is_adult { get; set; }
        public string category_id { get; set; }
        public string container_extension { get; set; }
        public string custom_sid { get; set; }
        public string direct_source { get; set; }
        public string categories_json { get; set; }  // store the list as JSON
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public List<int> categories
        {
            get
            {
                if (!string.IsNullOrEmpty(categories_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(categories_json);
                return new List<int>();
            }
            set { categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
        public string links_json { get; set; }
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public LinksClass links
        {
            get
            {
                if (!string.IsNullOrEmpty(links_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<LinksClass>(links_json);
                return new LinksClass();
            }
            set { links_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
    }
    /// <summary>
    /// Inserts movies in groups of chunkSize, using the same chunk arithmetic and failure behaviour
    /// as SaveLiveContentDB.
    /// </summary>
    public void SaveMovieContentDB(string playlistID, List<MovieContentDataClass> movieList, int chunkSize = 500)
    {
        try
        {
            int total = movieList.Count;

            for (int i = 0; i < total; i += chunkSize)
            {
                var chunk = new List<MovieContentDataDB>();
                int count = Mathf.Min(chunkSize, total - i);

                for (int j = 0; j < count; j++)
                {
                    var movie = movieList[i + j];
                    var movieDB = new MovieContentDataDB
                    {
                        playlist_id = playlistID,

                        num = movie.num,
                        name = movie.name,
                        stream_type = movie.stream_type,
                        stream_id = movie.stream_id,
                        tmdb_id = movie.tmdb_id,
                        stream_icon = movie.stream_icon,
                        rating = movie.rating,
                        rating_5based = movie.rating_5based,
                        added = movie.added,
                        is_adult = movie.is_adult,
                        category_id = movie.category_id,
                        container_extension = movie.container_extension,
                        custom_sid = movie.custom_sid,
                        direct_source = movie.direct_source,
                        categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(movie.categories),
                        links_json = Newtonsoft.Json.JsonConvert.SerializeObject(movie.links),
                    };

                    chunk.Add(movieDB);
                }

                dbManager.InsertAll(chunk);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("SaveMovieContent failed in DB: " + ex.Message);
        }
    }
    /// <summary>
    /// Returns the movie items for one playlist, without the local columns. It gives an empty list
    /// on no match or on error.
    /// </summary>
    public List<MovieContentDataClass> GetMovieContentDB(string playlistId)
    {
        List<MovieContentDataClass> result = new List<MovieContentDataClass>();
        try
        {
            var movieDBList = dbManager.Query<MovieContentDataDB>(
                "SELECT * FROM MovieContentDataDB WHERE playlist_id = ?", playlistId);

            foreach (var movieDB in movieDBList)
            {
                var movieClass = new MovieContentDataClass
                {
                    num = movieDB.num,
                    name = movieDB.name,
                    stream_type = movieDB.stream_type,
                    stream_id = movieDB.stream_id,
                    tmdb_id = movieDB.tmdb_id,
                    stream_icon = movieDB.stream_icon,
                    rating = movieDB.rating,
                    rating_5based = movieDB.rating_5based,
                    added = movieDB.added,
                    is_adult = movieDB.is_adult,
                    category_id = movieDB.category_id,
                    container_extension = movieDB.container_extension,
                    custom_sid = movieDB.custom_sid,
                    direct_source = movieDB.direct_source,
                    categories = movieDB.categories,
                    links = movieDB.links,
                };

                result.Add(movieClass);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GetMovieContentDB failed: " + ex.Message);
        }

        return result;
    }
    /// <summary>
    /// Deletes all movie rows for the playlist; a failure is only logged.
    /// </summary>
    public void DeleteMovieContentDB(string playlistID)
    {
        try
        {
            dbManager.Execute("DELETE FROM MovieContentDataDB WHERE playlist_id = ?",
                                    playlistID);
            Debug.Log("Deleted movie content for playlist " + playlistID);
        }
        catch (Exception ex)
        {
            Debug.LogError("DeleteMovieContentDB failed: " + ex.Message);
        }
    }
    #endregion Movie Class

    #region Series Class
    /// <summary>
    /// Series row. backdrop_path and categories are both stored as JSON text.
    /// </summary>
    public class SeriesContentDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id
        public string playlist_id { get; set; }
        public int num { get; set; }
        public string name { get; set; }
        public string series_id { get; set; }
        public int? tmdb_id { get; set; }
        public string cover { get; set; }
        public string plot { get; set; }
        public string cast { get; set; }
        public string director { get; set; }
        public string genre { get; set; }
        public string releaseDate { get; set; }
        public string last_modified { get; set; }
        public string rating { get; set; }
        public float rating_5based { get; set; }
        public string youtube_trailer { get; set; }
        public string episode_run_time { get; set; }
        public string category_id { get; set; }
        /// <summary>
        /// Holds a JSON array of strings; the backdrop_path property below parses it on every get.
        /// </summary>
        public string backdrop_path_json { get; set; } // store the list as JSON
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public List<string> backdrop_path
        {
            get
            {
                if (!string.IsNullOrEmpty(backdrop_path_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(backdrop_path_json);
                return new List<string>();
            }
            set { backdrop_path_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
        public string categories_json { get; set; }  // store the list as JSON
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public List<int> categories
        {
            get
            {
                if (!string.IsNullOrEmpty(categories_json))
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(categories_json);
                return new List<int>();
            }
            set { categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(value); }
        }
    }
    /// <summary>
    /// Inserts series in groups of chunkSize, using the same chunk arithmetic and failure behaviour
    /// as SaveLiveContentDB.
    /// </summary>
    public void SaveSeriesContentDB(string playlistID, List<SeriesContentDataClass> seriesList, int chunkSize = 500)
    {
        try
        {
            int total = seriesList.Count;

            for (int i = 0; i < total; i += chunkSize)
            {
                var chunk = new List<SeriesContentDataDB>();
                int count = UnityEngine.Mathf.Min(chunkSize, total - i);

                for (int j = 0; j < count; j++)
                {
                    var series = seriesList[i + j];
                    var seriesDB = new SeriesContentDataDB
                    {
                        playlist_id = playlistID,

                        num = series.num,
                        name = series.name,
                        series_id = series.series_id,
                        tmdb_id = series.tmdb_id,
                        cover = series.cover,
                        plot = series.plot,
                        cast = series.cast,
                        director = series.director,
                        genre = series.genre,
                        releaseDate = series.releaseDate,
                        last_modified = series.last_modified,
                        rating = series.rating,
                        rating_5based = series.rating_5based,
                        youtube_trailer = series.youtube_trailer,
                        episode_run_time = series.episode_run_time,
                        category_id = series.category_id,
                        backdrop_path_json = Newtonsoft.Json.JsonConvert.SerializeObject(series.backdrop_path),
                        categories_json = Newtonsoft.Json.JsonConvert.SerializeObject(series.categories),
                    };

                    chunk.Add(seriesDB);
                }

                dbManager.InsertAll(chunk);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("SaveSeriesContent failed in DB: " + ex.Message);
        }
    }
    /// <summary>
    /// Returns the series items for one playlist, parsing backdrop_path and categories from JSON.
    /// It gives an empty list on no match or on error.
    /// </summary>
    public List<SeriesContentDataClass> GetSeriesContentDB(string playlistId)
    {
        List<SeriesContentDataClass> result = new List<SeriesContentDataClass>();
        try
        {
            var seriesDBList = dbManager.Query<SeriesContentDataDB>(
                "SELECT * FROM SeriesContentDataDB WHERE playlist_id = ?", playlistId);

            foreach (var seriesDB in seriesDBList)
            {
                var seriesClass = new SeriesContentDataClass
                {
                    num = seriesDB.num,
                    name = seriesDB.name,
                    series_id = seriesDB.series_id,
                    tmdb_id = seriesDB.tmdb_id,
                    cover = seriesDB.cover,
                    plot = seriesDB.plot,
                    cast = seriesDB.cast,
                    director = seriesDB.director,
                    genre = seriesDB.genre,
                    releaseDate = seriesDB.releaseDate,
                    last_modified = seriesDB.last_modified,
                    rating = seriesDB.rating,
                    rating_5based = seriesDB.rating_5based,
                    backdrop_path = seriesDB.backdrop_path,
                    youtube_trailer = seriesDB.youtube_trailer,
                    episode_run_time = seriesDB.episode_run_time,
                    category_id = seriesDB.category_id,
                    categories = seriesDB.categories,
                };

                result.Add(seriesClass);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GetSeriesContentDB failed: " + ex.Message);
        }

        return result;
    }
    /// <summary>
    /// Deletes all series rows for the playlist; a failure is only logged.
    /// </summary>
    public void DeleteSeriesContentDB(string playlistID)
    {
        try
        {
            dbManager.Execute("DELETE FROM SeriesContentDataDB WHERE playlist_id = ?",
                                    playlistID);
            Debug.Log("Deleted series content for playlist " + playlistID);
        }
        catch (Exception ex)
        {
            Debug.LogError("DeleteSeriesContentDB failed: " + ex.Message);
        }
    }
    #endregion Series Class

    #endregion Content Data Base

    #region  Favorite Data Base
    /// <summary>
    /// Favorite row. profile_id links it to a profile and is the only column that deletes match on
    /// besides local_id.
    /// </summary>
    private class FavoriteDataDB
    {
        [PrimaryKey, AutoIncrement]
        public int local_id { get; set; } // auto-incremental local DB id
        public string _id { get; set; }
        public string content_id { get; set; }
        public string content_type { get; set; }
        public string content_url { get; set; }
        public string episode { get; set; }
        public string favorite_id { get; set; }
        public string imdb { get; set; }
        public string profile_id { get; set; }
        public string season { get; set; }
        public string tmdb { get; set; }
    }
    private void Create_Favorite_TableDB()
    {
        dbManager.CreateTable<FavoriteDataDB>();
    }
    /// <summary>
    /// Inserts one favorite with no duplicate check, so adding the same content twice for a profile
    /// stores two rows.
    /// </summary>
    public void AddFavoriteDB(FavoriteDataClass favorite)
    {
        FavoriteDataDB f = new FavoriteDataDB
        {
            _id = favorite._id,
            content_id = favorite.content_id,
            content_type = favorite.content_type,
            content_url = favorite.content_url,
            episode = favorite.episode,
            favorite_id = favorite.favorite_id,
            imdb = favorite.imdb,
            profile_id = favorite.profile_id,
            season = favorite.season,
            tmdb = favorite.tmdb
        };
        dbManager.Insert(f);
        Debug.Log(f.profile_id + "-" + f.content_type + "-" + f.content_id + " Favorite added");
    }
    /// <summary>
    /// Deletes one favorite by local_id and logs an error when no row has that key.
    /// </summary>
    public void DeleteFevoriteDB(int local_id)
    {
        // Find the favorite
        var favoriteToDelete = dbManager.Query<FavoriteDataDB>(
            "SELECT * FROM FavoriteDataDB WHERE local_id = ?", local_id).FirstOrDefault();

        if (favoriteToDelete != null)
        {
            dbManager.Delete(favoriteToDelete);
            Debug.Log(string.Format("{0} Favorite deleted", favoriteToDelete.local_id));
        }
        else
        {
            Debug.LogError(string.Format("Profile '{0}' is Not Exists to Delete!", local_id));
        }
    }
    /// <summary>
    /// Deletes every favorite whose profile_id equals profileId. No match does nothing, and a null
    /// profileId matches nothing.
    /// </summary>
    public void DeleteFavoritesByProfileId(string profileId)
    {
        // Find all favorites for this profile
        var favorites = dbManager.Query<FavoriteDataDB>(
            "SELECT * FROM FavoriteDataDB WHERE profile_id = ?", profileId);

        if (favorites != null && favorites.Count > 0)
        {
            foreach (var favorite in favorites)
            {
                dbManager.Delete(favorite);
                Debug.Log(string.Format("Favorite {0} deleted", favorite.local_id));
            }
        }
    }

    /// <summary>
    /// Reads the whole favorites table, local_id included, and copies every row out. The count is
    /// logged on every call.
    /// </summary>
    public List<FavoriteDataClass> GetAllFavoritesDB()
    {
        List<FavoriteDataClass> favorites = new List<FavoriteDataClass>();
        foreach (var p in dbManager.Table<FavoriteDataDB>().ToList())
        {
            FavoriteDataClass fc = new FavoriteDataClass
            {
                local_id = p.local_id,
                _id = p._id,
                content_id = p.content_id,
                content_type = p.content_type,
                content_url = p.content_url,
                episode = p.episode,
                favorite_id = p.favorite_id,
                imdb = p.imdb,
                profile_id = p.profile_id,
                season = p.season,
                tmdb = p.tmdb
            };
            favorites.Add(fc);
        }

        Debug.Log(string.Format("Get {0} favorites form DB", favorites.Count));
        return favorites;
    }

    #endregion  Favorite Data Base
}
