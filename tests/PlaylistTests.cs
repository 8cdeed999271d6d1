using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using Xunit;

/// <summary>
/// Playlist tests. Server accounts, panels and codes are changed only under App.Server.Gate and
/// restored in finally blocks.
/// </summary>
public class PlaylistTests
{
    private static PlaylistDataClass Stored(string name)
    {
        // Returns the stored playlist with this name, or null when there is none.
        return LocalDB.Instance.GetAllPlaylistsDB().Find(p => p.playlist_name == name);
    }

    /// <summary>Opens the code login and submits the code.</summary>
    private static App Code(App app, string code)
    {
        // Option 5 is the code login. The wait gives the code check time to answer.
        app.Do("call AllLoginManager.Button_LoginOption 5", "type AllLoginManager.usernameInput " + code, "call AllLoginManager.Button_Submit", "wait 1");
        return app;
    }

    /// <summary>Logs in as alice from the first run: her cloud playlist is listed.</summary>
    private static App ToAliceList()
    {
        var app = new App().FirstRun();
        app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1",
            "type PurpleLoginManager.email alice@example.com", "type PurpleLoginManager.password secret123",
            "call PurpleLoginManager.Button_Submit", "wait 3");
        return app;
    }

    /// <summary>Runs the action, then gives alice back only her own cloud playlist.</summary>
    private static void WithAlice(Action action)
    {
        try
        {
            action();
        }
        finally
        {
            // Removes every cloud playlist of the first account except 301, so playlists added by
            // a test are not seen by the next one, even when the action throws.
            lock (App.Server.Gate) App.Server.Accounts.accounts[0].playlists.RemoveAll(p => p.id != "301");
        }
    }

    [Fact]
    public void AddsAnXtreamPlaylistButNotWithAWrongPassword()
    {
        var app = new App().ToLoginOptions().AddXtream(password: "wrong");
        Assert.Equal("Something went wrong, please try again later.", app.Show("ToastMessage.toastText"));
        // A rejected login must store nothing locally.
        Assert.Empty(LocalDB.Instance.GetAllPlaylistsDB());

        app.Do("type AllLoginManager.passwordInput demo123", "call AllLoginManager.Button_Submit", "wait 1.5");
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        // The server address is shown masked, and "Local" marks a playlist that is not in the
        // cloud.
        Assert.Contains("Demo | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));
        PlaylistDataClass p = Stored("Demo");
        Assert.Equal(("1", "demo", "demo123", App.Server.BaseUrl), (p.type, p.username, p.password, p.dns));

        app.AddXtream();
        // A second playlist with the same name is refused, and only one stays stored.
        Assert.Equal("A playlist with this name already exists.", app.Show("ToastMessage.toastText"));
        Assert.Single(LocalDB.Instance.GetAllPlaylistsDB());

        // A password with characters that a query string reserves reaches the panel as typed.
        var sam = new IptvAccount { username = "sam", password = "p&ss+1", status = "Active", expires_in_days = 30 };
        // The account is added on the panel for this test only and removed in the finally block.
        lock (App.Server.Gate) App.Server.Panels.iptv_accounts.Add(sam);
        try
        {
            app.AddXtream("Sam", "sam", "p&ss+1");
            Assert.Equal("p&ss+1", Stored("Sam").password);
            app.Do("click PlaylistButtonPrefab#1.playlistButton", "wait 2",
                "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2");
            Assert.Equal("Sam", app.Show("ProfileManager.openPlaylist.playlist_name"));
            Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
            // Six live items stored under Sam's local_id show that the panel accepted the password
            // exactly as typed.
            Assert.Equal(6, LocalDB.Instance.GetLiveContentDB(Stored("Sam").local_id.ToString()).Count);
        }
        finally
        {
            lock (App.Server.Gate) App.Server.Panels.iptv_accounts.Remove(sam);
        }
    }

    [Fact]
    public void AddsAnM3UPlaylistButNotAUrlThatIsNotM3U()
    {
        var app = new App().ToLoginOptions();
        // The /ip address answers something that is not an M3U list, so adding it fails.
        app.Do("call AllLoginManager.Button_LoginOption 2", "type AllLoginManager.playlistNameInput Tv", "type AllLoginManager.usernameInput " + App.Server.BaseUrl + "/ip",
            "call AllLoginManager.Button_Submit", "wait 1");
        Assert.Equal("Something went wrong, please try again later.", app.Show("ToastMessage.toastText"));

        string url = App.Server.BaseUrl + "/get.php?username=demo&password=demo123&type=m3u_plus&output=ts";
        string epg = App.Server.BaseUrl + "/xmltv.php?username=demo&password=demo123";
        app.Do("type AllLoginManager.usernameInput " + url, "type AllLoginManager.urlInput " + epg, "call AllLoginManager.Button_Submit", "wait 1.5");
        Assert.Contains("Tv | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));
        // Type "2" is M3U. The playlist URL and the EPG URL are stored unchanged.
        Assert.Equal(("2", url, epg), (Stored("Tv").type, Stored("Tv").m3u_url, Stored("Tv").epg));
    }

    [Fact]
    public void AddsAOneStreamPlaylistWithItsToken()
    {
        var app = new App().ToLoginOptions();
        app.Do("call AllLoginManager.Button_LoginOption 4", "type AllLoginManager.playlistNameInput One", "type AllLoginManager.usernameInput demo",
            "type AllLoginManager.passwordInput demo123", "type AllLoginManager.urlInput " + App.Server.BaseUrl, "call AllLoginManager.Button_Submit", "wait 1.5");
        Assert.Contains("One | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));
        Assert.Equal("4", Stored("One").type);
        // The one-stream login must store the token it receives.
        Assert.NotEmpty(Stored("One").auth_token);
    }

    [Fact]
    public void CodeLoginWithTheServerDropdownAndChangeCode()
    {
        var app = Code(new App().ToLoginOptions(), "NOPE");
        Assert.Equal("This code is not valid.", app.Show("ToastMessage.toastText"));

        Code(app, "XTREAM1");
        Assert.Equal("Login", app.Show("AllLoginManager.loginTitle"));
        // XTREAM1 offers a server dropdown, and its second option is the EU server.
        Assert.Equal("EU Server", app.Show("AllLoginManager.serverSelectDropdown.options[1].text"));
        app.Do("call AllLoginManager.Button_ChangeCode");
        Assert.Equal("Login With Code", app.Show("AllLoginManager.loginTitle"));

        // The code is entered again after Button_ChangeCode has returned to the code form.
        Code(app, "XTREAM1").Do("type AllLoginManager.playlistNameInput Code", "type AllLoginManager.usernameInput demo",
            "type AllLoginManager.passwordInput demo123", "call AllLoginManager.Button_LoginCode", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.dataFetchScreen"));
        PlaylistDataClass p = Stored("Code");
        Assert.Equal(("5", "XTREAM1", App.Server.BaseUrl), (p.type, p.reseller_code, p.dns));
    }

    [Fact]
    public void CodeLoginWithoutTheDropdownTriesEachServer()
    {
        var app = Code(new App().ToLoginOptions(), "XTREAM2");
        // XTREAM2 has no dropdown. No name is typed, so the playlist is stored as "Purple Player",
        // with the server address the code login found.
        Assert.Equal("disabled", app.Show("AllLoginManager.serverSelectDropdown"));
        app.Do("type AllLoginManager.usernameInput alice", "type AllLoginManager.passwordInput alice123", "call AllLoginManager.Button_LoginCode", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.dataFetchScreen"));
        Assert.Equal(App.Server.BaseUrl, Stored("Purple Player").dns);
    }

    [Fact]
    public void ActivationCodeAddsThePanelPlaylists()
    {
        // The IP check answers a page, not JSON: the device is still verified.
        JObject config = App.Server.App.config;
        string checkIp = (string)config["api_key"]["check_ip"];
        lock (App.Server.Gate) config["api_key"]["check_ip"] = App.Server.BaseUrl + "/legal/terms";
        try
        {
            // The work is in a separate method so the check_ip override wraps all of it and is
            // always restored.
            ActivationCode();
        }
        finally
        {
            lock (App.Server.Gate) config["api_key"]["check_ip"] = checkIp;
        }
    }

    private static void ActivationCode()
    {
        var app = Code(new App().ToLoginOptions(), "ACTIVATE1");
        Assert.Equal("active", app.Show("AllLoginManager.activateCodePanel"));
        app.Do("type AllLoginManager.deviceCodeInput 222222", "call AllLoginManager.Button_Activate", "wait 1");
        // 222222 is unknown. 111111 adds two playlists, both tagged with the code.
        Assert.Equal("Code not found", app.Show("ToastMessage.toastText"));

        app.Do("type AllLoginManager.deviceCodeInput 111111", "call AllLoginManager.Button_Activate", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        Assert.Contains("Portal M3U", app.Do("list PlaylistButtonPrefab"));
        Assert.Equal(new[] { "111111", "111111" }, LocalDB.Instance.GetAllPlaylistsDB().Select(p => p.activateDeviceCode));
    }

    [Fact]
    public void DeviceIdAndKeyBringThePlaylistsTheProviderLinksUntilTheDeviceIsRemoved()
    {
        var app = Code(new App().ToLoginOptions(), "MACKEY1");
        // The ID and key are read from the manager because the device has not been linked yet, so
        // the first fetch reports "Device not found".
        string id = AllLoginManager.Instance.deviceID, key = AllLoginManager.Instance.deviceKey;
        Assert.Contains(id, app.Show("AllLoginManager.macId_Key"));
        app.Do("wait 1.5");
        Assert.Equal("Device not found", app.Show("ToastMessage.toastText"));

        // Playlists 501 and 503 are linked to this device. The link is removed in the finally
        // block even if an assertion fails.
        App.Server.LinkDevice(id, key, "501", "503");
        try
        {
            app.Do("call AllLoginManager.Button_MacKeyRetry", "wait 2");
            Assert.Contains("Portal OneStream", app.Do("list PlaylistButtonPrefab"));
            Assert.Equal(new[] { id, id }, LocalDB.Instance.GetAllPlaylistsDB().Select(p => p.activateDeviceCode));

            lock (App.Server.Gate) App.Server.Accounts.devices.RemoveAll(d => d.mac_id == id);
            // After the device is removed, the start-up sync must delete its playlists. The wait
            // gives that sync time to finish.
            app.Start().Do("wait 6");
            Assert.Empty(LocalDB.Instance.GetAllPlaylistsDB());
        }
        finally
        {
            lock (App.Server.Gate) App.Server.Accounts.devices.RemoveAll(d => d.mac_id == id);
        }
    }

    [Fact]
    public void StartResumesTheLastPlaylistAndProfile()
    {
        var app = ToAliceList();
        app.Do("call PlaylistManager.Button_AddPlaylist");
        Code(app, "ACTIVATE1").Do("type AllLoginManager.deviceCodeInput 111111", "call AllLoginManager.Button_Activate", "wait 2");
        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2", "click ProfileButtonPrefab.pButton", "wait 2",
            "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));

        // The rename on the panel checks that start-up takes the panel's name. The original name
        // is restored in the finally block.
        lock (App.Server.Gate) App.Server.Accounts.portal_playlists.Find(p => p.id == "502").playlist_name = "Portal TV";
        try
        {
            string log = app.Start().Do("wait 8");
            Assert.Contains("Activate Playlist Synced With Panel", log);
            Assert.Contains("Open Last Profile", log);
            Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
            Assert.Equal("Alice", app.Show("ProfileManager.openProfile.profile_name"));
            Assert.NotNull(Stored("Portal TV"));
        }
        finally
        {
            lock (App.Server.Gate) App.Server.Accounts.portal_playlists.Find(p => p.id == "502").playlist_name = "Portal M3U";
        }
    }

    [Fact]
    public void OpensAPlaylistFromItsRow()
    {
        var app = new App().ToLoginOptions().AddXtream();
        IptvAccount demo = App.Server.Panels.iptv_accounts.Find(a => a.username == "demo");
        // A banned account cannot open the playlist, so the app stays on the list. The status is
        // restored before the playlist is opened again.
        lock (App.Server.Gate) demo.status = "Banned";
        try
        {
            app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2");
            Assert.Equal("Something went wrong, please try again later.", app.Show("ToastMessage.toastText"));
            Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        }
        finally
        {
            lock (App.Server.Gate) demo.status = "Active";
        }

        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2", "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        // The last playlist is saved as the string form of its local_id.
        Assert.Equal(Stored("Demo").local_id.ToString(), SDKTest.GetLastPlaylist());
    }

    [Fact]
    public void EditsAPlaylist()
    {
        var app = new App().ToLoginOptions().AddXtream();
        int id = Stored("Demo").local_id;
        // In edit mode, clicking a row opens the form already filled in.
        app.Do("call PlaylistManager.Button_Edit", "click PlaylistButtonPrefab.playlistButton");
        Assert.Equal("demo123", app.Show("AllLoginManager.passwordInput"));
        app.Do("type AllLoginManager.playlistNameInput Renamed", "call AllLoginManager.Button_Submit", "wait 1.5");
        Assert.Contains("Renamed | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));
        // The same local_id shows that the playlist was updated, not added again.
        Assert.Equal(id, Stored("Renamed").local_id);

        // A cloud playlist kept after logout: another server drops the favourites of its cloud profile.
        app = ToAliceList();
        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2", "click ProfileButtonPrefab.pButton", "wait 2", "click DataFetchManager.startIn",
            "wait 1", "click DataFetchManager.startIn", "wait 2", "call DeshBoardManager.Button_LiveTv", "call DeshBoardManager.Button_LiveTv", "wait 1",
            "call DetailManager.Button_FavOnLiveTv DetailManager.unFavImageLive", "call DetailManager.BackFromDetailSceen",
            "call SettingManager.Button_Setting", "call SettingManager.Button_Logout", "call SettingManager.Logout_On_Logout 1", "wait 1");
        // The favourite survives logout, so its removal below comes from the address change.
        Assert.Single(LocalDB.Instance.GetAllFavoritesDB());
        app.Do("call PlaylistManager.Button_Edit", "click PlaylistButtonPrefab.playlistButton",
            "type AllLoginManager.urlInput " + App.Server.BaseUrl + "/panel/eu", "call AllLoginManager.Button_Submit", "wait 1.5");
        Assert.Equal(App.Server.BaseUrl + "/panel/eu", Stored("Alice Cloud TV").dns);
        Assert.Empty(LocalDB.Instance.GetAllFavoritesDB());
    }

    [Fact]
    public void DeletesACloudPlaylistFromTheCloudToo() => WithAlice(() =>
    {
        var app = ToAliceList();
        app.Do("call PlaylistManager.Button_AddPlaylist");
        app.AddXtream();
        // Alice's cloud account then holds 301 and the new Demo.
        lock (App.Server.Gate) Assert.Equal(2, App.Server.Accounts.accounts[0].playlists.Count);

        app.Do("call PlaylistManager.Button_Delete", "click PlaylistButtonPrefab#1.playlistButton", "click ScreenManager.popupYesButton", "wait 1.5");
        Assert.Equal("Playlist deleted successfully.", app.Show("ToastMessage.toastText"));
        // Deleting removes the playlist from the cloud account and from the local store.
        lock (App.Server.Gate) Assert.Equal("301", Assert.Single(App.Server.Accounts.accounts[0].playlists).id);
        Assert.Null(Stored("Demo"));
    });

    [Fact]
    public void MovesALocalPlaylistToTheCloud() => WithAlice(() =>
    {
        var app = new App().ToLoginOptions().AddXtream();
        app.Do("call PlaylistManager.Button_AddPlaylist", "call AllLoginManager.Button_PurpleLoginOption",
            "type PurpleLoginManager.email alice@example.com", "type PurpleLoginManager.password secret123", "call PurpleLoginManager.Button_Submit", "wait 3");
        Assert.Contains("Demo | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));

        app.Do("call PlaylistManager.Button_SendToCloud", "click PlaylistButtonPrefab.playlistButton");
        Assert.Equal("Move To Cloud", app.Show("ScreenManager.popupHeaderText"));
        app.Do("click ScreenManager.popupYesButton", "wait 2");
        Assert.Contains("Demo | https://**************** | Cloud", app.Do("list PlaylistButtonPrefab"));
        // After the move, the local id must equal the id the cloud assigned.
        lock (App.Server.Gate) Assert.Equal(Stored("Demo").id, App.Server.Accounts.accounts[0].playlists.Find(p => p.playlist_name == "Demo").id);
    });

    [Fact]
    public void SwitchPlaylistGoesBackToTheList()
    {
        var app = new App().ToDashboard();
        app.Do("call PlaylistManager.Button_SwitchPlaylist");
        Assert.Equal("Switch Playlist", app.Show("ScreenManager.popupHeaderText"));
        app.Do("click ScreenManager.popupYesButton", "wait 1");
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        // Switching playlist clears the last-playlist value to "".
        Assert.Equal("", SDKTest.GetLastPlaylist());
    }

    [Fact]
    public void LogoutOfTheOpenPlaylistRemovesIt()
    {
        var app = new App().ToDashboard();
        app.Do("call PlaylistManager.Button_LogoutPlaylist", "click ScreenManager.popupYesButton", "wait 1");
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        Assert.Empty(LocalDB.Instance.GetAllPlaylistsDB());
    }
    [Fact]
    public void EditingTheUrlOfACloudM3UPlaylistDropsItsCachedContent() => WithAlice(() =>
    {
        // {0} and {1} are filled in with the username and password.
        string url = App.Server.BaseUrl + "/get.php?username={0}&password={1}&type=m3u_plus&output=ts";
        lock (App.Server.Gate)
        {
            App.Server.Accounts.accounts[0].playlists.Add(new CloudPlaylist { id = "399", user_id = "1001", playlist_name = "Tv", type = "2", m3u_url = string.Format(url, "demo", "demo123") });
            // The profile ties playlist 399 to Alice. WithAlice removes the playlist, and the
            // finally block removes the profile.
            App.Server.Accounts.media_users[0].profiles.Add(new CloudProfile { _id = "65a1f0c2e4b0a1b2c3d4e5f9", profile_id = "tv", user_id = "1001", playlist_id = "399", profile_name = "Tv" });
        }
        try
        {
            var app = ToAliceList();
            // The playlist is opened through its profile so its content is fetched, then the app
            // switches back to the list before editing.
            app.Do("click PlaylistButtonPrefab#1.playlistButton", "wait 2", "click ProfileButtonPrefab.pButton", "wait 3", "call SettingManager.SwitchPlaylist",
                "click ScreenManager.popupYesButton", "wait 2");
            string id = Stored("Tv").local_id.ToString();
            Assert.NotEmpty(LocalDB.Instance.GetCategoryDB(id, "live"));

            app.Do("call PlaylistManager.Button_Edit", "click PlaylistButtonPrefab#1.playlistButton", "type AllLoginManager.usernameInput " + string.Format(url, "alice", "alice123"),
                "call AllLoginManager.Button_Submit", "wait 2");
            // Changing the URL must drop both the cached categories and the fetched flag.
            Assert.Empty(LocalDB.Instance.GetCategoryDB(id, "live"));
            Assert.False(DataFetchManager.Instance.IsDataFatched(id));
        }
        finally
        {
            lock (App.Server.Gate) App.Server.Accounts.media_users[0].profiles.RemoveAll(p => p.profile_id == "tv");
        }
    });
    [Fact]
    public void StartSyncsThePlaylistsWithTheCloudAndThePanel() => WithAlice(() =>
    {
        var app = ToAliceList();
        app.Do("call PlaylistManager.Button_AddPlaylist");
        Code(app, "ACTIVATE1").Do("type AllLoginManager.deviceCodeInput 111111", "call AllLoginManager.Button_Activate", "wait 2");
        Assert.Equal(3, LocalDB.Instance.GetAllPlaylistsDB().Count);
        lock (App.Server.Gate)
        {
            // The first cloud playlist is renamed, Shared is added, and the activation code is
            // made inactive. After a restart, only the two cloud playlists should remain, in this
            // order.
            App.Server.Accounts.accounts[0].playlists[0].playlist_name = "Alice TV";
            App.Server.Accounts.accounts[0].playlists.Add(new CloudPlaylist { id = "398", user_id = "1001", playlist_name = "Shared", type = "2", m3u_url = App.Server.BaseUrl + "/get.php" });
            App.Server.Accounts.activation_codes[0].status = "Inactive";
        }
        try
        {
            app.Start().Do("wait 6");
            Assert.Equal(new[] { "Alice TV", "Shared" }, LocalDB.Instance.GetAllPlaylistsDB().Select(p => p.playlist_name));
            Assert.Contains("Shared | https://**************** | Cloud", app.Do("list PlaylistButtonPrefab"));
        }
        finally
        {
            lock (App.Server.Gate)
            {
                // The name and status are restored here. WithAlice removes Shared.
                App.Server.Accounts.accounts[0].playlists[0].playlist_name = "Alice Cloud TV";
                App.Server.Accounts.activation_codes[0].status = "Active";
            }
        }
    });
}
