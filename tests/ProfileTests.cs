using System;
using Server;
using Xunit;

public class ProfileTests
{
    /// <summary>Logs in as alice from the first run and opens her cloud playlist: its profile screen. With
    /// expiredToken, the media-cloud token of the login has expired by then.</summary>
    private static App ToCloudProfiles(bool expiredToken = false)
    {
        // Every test starts from a first run, so no login, playlist or profile is left over from
        // an earlier test.
        var app = new App().FirstRun();
        // The normal lifetime is read first so the finally block can put it back.
        long lifetime = App.Server.Accounts.settings.media_token_lifetime_seconds;
        // A lifetime of -1 makes the token issued at this login already expired. The write holds
        // App.Server.Gate, like every other touch of the server state.
        lock (App.Server.Gate) App.Server.Accounts.settings.media_token_lifetime_seconds = expiredToken ? -1 : lifetime;
        try
        {
            app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1",
                "type PurpleLoginManager.email alice@example.com", "type PurpleLoginManager.password secret123",
                "call PurpleLoginManager.Button_Submit", "wait 3");
        }
        finally
        {
            // This is restored even if a login step throws, so later tests get tokens with the
            // normal lifetime.
            lock (App.Server.Gate) App.Server.Accounts.settings.media_token_lifetime_seconds = lifetime;
        }
        // The playlist opens after the restore, so only the token issued during login is expired.
        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 3");
        return app;
    }

    private static CloudProfile Cloud(string name)
    {
        // media_users[0] is alice. Find returns null when no profile has the name, and
        // DeletesAProfile relies on that null.
        lock (App.Server.Gate) return App.Server.Accounts.media_users[0].profiles.Find(p => p.profile_name == name);
    }

    /// <summary>Gives alice's cloud playlist a second profile while the action runs, then only "Alice" again.</summary>
    private static void WithKids(string pin, Action action)
    {
        // The profile goes on alice's playlist (user 1001, playlist 301), so it is listed next to
        // "Alice". An empty pin means an unlocked profile.
        lock (App.Server.Gate) App.Server.Accounts.media_users[0].profiles.Add(new CloudProfile
        {
            _id = "65a1f0c2e4b0a1b2c3d4e5f7", profile_id = "kids", user_id = "1001", playlist_id = "301",
            profile_name = "Kids", pin = pin, parental_pin = "", profile_image = App.Server.BaseUrl + "/img/avatars/people/sam.png"
        });
        try
        {
            action();
        }
        finally
        {
            // This removes every profile but "Alice", including ones a test created or renamed
            // (Teens), so the next test again sees only "Alice".
            lock (App.Server.Gate) App.Server.Accounts.media_users[0].profiles.RemoveAll(p => p.profile_name != "Alice");
        }
    }

    [Fact]
    public void ProfileWithAPinOpensOnlyWithTheRightPin() => WithKids("1234", () =>
    {
        var app = ToCloudProfiles();
        // "Alice" is button #0, so the added profile is always #1.
        Assert.Contains("ProfileButtonPrefab#1 profilePrefab(Clone): Kids", app.Do("list ProfileButtonPrefab"));
        // A wrong PIN must keep the PIN panel open and show a toast.
        app.Do("click ProfileButtonPrefab#1.pButton", "type ProfileManager.enterPinInput 9999", "call ProfileManager.Button_SubmitOnEnterPinPanel");
        Assert.Equal("Please enter the correct PIN.", app.Show("ToastMessage.toastText"));
        Assert.Equal("active", app.Show("ProfileManager.enterPinPanel"));

        app.Do("type ProfileManager.enterPinInput 1234", "call ProfileManager.Button_SubmitOnEnterPinPanel", "wait 2",
            "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal("Kids", app.Show("ProfileManager.openProfile.profile_name"));
    });

    [Fact]
    public void CreatesAProfileWithNamePinAndImageButNotWithAnEmptyOrTakenName() => WithKids("", () =>
    {
        // With the expired token, creating the profile must still succeed.
        var app = ToCloudProfiles(expiredToken: true);
        app.Do("call ProfileManager.Button_AddProfile", "call ProfileManager.Button_SubmitOnCreateProfile");
        Assert.Equal("Please enter a name.", app.Show("ToastMessage.toastText"));
        // "Kids" already exists through WithKids, which triggers the duplicate-name check.
        app.Do("type ProfileManager.nameInput Kids", "call ProfileManager.Button_SubmitOnCreateProfile");
        Assert.Equal("A profile with this name already exists.", app.Show("ToastMessage.toastText"));

        // The confirmation swaps two digits, so only the match check fails.
        app.Do("type ProfileManager.nameInput Teens", "call ProfileManager.Button_SecureProfile", "type ProfileManager.pinInput 1234",
            "type ProfileManager.confirmPinInput 1243", "call ProfileManager.Button_SubmitOnSetPin");
        Assert.Equal("PINs do not match.", app.Show("ToastMessage.toastText"));
        app.Do("type ProfileManager.confirmPinInput 1234", "call ProfileManager.Button_SubmitOnSetPin",
            "call ProfileManager.Button_ShowProfileImage", "click PIButtonPrefab#3.piButton", "call ProfileManager.Button_SubmitOnCreateProfile", "wait 3");
        Assert.Contains("ProfileButtonPrefab#2 profilePrefab(Clone): Teens", app.Do("list ProfileButtonPrefab"));
        // Setting a PIN shows the lock icon on the new profile.
        Assert.Equal("active", app.Show("ProfileButtonPrefab#2.lockIcon"));
        Assert.Equal("1234", Cloud("Teens").pin);
        Assert.Equal(App.Server.BaseUrl + "/img/avatars/animals/bear.png", Cloud("Teens").profile_image);
    });

    [Fact]
    public void EditsNamePinAndImageBehindThePin() => WithKids("1234", () =>
    {
        var app = ToCloudProfiles();
        app.Do("click ProfileButtonPrefab#1.eButton", "type ProfileManager.enterPinInput 1234", "call ProfileManager.Button_SubmitOnEnterPinPanel");
        Assert.Equal("Edit Profile", app.Show("ProfileManager.headerText"));
        Assert.Equal("Kids", app.Show("ProfileManager.nameInput"));

        // A new name alone keeps the pin.
        app.Do("type ProfileManager.nameInput Teens", "call ProfileManager.Button_SubmitOnCreateProfile", "wait 3");
        Assert.Contains("ProfileButtonPrefab#1 profilePrefab(Clone): Teens", app.Do("list ProfileButtonPrefab"));
        // A rename without a new PIN leaves the stored PIN "1234" unchanged.
        Assert.Equal("1234", Cloud("Teens").pin);

        app.Do("click ProfileButtonPrefab#1.eButton", "type ProfileManager.enterPinInput 1234", "call ProfileManager.Button_SubmitOnEnterPinPanel",
            "call ProfileManager.Button_SecureProfile", "call ProfileManager.Button_SecureProfile", "type ProfileManager.pinInput 5678",
            "type ProfileManager.confirmPinInput 5678", "call ProfileManager.Button_SubmitOnSetPin", "call ProfileManager.Button_ShowProfileImage",
            "click PIButtonPrefab#5.piButton", "call ProfileManager.Button_SubmitOnCreateProfile", "wait 3");
        Assert.Equal("5678", Cloud("Teens").pin);
        Assert.Equal(App.Server.BaseUrl + "/img/avatars/animals/owl.png", Cloud("Teens").profile_image);
        Assert.Equal("active", app.Show("ProfileButtonPrefab#1.lockIcon"));
    });

    [Fact]
    public void DeletesAProfile() => WithKids("", () =>
    {
        var app = ToCloudProfiles();
        // Delete mode is on, so clicking a profile opens the confirmation popup instead of the
        // profile.
        app.Do("call ProfileManager.Button_DeleteProfile", "click ProfileButtonPrefab#1.pButton");
        Assert.Equal("Delete Profile", app.Show("ScreenManager.popupHeaderText"));

        // The cloud refuses the first try: the loader goes and the profile stays.
        CloudProfile kids = Cloud("Kids");
        // With the profile gone from the server, the delete request fails. The same object is
        // added back, so the retry deletes a profile that exists.
        lock (App.Server.Gate) App.Server.Accounts.media_users[0].profiles.Remove(kids);
        app.Do("click ScreenManager.popupYesButton", "wait 2");
        lock (App.Server.Gate) App.Server.Accounts.media_users[0].profiles.Add(kids);
        Assert.Equal("inactive", app.Show("ScreenLoader.loaderPanel"));
        Assert.Equal("Something went wrong, please try again later.", app.Show("ToastMessage.toastText"));
        Assert.Contains("Kids", app.Do("list ProfileButtonPrefab"));

        // The second attempt succeeds, and the server no longer has the profile.
        app.Do("click ProfileButtonPrefab#1.pButton", "click ScreenManager.popupYesButton", "wait 3");
        Assert.DoesNotContain("Kids", app.Do("list ProfileButtonPrefab"));
        Assert.Null(Cloud("Kids"));
    });

    [Fact]
    public void ChoosesAnImageFromTheImageApiCategories()
    {
        var app = ToCloudProfiles();
        app.Do("call ProfileManager.Button_AddProfile", "call ProfileManager.Button_ShowProfileImage");
        // Trim drops the trailing line break of the listing. The categories must come in this
        // order.
        Assert.Equal("PICategoryPrefab#0 piCategoryPrefab(Clone): People\nPICategoryPrefab#1 piCategoryPrefab(Clone): Animals",
            app.Do("list PICategoryPrefab").Trim());
        app.Do("click PIButtonPrefab#4.piButton", "wait 0.5");
        // Picking an image closes the image panel and shows the chosen image.
        Assert.Equal("inactive", app.Show("ProfileManager.profileImagesPanel"));
        Assert.Equal("enabled", app.Show("ProfileManager.profileImage"));
    }

    [Fact]
    public void FavouritesOfALocalPlaylistToggleFromDetailAndFullScreenAndSurviveARestart()
    {
        // ToDashboard uses the local demo playlist, whose profile is "demoProfile".
        var app = new App().ToDashboard();
        Assert.Equal("demoProfile", app.Show("ProfileManager.openProfile.profile_name"));
        app.Do("call DeshBoardManager.Button_LiveTv", "call DeshBoardManager.Button_LiveTv", "wait 1",
            "call DetailManager.Button_FavOnLiveTv DetailManager.unFavImageLive");
        Assert.Equal("Added to favorites.", app.Show("ToastMessage.toastText"));
        // Toggling in full screen removes the favourite just added from the detail screen. The
        // next line adds it again.
        app.Do("call DetailManager.Button_FullScreen", "wait 1", "call FSLiveTvPlayer.Button_Fav_Unfav FSLiveTvPlayer.unFavImage");
        Assert.Equal("Removed from favorites.", app.Show("ToastMessage.toastText"));
        app.Do("call FSLiveTvPlayer.Button_Fav_Unfav FSLiveTvPlayer.unFavImage", "call FSLiveTvPlayer.BackFromFullScreen", "wait 1",
            "call DetailManager.BackFromDetailSceen", "call DeshBoardManager.Button_Movies", "call DeshBoardManager.Button_Movies", "wait 1",
            "call DetailManager.Button_FavOnMovie DetailManager.unFavImageMovie", "call DetailManager.BackFromDetailSceen",
            "call DeshBoardManager.Button_Series", "call DeshBoardManager.Button_Series", "wait 1",
            "call DetailManager.Button_FavOnSeries DetailManager.unFavImageSeries", "call DetailManager.Button_OpenAllCategoryPanel");
        Assert.Contains("Favorite | 1", app.Do("list CategoryBtn"));
        // Three favourites remain: one live channel, one movie and one series. Only the live one
        // counts in this category list.
        Assert.Equal("3", app.Show("FavHisManager.favoriteFromDB.Count"));

        // Start restarts the app. The same counts afterwards show the favourites were stored, not
        // only held in memory.
        app.Start().Do("wait 6", "call DeshBoardManager.Button_LiveTv", "call DeshBoardManager.Button_LiveTv", "wait 1",
            "call DetailManager.Button_OpenAllCategoryPanel");
        Assert.Contains("Favorite | 1", app.Do("list CategoryBtn"));
        Assert.Equal("inactive", app.Show("DetailManager.unFavImageLive"));
        Assert.Equal("3", app.Show("FavHisManager.favoriteFromDB.Count"));
    }

    [Fact]
    public void FavouritesBelongToTheCloudProfileAndSurviveARestart() => WithKids("", () =>
    {
        var app = ToCloudProfiles();
        // Button #0 is "Alice", so the favourite belongs to her profile.
        app.Do("click ProfileButtonPrefab#0.pButton", "wait 2", "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn",
            "wait 2", "call DeshBoardManager.Button_LiveTv", "call DeshBoardManager.Button_LiveTv", "wait 1",
            "call DetailManager.Button_FavOnLiveTv DetailManager.unFavImageLive");
        Assert.Equal("Added to favorites.", app.Show("ToastMessage.toastText"));

        app.Start().Do("wait 6");
        // The restart reopens the last profile used.
        Assert.Equal("Alice", app.Show("ProfileManager.openProfile.profile_name"));
        Assert.Equal("1", app.Show("FavHisManager.favoriteFromDB.Count"));

        app.Do("call PlaylistManager.Button_SwitchPlaylist", "click ScreenManager.popupYesButton", "wait 3",
            "click ProfileButtonPrefab#1.pButton", "wait 4");
        Assert.Equal("Kids", app.Show("ProfileManager.openProfile.profile_name"));
        // Favourites are kept per profile, so "Kids" starts with none.
        Assert.Equal("0", app.Show("FavHisManager.favoriteFromDB.Count"));
    });
}
