using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

/// <summary>Data fetch (E), dashboard (F) and detail browsing (G1-G3, G9, G10).</summary>
public class BrowseTests
{
    /// <summary>
    /// Flattens groups to "name:count" in order, e.g. All with 6 items and Favorite with none give
    /// "All:6,Favorite:0".
    /// </summary>
    private static string Names<T>(List<Categorized<T>> groups)
    {
        return string.Join(",", groups.Select(g => g.category.category_name + ":" + g.content.Count));
    }

    /// <summary>
    /// Local id of the open playlist; the per-playlist content tables are read by it.
    /// </summary>
    private static string Local()
    {
        return ProfileManager.Instance.openPlaylist.local_id.ToString();
    }

    [Fact]
    public void E1_XtreamFetchAsksBeforeMoviesAndSeriesFillsTheDatabaseAndOpensTheDashboard()
    {
        var app = new App().ToLoginOptions().AddXtream();
        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2");
        // The fetch asks about Movies first and about Series only after startIn accepts that; both
        // must be accepted for the movie and series counts below.
        Assert.Equal("Movies", app.Show("DataFetchManager.popupTypeText"));
        app.Do("click DataFetchManager.startIn", "wait 1");
        Assert.Equal("Series", app.Show("DataFetchManager.popupTypeText"));
        app.Do("click DataFetchManager.startIn", "wait 2");

        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal("active", app.Show("DeshBoardManager.switchBtnObj"));
        Assert.Equal("inactive", app.Show("DeshBoardManager.logoutBtnObj"));
        Assert.Equal(6, LocalDB.Instance.GetLiveContentDB(Local()).Count);
        Assert.Equal(4, LocalDB.Instance.GetMovieContentDB(Local()).Count);
        Assert.Equal(3, LocalDB.Instance.GetSeriesContentDB(Local()).Count);
        // All and Recently Added both hold all 6 channels, Favorite none, and the three groups
        // split them 2+2+2.
        Assert.Equal("All:6,Recently Added:6,Favorite:0,News:2,Sports:2,Kids:2", Names(DataFetchManager.Instance.categorizedLive));
        // Catch-up holds only the 2 archive channels, one each in News and Sports.
        Assert.Equal("All:2,Recently Added:2,Favorite:0,News:1,Sports:1", Names(DataFetchManager.Instance.categorizedCatchUp));
    }

    [Fact]
    public void E2_M3uFetchGroupsByGroupTitleAndOpensTheLiveDetail()
    {
        var app = new App().ToLoginOptions();
        app.Do("call AllLoginManager.Button_LoginOption 2", "type AllLoginManager.playlistNameInput List",
            "type AllLoginManager.usernameInput " + App.Server.BaseUrl + "/get.php?username=demo&password=demo123",
            "call AllLoginManager.Button_Submit", "wait 1.5", "click PlaylistButtonPrefab.playlistButton", "wait 3");

        Assert.Equal("active", app.Show("ScreenManager.detailScreen"));
        Assert.Equal("M3U Playlist", app.Show("DetailManager.headerText"));
        Assert.Equal("News One", app.Show("DetailManager.chName"));
        Assert.Equal(20, LocalDB.Instance.GetLiveContentDB(Local()).Count);
        // StartsWith because more groups follow Action in the M3U list.
        Assert.StartsWith("All:20,Recently Added:20,Favorite:0,News:2,Sports:2,Kids:2,Action:2",
            Names(DataFetchManager.Instance.categorizedLive));

        // The list can no longer be downloaded: a refresh says so and goes back to the playlists.
        WithDemoPassword("changed", () => app.Do("call SettingManager.RefreshAll", "wait 2"));
        // With the demo password changed, get.php no longer serves the list, so the refresh must
        // fail with this toast and hide the loader.
        Assert.Equal("Something went wrong, please try again later.", app.Show("ToastMessage.toastText"));
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        Assert.Equal("inactive", app.Show("ScreenLoader.loaderPanel"));
    }

    /// <summary>Runs the action while the panel's demo account has another password.</summary>
    private static void WithDemoPassword(string password, Action action)
    {
        // The account belongs to the shared server: the finally block restores demo123 so a
        // failing action never leaves later tests with the changed password.
        IptvAccount demo = App.Server.Panels.iptv_accounts.Find(a => a.username == "demo");
        lock (App.Server.Gate) demo.password = password;
        try
        {
            action();
        }
        finally
        {
            lock (App.Server.Gate) demo.password = "demo123";
        }
    }

    [Fact]
    public void E3_OneStreamFetchFillsTheDatabaseAndOpensTheDashboard()
    {
        var app = new App().ToLoginOptions();
        app.Do("call AllLoginManager.Button_LoginOption 4", "type AllLoginManager.playlistNameInput One",
            "type AllLoginManager.usernameInput demo", "type AllLoginManager.passwordInput demo123",
            "type AllLoginManager.urlInput " + App.Server.BaseUrl, "call AllLoginManager.Button_Submit", "wait 1.5",
            "click PlaylistButtonPrefab.playlistButton", "wait 2", "click DataFetchManager.startIn", "wait 1",
            "click DataFetchManager.startIn", "wait 2");

        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal(4, LocalDB.Instance.GetMovieContentDB(Local()).Count);
        Assert.Equal("All:4,Recently Added:4,Favorite:0,Action:2,Comedy:1,Drama:1", Names(DataFetchManager.Instance.categorizedMovie));
        Assert.Equal("All:2,Recently Added:2,Favorite:0,News:1,Sports:1", Names(DataFetchManager.Instance.categorizedCatchUp));
    }

    [Fact]
    public void E4_ResellerCodePlaylistFetchesFromTheServerThatAnsweredAndSkipsWhatIsSkipped()
    {
        var app = new App().ToLoginOptions();
        app.Do("call AllLoginManager.Button_LoginOption 5", "type AllLoginManager.usernameInput XTREAM2",
            "call AllLoginManager.Button_Submit", "wait 1", "type AllLoginManager.usernameInput demo",
            "type AllLoginManager.passwordInput demo123", "call AllLoginManager.Button_LoginCode", "wait 3");
        Assert.Equal("active", app.Show("DataFetchManager.skipPopup"));
        // Both skips, movies then series, so only live content is fetched.
        app.Do("click DataFetchManager.skip", "wait 0.5", "click DataFetchManager.skip", "wait 2");

        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal("active", app.Show("DeshBoardManager.logoutBtnObj"));
        Assert.Equal(6, LocalDB.Instance.GetLiveContentDB(Local()).Count);
        Assert.Empty(LocalDB.Instance.GetMovieContentDB(Local()));
        // The live streams must come from the panel path the code resolved to.
        Assert.Contains(App.Server.RequestLog, r => r.StartsWith("GET /panel/eu/player_api.php") && r.Contains("get_live_streams"));

        // The code API answers text that is not the code's settings: the start and the announcements give up on it.
        JObject endpoint = (JObject)App.Server.App.config["endpoint"];
        string api = (string)endpoint["app_api_endpoint"];
        // Points the code API at /ip, which answers with text that is not settings; restored in
        // finally for the other tests.
        lock (App.Server.Gate) endpoint["app_api_endpoint"] = App.Server.BaseUrl + "/ip?code=";
        try
        {
            // Start relaunches the app; the loader must not stay up after the failed settings
            // fetch.
            app.Start().Do("wait 6");
            Assert.Equal("inactive", app.Show("ScreenLoader.loaderPanel"));
            app.Do("call AnnouncementManager.Button_Announcement ScreenManager.playlistScreen", "wait 1");
            Assert.Equal("active", app.Show("ScreenManager.announcementScreen"));
            Assert.Equal("inactive", app.Show("ScreenLoader.loaderPanel"));
        }
        finally
        {
            lock (App.Server.Gate) endpoint["app_api_endpoint"] = api;
        }
    }

    [Fact]
    public void E5_RefreshFetchesWhatItClearsAndTheDailyUpdateRunsOncePerDay()
    {
        var app = new App().ToDashboard();
        // Requests after this index belong to the step below.
        int before = App.Server.RequestLog.Length;
        app.Do("call SettingManager.RefreshMovie", "wait 3");
        string[] refresh = App.Server.RequestLog.Skip(before).ToArray();
        Assert.Contains(refresh, r => r.Contains("get_vod_streams"));
        // Refreshing movies must fetch only VOD, not live or series.
        Assert.DoesNotContain(refresh, r => r.Contains("get_live_streams") || r.Contains("get_series"));
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));

        before = App.Server.RequestLog.Length;
        // A second start on the same day must not fetch any stream list.
        Assert.Contains("Running old Day", app.Start().Do("wait 6"));
        Assert.DoesNotContain(App.Server.RequestLog.Skip(before), r => r.Contains("_streams"));

        string key = "LastUpdateDate" + LocalDB.Instance.GetAllPlaylistsDB()[0].local_id;
        // Back-dating the per-playlist update date makes the next start count as a new day.
        PlayerPrefs.SetString(key, "2000-01-01");
        PlayerPrefs.Save();
        before = App.Server.RequestLog.Length;
        Assert.Contains("New Day Arrived", app.Start().Do("wait 6"));
        string[] daily = App.Server.RequestLog.Skip(before).ToArray();
        Assert.Contains(daily, r => r.Contains("get_live_streams"));
        // EndsWith so only the series list request counts, not category or info requests that
        // contain the same text.
        Assert.Contains(daily, r => r.EndsWith("get_series"));
        // The update date is stored as the UTC day, yyyy-MM-dd.
        Assert.Equal(DateTime.UtcNow.ToString("yyyy-MM-dd"), PlayerPrefs.GetString(key));

        // The panel now refuses the account: the refresh ends and the dashboard stays usable.
        WithDemoPassword("changed", () => app.Do("call SettingManager.RefreshMovie", "wait 3"));
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
    }

    [Fact]
    public void F1_LiveTabShowsTheNewestChannelsWithNowAndNextAndATileOpensTheDetail()
    {
        Channel kids = App.Server.Panels.channels.Find(c => c.stream_id == 302);
        // Channel 302 gets two programmes so now and next have names; the list is cleared in
        // finally because the panel data is shared.
        lock (App.Server.Gate) kids.programmes.AddRange(new[] { "Story Time", "Quiz Club" });
        try
        {
            var app = new App().ToDashboard();
            string tiles = app.Do("list LiveMediaTile");
            // Tiles run newest first: Kids Learn is tile 0, News One the last of 6.
            Assert.Contains("LiveMediaTile#0 LiveMediaTile 0: Kids Learn", tiles);
            Assert.Contains("LiveMediaTile#5 LiveMediaTile 5: News One", tiles);
            Assert.Equal("Kids Learn", app.Show("DeshBoardManager.chName"));
            // The two programmes may show as now and next in either order.
            Assert.Contains(app.Show("DeshBoardManager.nowName") + "," + app.Show("DeshBoardManager.nextName"),
                new[] { "Story Time,Quiz Club", "Quiz Club,Story Time" });

            app.Do("click LiveMediaTile#3.tileButton", "wait 1");
            Assert.Equal("active", app.Show("ScreenManager.detailScreen"));
            Assert.Equal("Live TV", app.Show("DetailManager.headerText"));
            Assert.Equal("Sports Live", app.Show("DetailManager.chName"));
        }
        finally
        {
            lock (App.Server.Gate) kids.programmes.Clear();
        }
    }

    [Fact]
    public void F2_MoviesTabShowsVodInfoAndASecondPressOpensTheFirstMovie()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Movies", "wait 1");
        Assert.Contains("MovieMediaTile#0 MovieMediaTile 0: Quiet River", app.Do("list MovieMediaTile"));
        Assert.Equal("Quiet River", app.Show("DeshBoardManager.movieName"));
        // Release date, genre and duration, the duration as hours and minutes.
        Assert.Equal("2018-11-02 | Drama | 00h 02m", app.Show("DeshBoardManager.movieType"));

        // A second press on the active tab opens the detail, here at Fast Lane rather than the
        // highlighted Quiet River.
        app.Do("call DeshBoardManager.Button_Movies", "wait 1");
        Assert.Equal("active", app.Show("ScreenManager.detailScreen"));
        Assert.Equal("Fast Lane", app.Show("DetailManager.movieName"));
    }

    [Fact]
    public void F3_SeriesTabShowsTheNewestSeriesAndATileOpensItsDetail()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Series");
        Assert.Contains("SeriesMediaTile#2 SeriesMediaTile 2: The Station", app.Do("list SeriesMediaTile"));
        Assert.Equal("Laugh Lines", app.Show("DeshBoardManager.movieName"));

        app.Do("click SeriesMediaTile#1.tileButton", "wait 1");
        Assert.Equal("Series", app.Show("DetailManager.headerText"));
        Assert.Equal("Deep Waters", app.Show("DetailManager.seriesName"));
    }

    [Fact]
    public void F4_CatchUpTabShowsArchiveChannelsAndATileOpensTheCatchUpDetail()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_CatchUp", "wait 1");
        string tiles = app.Do("list LiveMediaTile");
        Assert.Contains("LiveMediaTile#0 LiveMediaTile 0: Sports Live", tiles);
        // Only two channels have catch-up, so there is no third tile.
        Assert.DoesNotContain("LiveMediaTile#2", tiles);
        Assert.Equal("Sports Live", app.Show("DeshBoardManager.chName"));
        Assert.NotEqual("", app.Show("DeshBoardManager.nowName"));

        app.Do("click LiveMediaTile#1.tileButton", "wait 2");
        Assert.Equal("Catch Up", app.Show("DetailManager.headerText"));
        Assert.Equal("active", app.Show("DetailManager.catchUpDetailObject"));
        Assert.Contains("CatchUpDateBtn#0 CatchUpDateBtn 0: Today", app.Do("list CatchUpDateBtn"));
    }

    [Fact]
    public void F5_AnActivatedDevicePlaylistShowsLogoutInsteadOfSwitch()
    {
        var app = new App().ToLoginOptions();
        app.Do("call AllLoginManager.Button_LoginOption 5", "type AllLoginManager.usernameInput ACTIVATE1",
            "call AllLoginManager.Button_Submit", "wait 1", "type AllLoginManager.deviceCodeInput 111111",
            "call AllLoginManager.Button_Activate", "wait 3", "click PlaylistButtonPrefab.playlistButton", "wait 2",
            "click DataFetchManager.skip", "wait 0.5", "click DataFetchManager.skip", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal("active", app.Show("DeshBoardManager.logoutBtnObj"));
        Assert.Equal("inactive", app.Show("DeshBoardManager.switchBtnObj"));
        app.Do("call DeshBoardManager.Button_LiveTv", "wait 1");
        Assert.Equal("active", app.Show("DetailManager.logoutBtnObj"));
        Assert.Equal("inactive", app.Show("DetailManager.switchBtnObj"));
    }

    [Fact]
    public void G1_AllCategoriesPanelShowsCountsOnEveryTabAndPicksOne()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_LiveTv", "wait 1", "call DetailManager.Button_OpenAllCategoryPanel");
        Assert.Contains("CategoryBtn#4 CategoryBtn 4: Sports | 2", app.Do("list CategoryBtn"));
        app.Do("click CategoryBtn#4.categoryButton", "wait 1");
        Assert.Equal("inactive", app.Show("DetailManager.allCategoryPanel"));
        Assert.Equal("Sports", app.Show("DetailManager.allCategoryButton"));
        Assert.Equal("DetailContentBtn#0 ContentBtn 0: 3 | Sports Live\nDetailContentBtn#1 ContentBtn 1: 4 | Football TV",
            app.Do("list DetailContentBtn").Trim());

        foreach (string tab in new[] { "Movies", "Series", "CatchUp" })
        {
            // Back to the dashboard, then the tab twice: the second press opens its detail.
            app.Do("call DetailManager.BackFromDetailSceen", "call DeshBoardManager.Button_" + tab, "call DeshBoardManager.Button_" + tab,
                "wait 1", "call DetailManager.Button_OpenAllCategoryPanel");
            // The All category counts every item: 4 movies, 3 series, 2 catch-up channels.
            Assert.Contains("CategoryBtn#0 CategoryBtn 0: All | " + (tab == "Movies" ? 4 : tab == "Series" ? 3 : 2), app.Do("list CategoryBtn"));
        }
    }

    [Fact]
    public void G2_NextAndPreviousCategoryWrapAround()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_LiveTv", "wait 1", "call DetailManager.Button_Next_Previous_Category true");
        Assert.Equal("Recently Added", app.Show("DetailManager.allCategoryButton"));
        app.Do("call DetailManager.Button_Next_Previous_Category false", "call DetailManager.Button_Next_Previous_Category false");
        // Two steps back from Recently Added pass All and wrap to Kids, the last category.
        Assert.Equal("Kids", app.Show("DetailManager.allCategoryButton"));
        Assert.Equal("Cartoon Time", app.Show("DetailManager.chName"));
    }

    [Fact]
    public void G3_SearchFiltersByNameAndSaysWhenNothingMatches()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_LiveTv", "wait 1", "type DetailManager.searchInput NEWS");
        // Search ignores case: NEWS matches News One and World News.
        Assert.Equal("DetailContentBtn#0 ContentBtn 0: 1 | News One\nDetailContentBtn#1 ContentBtn 1: 2 | World News",
            app.Do("list DetailContentBtn").Trim());
        app.Do("type DetailManager.searchInput zzz");
        Assert.Equal("No live TV found.", app.Show("DetailManager.emptyError"));
        Assert.Equal("", app.Do("list DetailContentBtn").Trim());

        // A search in a category, then another tab: the new tab's list and search use its own category.
        app.Do("call DetailManager.Button_Next_Previous_Category false", "type DetailManager.searchInput learn",
            "call DetailManager.BackFromDetailSceen", "call DeshBoardManager.Button_Movies", "call DeshBoardManager.Button_Movies",
            "wait 1", "type DetailManager.searchInput a");
        // Movies open on All although Live was left in Kids with a search typed, and the new
        // search applies to movies only.
        Assert.Equal("All", app.Show("DetailManager.allCategoryButton"));
        Assert.Equal("DetailContentBtn#0 ContentBtn 0: 1 | Fast Lane\nDetailContentBtn#1 ContentBtn 1: 2 | Iron Harbor",
            app.Do("list DetailContentBtn").Trim());
    }

    [Fact]
    public void G9_LockedCategoryAsksForTheParentalPasswordAndOpensAfterIt()
    {
        var app = new App().ToDashboard();
        app.Do("call SettingManager.SetPassword 4321", "call SettingManager.LockCategory 1", "call DeshBoardManager.Button_LiveTv",
            "wait 1");
        // Opening the locked category shows the lock instead of content.
        Assert.Equal("active", app.Show("DetailManager.lockedObject"));

        app.Do("click DetailContentBtn#0.contentButton");
        Assert.Equal("active", app.Show("SettingManager.parentalPasswordPopup"));
        // A wrong password first, then the right one, which must close the popup and the lock.
        app.Do("type SettingManager.popupPasswordInput 1111", "call SettingManager.Parental_Button_SubmitOnParentalPasswordPopup");
        Assert.Equal("Please enter the correct parental password.", app.Show("ToastMessage.toastText"));
        app.Do("type SettingManager.popupPasswordInput 4321", "call SettingManager.Parental_Button_SubmitOnParentalPasswordPopup", "wait 1");
        Assert.Equal("inactive", app.Show("SettingManager.parentalPasswordPopup"));
        Assert.Equal("inactive", app.Show("DetailManager.lockedObject"));
        Assert.Equal("News One", app.Show("DetailManager.chName"));
    }

    [Fact]
    public void G10_SettingsPauseAndResumeTheChannelAndBackReturnsToTheDashboard()
    {
        var app = new App().ToDashboard();
        // Four seconds for the channel to reach Playing before settings pause it.
        app.Do("click LiveMediaTile#5.tileButton", "wait 4");
        Assert.Equal("Playing", app.Show("DetailManager.livePlayer.mediaPlayer.State"));
        app.Do("call SettingManager.Button_Setting", "wait 1");
        Assert.Equal("Paused", app.Show("DetailManager.livePlayer.mediaPlayer.State"));
        // Leaving settings resumes the channel that settings paused.
        app.Do("call SettingManager.Button_BackFromSetting", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.detailScreen"));
        Assert.Equal("Playing", app.Show("DetailManager.livePlayer.mediaPlayer.State"));

        app.Do("call DetailManager.CheckBackCall");
        // Back from a live channel asks for confirmation; Yes returns to the dashboard.
        Assert.Equal("Do you want to exit Live TV?", app.Show("ScreenManager.popupNoteText"));
        app.Do("click ScreenManager.popupYesButton", "wait 1");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
    }
}
