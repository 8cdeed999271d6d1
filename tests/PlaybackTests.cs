using System;
using System.Globalization;
using Server;
using Xunit;

/// <summary>
/// Playback tests. Each test starts a new App, but all of them share App.Server, so every change a
/// test makes to server data is made under App.Server.Gate and undone in a finally block.
/// </summary>
public class PlaybackTests
{
    /// <summary>The dashboard, then the first channel of the live tab open in the detail's small player.</summary>
    private static App ToLiveDetail()
    {
        var app = new App().ToDashboard();
        // The wait gives the detail time to load its first channel before anything is read from
        // it.
        app.Do("call DeshBoardManager.Button_LiveTv", "call DeshBoardManager.Button_LiveTv", "wait 2");
        return app;
    }

    /// <summary>Checks the player plays and its time moves on.</summary>
    private static void AssertPlays(App app, string player)
    {
        Assert.Equal("Playing", app.Show(player + ".mediaPlayer.State"));
        // The time is read, then read again one second later. Requiring it to be strictly greater
        // proves the stream is advancing, not only that the state reports Playing.
        long time = long.Parse(app.Show(player + ".Time"));
        app.Do("wait 1");
        Assert.True(long.Parse(app.Show(player + ".Time")) > time);
    }

    [Fact]
    public void LiveChannelPlaysWithNowNextAndProgressThenMutesAndGoesFullScreen()
    {
        var app = ToLiveDetail();
        string[] programmes = { "Morning Headlines", "World Report", "Business Today", "Weather Watch" };
        Assert.Equal("News One", app.Show("DetailManager.chName"));
        Assert.Contains(app.Show("DetailManager.nowProName"), programmes);
        Assert.Contains(app.Show("DetailManager.nextProName"), programmes);
        Assert.NotEqual(app.Show("DetailManager.nowProName"), app.Show("DetailManager.nextProName"));
        // The lower bound is above zero, so the progress bar must already have moved into the
        // programme.
        Assert.InRange(float.Parse(app.Show("DetailManager.nowProSeek")), 0.001f, 1f);
        // The remaining time is shown as an approximate whole number of minutes, for example "~12
        // min".
        Assert.Matches("^~[0-9]+ min$", app.Show("DetailManager.chRemainingTime"));
        AssertPlays(app, "DetailManager.livePlayer");

        // A channel whose guide has only the programme on now shows no next one, then News One its own again.
        Channel world = App.Server.Panels.channels.Find(c => c.stream_id == 102);
        // guide_ahead is set under the gate because the server reads it while serving requests,
        // and it is reset in the finally block so later tests see a full guide.
        lock (App.Server.Gate) world.guide_ahead = 1;
        try
        {
            app.Do("click DetailContentBtn#1.contentButton", "wait 1.5");
            Assert.Equal("World News", app.Show("DetailManager.chName"));
            Assert.Contains(app.Show("DetailManager.nowProName"), new[] { "Global Desk", "Interview Hour" });
            Assert.Equal("", app.Show("DetailManager.nextProName"));
        }
        finally
        {
            lock (App.Server.Gate) world.guide_ahead = 0;
        }
        // Returning to News One after the reset checks that the detail fetches its next programme
        // again rather than keeping the empty value from World News.
        app.Do("click DetailContentBtn#0.contentButton", "wait 1.5");
        Assert.Contains(app.Show("DetailManager.nextProName"), programmes);

        app.Do("call DetailManager.Button_Mute_Unmute_Live");
        Assert.Equal("inactive", app.Show("DetailManager.unMuteImageLive"));
        Assert.Equal("False", app.Show("DetailManager.livePlayerVolume"));

        app.Do("call DetailManager.Button_FullScreen", "wait 2");
        Assert.Equal("News One", app.Show("FSLiveTvPlayer.chNameText"));
        Assert.Contains(app.Show("FSLiveTvPlayer.proNameText"), programmes);
        // Show returns text, so IsPlaying is compared as a string. Going full screen must stop the
        // detail's small player.
        Assert.False(app.Show("DetailManager.livePlayer.IsPlaying") == "True");
        AssertPlays(app, "FSLiveTvPlayer.VLCPlayer");
    }

    [Fact]
    public void MovieShowsItsInfoOpensTheTrailerAndPlaysFullScreen()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Movies", "call DeshBoardManager.Button_Movies", "wait 2");
        Assert.Equal("Fast Lane", app.Show("DetailManager.movieName"));
        Assert.Equal("2021-05-14 | Action", app.Show("DetailManager.movieType"));
        Assert.Equal("00h 02m", app.Show("DetailManager.movieDuration"));
        Assert.Equal("A courier races across the city to deliver a package before midnight.", app.Show("DetailManager.moviePlot"));
        Assert.Equal("enabled", app.Show("DetailManager.movieBackDropImage"));
        Assert.Contains("OpenURL https://www.youtube.com/watch?v=trailer1001", app.Do("call DetailManager.Button_PlayTrailer"));

        app.Do("call DetailManager.Button_Play", "wait 2");
        Assert.Equal("Fast Lane", app.Show("FSMoviePlayer.movieName"));
        AssertPlays(app, "FSMoviePlayer.VLCPlayer");
    }

    [Fact]
    public void SeriesListsSeasonsAndEpisodesAndPlaysOne()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Series", "call DeshBoardManager.Button_Series", "wait 2");
        Assert.Equal("The Station", app.Show("DetailManager.seriesName"));
        Assert.Equal("2 season", app.Show("DetailManager.seasonCount"));
        Assert.Equal(3, app.Do("list EpisodeBtn").Trim().Split('\n').Length);

        app.Do("click DetailManager.createdSeasonBtnPool[1]");
        Assert.Equal("EpisodeBtn#0 EpisodeBtn 0: S2 E1 The Station - S02E01 - New Timetable\n" +
            "EpisodeBtn#1 EpisodeBtn 1: S2 E2 The Station - S02E02 - Lost Luggage", app.Do("list EpisodeBtn").Trim());
        app.Do("click EpisodeBtn#1.episodeButton", "wait 2");
        Assert.Equal("The Station - S02E02 - Lost Luggage", app.Show("FSSeriesPlayer.episodeName"));
        AssertPlays(app, "FSSeriesPlayer.VLCPlayer");

        // Other series reuse the season buttons, the second one hidden for a single season and shown again.
        app.Do("call FSSeriesPlayer.BackFromFSSeriesPlayer", "wait 1", "click DetailContentBtn#1.contentButton", "wait 2");
        Assert.Equal("EpisodeBtn#0 EpisodeBtn 0: S1 E1 Deep Waters - S01E01 - The Wreck\n" +
            "EpisodeBtn#1 EpisodeBtn 1: S1 E2 Deep Waters - S01E02 - Storm Front", app.Do("list EpisodeBtn").Trim());
        app.Do("click DetailContentBtn#2.contentButton", "wait 2", "click DetailManager.createdSeasonBtnPool[1]");
        Assert.Equal("EpisodeBtn#0 EpisodeBtn 0: S2 E1 Laugh Lines - S02E01 - Second Chance", app.Do("list EpisodeBtn").Trim());
    }

    [Fact]
    public void CatchUpListsDatesAndProgrammesAndPlaysTheRecording()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_CatchUp", "call DeshBoardManager.Button_CatchUp", "wait 2.5");
        Assert.StartsWith("CatchUpDateBtn#0 CatchUpDateBtn 0: Today\nCatchUpDateBtn#1 CatchUpDateBtn 1: Yesterday", app.Do("list CatchUpDateBtn"));

        app.Do("click CatchUpDateBtn#1.dateButton");
        string last = app.Do("list CatchUpDetailBtn").Split('\n')[0];
        // The first row for yesterday is the hour before midnight, 11 PM to 12 AM.
        Assert.EndsWith(" | 11:00 PM - 12:00 AM", last);
        // The recording's start is written the same on a device whose clock reads 23.00.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Only the click builds the request, so the culture is switched just around it and
        // restored before anything else runs.
        CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
        try
        {
            app.Do("click CatchUpDetailBtn#0.catchUpDetailButton");
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        app.Do("wait 2");
        // The movie name is the programme title, taken from between ": " and " | " in the listed
        // row.
        Assert.Equal(last.Split(": ")[1].Split(" | ")[0], app.Show("FSMoviePlayer.movieName"));
        // The expected start is midnight today minus one hour, in UTC. With a clock at UTC+2 this
        // gives "yyyy-MM-dd:21-00". The 60 in the path matches the one-hour programme.
        string start = DateTime.Today.AddHours(-1).ToUniversalTime().ToString("yyyy-MM-dd:HH-mm");
        Assert.Contains(App.Server.RequestLog, r => r.StartsWith("GET /timeshift/demo/demo123/60/" + start + "/201.wav"));
        AssertPlays(app, "FSMoviePlayer.VLCPlayer");

        app.Do("call DetailManager.CheckBackCall", "click ScreenManager.popupYesButton");
        Assert.Equal("active", app.Show("DetailManager.catchUpDetailObject"));
        Assert.Equal("inactive", app.Show("DetailManager.fsMoviePlayer.gameObject"));

        // A catch-up channel whose guide has nothing archived yet lists no dates and no programmes.
        Channel news = App.Server.Panels.channels.Find(c => c.stream_id == 101);
        // An archive duration of 0 means nothing is archived. It is put back to 3 in the finally
        // block.
        lock (App.Server.Gate) news.tv_archive_duration = 0;
        try
        {
            app.Do("click DetailContentBtn#1.contentButton", "wait 2.5");
            // The loader must be hidden even though there is nothing to list.
            Assert.Equal("inactive", app.Show("ScreenLoader.loaderPanel"));
            Assert.Equal("", app.Do("list CatchUpDateBtn").Trim());
            Assert.Equal("", app.Do("list CatchUpDetailBtn").Trim());
        }
        finally
        {
            lock (App.Server.Gate) news.tv_archive_duration = 3;
        }
    }

    [Fact]
    public void StreamVlcCannotOpenPlaysInTheWebPlayerUntilItsExit()
    {
        Channel football;
        // The reference is taken before the detail opens so the channel can be put back later.
        lock (App.Server.Gate) football = App.Server.Panels.channels.Find(c => c.stream_id == 202);
        var app = ToLiveDetail();
        try
        {
            // The detail already lists the channel at #3. With the channel removed from the panel,
            // the app opens it in the web player instead.
            lock (App.Server.Gate) App.Server.Panels.channels.Remove(football);
            app.Do("click DetailContentBtn#3.contentButton", "wait 1");
            Assert.Equal("Football TV", app.Show("DetailManager.chName"));
            string log = app.Do("call DetailManager.Button_FullScreen", "wait 2");
            Assert.Contains("LiveTv Template", log);
            Assert.Contains("const videoURL = '" + App.Server.BaseUrl + "/live/demo/demo123/202.m3u8'",
                app.Show("DetailManager.currentWebPlayer.webglWebView.WebView.Html"));
        }
        finally
        {
            // The channel is reinserted at index 3 because other tests click channels by their
            // position.
            lock (App.Server.Gate) App.Server.Panels.channels.Insert(3, football);
        }

        var page = (Vuplex.WebView.StandInWebView)UnityEngine.Object.FindObjectOfType<Vuplex.WebView.CanvasWebViewPrefab>().WebView;
        // The page sends "exit" to close the web player and return to the detail.
        page.EmitMessage("exit");
        app.Do("wait 1");
        Assert.Equal("inactive", app.Show("DetailManager.fsLiveTvPlayer.gameObject"));
        Assert.Equal("active", app.Show("DetailManager.liveDetailObject"));
        Assert.Equal("Football TV", app.Show("DetailManager.chName"));

        // An episode plays in the web player with its sound on: the page has no unmute control.
        app.Do("call DetailManager.BackFromDetailSceen", "call DeshBoardManager.Button_Series", "call DeshBoardManager.Button_Series", "wait 2");
        SeriesSeason first = App.Server.Panels.series.Find(x => x.series_id == 2001).seasons[0];
        // With the episode removed on the server, it opens in the web player, as the football
        // channel did. The episode is added back in the finally block.
        lock (App.Server.Gate) first.episodes.Remove("Snowbound");
        try
        {
            app.Do("click EpisodeBtn#2.episodeButton", "wait 2");
        }
        finally
        {
            lock (App.Server.Gate) first.episodes.Add("Snowbound");
        }
        string html = app.Show("DetailManager.currentWebPlayer.webglWebView.WebView.Html");
        Assert.Contains("Snowbound", html);
        Assert.DoesNotContain("muted: true", html);
    }

    [Fact]
    public void FullScreenLiveSwitchesChannelsShowsTheGuideAndGoesBack()
    {
        var app = ToLiveDetail();
        app.Do("call DetailManager.Button_FullScreen", "wait 1", "call FSLiveTvPlayer.Button_List");
        Assert.Equal("All", app.Show("FSLiveTvPlayer.allCategoryButtonText"));
        // With false, the category steps from All to Kids.
        app.Do("call FSLiveTvPlayer.ChangeCategoryOnFS false");
        Assert.Equal("Kids", app.Show("FSLiveTvPlayer.allCategoryButtonText"));
        string[] rows = app.Do("list DetailContentBtn").Trim().Split('\n');
        // The row is found by its name instead of a fixed index, taking the last row that ends
        // with "Cartoon Time".
        app.Do("click DetailContentBtn#" + Array.FindLastIndex(rows, r => r.EndsWith("Cartoon Time")) + ".contentButton", "wait 2");
        Assert.Equal("Cartoon Time", app.Show("FSLiveTvPlayer.chNameText"));
        AssertPlays(app, "FSLiveTvPlayer.VLCPlayer");

        app.Do("call FSLiveTvPlayer.Button_Epgs");
        Assert.Equal("active", app.Show("FSLiveTvPlayer.epgListScrollObj"));
        Assert.Contains("Happy Bears", app.Do("list EpgListObj"));
        app.Do("call FSLiveTvPlayer.Button_Fav_Unfav FSLiveTvPlayer.unFavImage");
        Assert.Equal("Added to favorites.", app.Show("ToastMessage.toastText"));
        Assert.Equal("disabled", app.Show("FSLiveTvPlayer.unFavImage"));
        // Two presses of the aspect button reach Zoom. In the movie player, three presses reach
        // Fill.
        app.Do("call FSLiveTvPlayer.Button_aspectRatio", "call FSLiveTvPlayer.Button_aspectRatio");
        Assert.Equal("Zoom", app.Show("FSLiveTvPlayer.aspectRationText"));

        app.Do("call DetailManager.CheckBackCall");
        Assert.Equal("Do you want to exit the player?", app.Show("ScreenManager.popupNoteText"));
        app.Do("click ScreenManager.popupYesButton", "wait 1");
        Assert.Equal("inactive", app.Show("DetailManager.fsLiveTvPlayer.gameObject"));
        Assert.Equal("Cartoon Time", app.Show("DetailManager.chName"));
        AssertPlays(app, "DetailManager.livePlayer");
    }

    [Fact]
    public void FullScreenMovieSkipsThirtySecondsChangesAspectAndGoesBack()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Movies", "call DeshBoardManager.Button_Movies", "wait 1",
            "call DetailManager.Button_Play", "wait 1.5");
        // Each press skips 30 seconds. The range allows for the time already played and the waits.
        app.Do("call FSMoviePlayer.Button_MoveBackForward 1", "wait 0.5");
        Assert.InRange(long.Parse(app.Show("FSMoviePlayer.VLCPlayer.Time")), 30000, 40000);
        app.Do("call FSMoviePlayer.Button_MoveBackForward -1", "wait 0.5");
        Assert.InRange(long.Parse(app.Show("FSMoviePlayer.VLCPlayer.Time")), 0, 10000);
        app.Do("call FSMoviePlayer.Button_aspectRatio", "call FSMoviePlayer.Button_aspectRatio", "call FSMoviePlayer.Button_aspectRatio");
        Assert.Equal("Fill", app.Show("FSMoviePlayer.aspectRationText"));

        app.Do("call DetailManager.CheckBackCall", "click ScreenManager.popupYesButton");
        Assert.Equal("inactive", app.Show("DetailManager.fsMoviePlayer.gameObject"));
        Assert.Equal("active", app.Show("DetailManager.movieDetailObject"));
        // Leaving full screen must stop the player, not only hide it.
        Assert.Equal("False", app.Show("DetailManager.fsMoviePlayer.VLCPlayer.IsPlaying"));
    }

    [Fact]
    public void FullScreenSeriesStepsThroughEpisodesAndStopsAtEitherEnd()
    {
        var app = new App().ToDashboard();
        app.Do("call DeshBoardManager.Button_Series", "call DeshBoardManager.Button_Series", "wait 2",
            "click EpisodeBtn#0.episodeButton", "call FSSeriesPlayer.Button_NextAndPerviousEpisode -1");
        Assert.Equal("There is no previous episode.", app.Show("ToastMessage.toastText"));
        Assert.Equal("The Station - S01E01 - Arrivals", app.Show("FSSeriesPlayer.episodeName"));

        // Season 1 has three episodes and season 2 has two, so four steps from S01E01 cross into
        // the second season and end on S02E02, the last episode.
        app.Do("call FSSeriesPlayer.Button_NextAndPerviousEpisode 1", "call FSSeriesPlayer.Button_NextAndPerviousEpisode 1",
            "call FSSeriesPlayer.Button_NextAndPerviousEpisode 1", "call FSSeriesPlayer.Button_NextAndPerviousEpisode 1", "wait 1.5");
        Assert.Equal("The Station - S02E02 - Lost Luggage", app.Show("FSSeriesPlayer.episodeName"));
        AssertPlays(app, "FSSeriesPlayer.VLCPlayer");
        app.Do("call FSSeriesPlayer.Button_NextAndPerviousEpisode 1");
        Assert.Equal("There is no next episode.", app.Show("ToastMessage.toastText"));
        app.Do("call FSSeriesPlayer.Button_NextAndPerviousEpisode -1", "wait 1.5");
        Assert.Equal("The Station - S02E01 - New Timetable", app.Show("FSSeriesPlayer.episodeName"));
        AssertPlays(app, "FSSeriesPlayer.VLCPlayer");
    }

    [Fact]
    public void FullScreenControlsHideAfterTheirDelayAndComeBackOnMouseMovement()
    {
        var app = ToLiveDetail();
        app.Do("call DetailManager.Button_FullScreen", "wait 1");
        Assert.Equal("active", app.Show("FSLiveTvPlayer.controllerObj"));
        // The controls must be gone within 5.5 seconds of opening full screen, and mouse movement
        // brings them back.
        app.Do("wait 4.5");
        Assert.Equal("inactive", app.Show("FSLiveTvPlayer.controllerObj"));
        app.Do("mouse 4 2");
        Assert.Equal("active", app.Show("FSLiveTvPlayer.controllerObj"));
        // While the channel list is open, mouse movement must not bring the controls back.
        app.Do("call FSLiveTvPlayer.Button_List", "mouse 4 2");
        Assert.Equal("inactive", app.Show("FSLiveTvPlayer.controllerObj"));

        app.Do("call DetailManager.CheckBackCall", "click ScreenManager.popupYesButton", "call DetailManager.BackFromDetailSceen",
            "call DeshBoardManager.Button_Movies", "call DeshBoardManager.Button_Movies", "wait 1", "call DetailManager.Button_Play", "wait 5.5");
        Assert.Equal("inactive", app.Show("FSMoviePlayer.controllerObj"));
        app.Do("mouse -3 1");
        Assert.Equal("active", app.Show("FSMoviePlayer.controllerObj"));
    }
}
