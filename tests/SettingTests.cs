using System.Linq;
using UnityEngine;
using Xunit;

public class SettingTests
{
    /// <summary>First run, then alice logs in: her cloud playlist and cloud profile lead to the dashboard.</summary>
    private static App AliceDashboard()
    {
        var app = new App().FirstRun();
        app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1",
            "call PurpleLoginManager.Button_Login_Register 0");
        // Alice is the only profile here, so the unindexed profile button is hers.
        return LogIn(app, "alice@example.com", "secret123", "click ProfileButtonPrefab.pButton", "wait 2",
            "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2");
    }

    /// <summary>Logs in on the open login form, opens the first playlist, then runs the lines given.</summary>
    private static App LogIn(App app, string email, string password, params string[] then)
    {
        // The unindexed button opens the first playlist listed.
        app.Do("type PurpleLoginManager.email " + email, "type PurpleLoginManager.password " + password,
            "call PurpleLoginManager.Button_Submit", "wait 2", "click PlaylistButtonPrefab.playlistButton", "wait 2");
        app.Do(then);
        return app;
    }

    /// <summary>
    /// Returns whatever toast text is current, so it is only meaningful when the lines raise a
    /// toast.
    /// </summary>
    private static string Toast(App app, params string[] lines)
    {
        app.Do(lines);
        return app.Show("ToastMessage.toastText");
    }

    [Fact]
    public void SettingsOpenOnTheCloudProfileWithTheAccountAndClose()
    {
        var app = AliceDashboard();
        app.Do("call SettingManager.Button_Setting", "wait 1");
        Assert.Equal("Profile Info", app.Show("SettingManager.settingNameText"));
        Assert.Equal("Alice enabled", app.Show("SettingManager.profileName2") + " " + app.Show("SettingManager.profileImage2"));
        app.Do("call SettingManager.Setting_AccountInfo");
        Assert.Equal("Alice Archer alice@example.com", app.Show("SettingManager.username") + " " + app.Show("SettingManager.email"));
        app.Do("call SettingManager.Button_BackFromSetting");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
    }

    [Fact]
    public void AccountRegisteredFromSettingsChangesItsPasswordAndIsDeleted()
    {
        var app = new App().ToDashboard();
        app.Do("call SettingManager.Button_Setting", "call SettingManager.Button_Login_Register 1", "type PurpleLoginManager.firstName Dana",
            "type PurpleLoginManager.lastName Dale", "type PurpleLoginManager.email dana@example.com", "type PurpleLoginManager.password dana1234",
            "type PurpleLoginManager.confirmPassword dana1234", "call PurpleLoginManager.Button_Submit", "wait 1", "call PurpleLoginManager.Button_CheckStatus");
        LogIn(app, "dana@example.com", "dana1234", "call SettingManager.Button_Setting");
        Assert.Equal("Dana Dale", app.Show("SettingManager.username"));

        string Change(string current, string next, string confirm) => Toast(app, "call SettingManager.Button_ChangePassword",
            "type SettingManager.currentPassword " + current, "type SettingManager.newPassword " + next,
            "type SettingManager.confirmNewPassword " + confirm, "call SettingManager.Submit_On_ChangePassword", "wait 1");
        // Each case varies one input, so each check is reached in turn: mismatch, then length,
        // then the current password.
        Assert.Equal("Passwords do not match.", Change("dana1234", "fresh123", "fresh124"));
        Assert.Equal("The password should be at least 6 characters.", Change("dana1234", "abc", "abc"));
        Assert.Equal("The current password is invalid.", Change("wrong123", "fresh123", "fresh123"));
        Assert.Equal("Password changed successfully.", Change("dana1234", "fresh123", "fresh123"));
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        // The password is checked on the server, not only by the toast.
        lock (App.Server.Gate) Assert.Equal("fresh123", App.Server.Accounts.accounts.Single(a => a.email == "dana@example.com").password);

        string Delete(string password) => Toast(app, "call SettingManager.Button_DeleteAccount", "type SettingManager.enterPassword " + password,
            "call SettingManager.Delete_On_DeleteAccount", "wait 1");
        app.Do("call SettingManager.Button_Setting");
        // The old password now fails, which shows the change took effect on the server.
        Assert.Equal("Invalid password.", Delete("dana1234"));
        Assert.Equal("Account deleted successfully.", Delete("fresh123"));
        lock (App.Server.Gate) Assert.DoesNotContain(App.Server.Accounts.accounts, a => a.email == "dana@example.com");
        // Deleting the account leaves the local Demo playlist in the list.
        Assert.Contains("Demo | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));
    }

    [Fact]
    public void LogoutKeepsTheCloudPlaylistsAsLocalOrDropsThem()
    {
        var app = AliceDashboard();
        // Argument 1 keeps alice's cloud playlists as local ones. The second logout below uses 0,
        // which drops them and leaves the list empty.
        app.Do("call SettingManager.Button_Setting", "call SettingManager.Button_Logout", "call SettingManager.Logout_On_Logout 1", "wait 1");
        Assert.Contains("Alice Cloud TV | https://**************** | Local", app.Do("list PlaylistButtonPrefab"));

        app.Do("click PlaylistButtonPrefab.playlistButton", "wait 2", "call SettingManager.Button_Setting");
        // The login entry is shown because no account is signed in.
        Assert.Equal("active", app.Show("SettingManager.loginAccount"));
        app.Do("call SettingManager.Button_Login_Register 0");
        LogIn(app, "alice@example.com", "secret123", "click ProfileButtonPrefab.pButton", "wait 2", "call SettingManager.Button_Setting",
            "call SettingManager.Button_Logout", "call SettingManager.Logout_On_Logout 0", "wait 1");
        Assert.Equal("", app.Do("list PlaylistButtonPrefab"));
        Assert.Equal("active", app.Show("ScreenManager.allLoginsScreen"));
    }

    [Fact]
    public void PlaylistInfoShowsTheXtreamAndOneStreamAccountsAndTheDnsToggleShowsAddresses()
    {
        var app = new App().ToLoginOptions().AddXtream("Alice", "alice", "alice123");
        app.Do("call AllLoginManager.Button_LoginOption 4", "type AllLoginManager.playlistNameInput One", "type AllLoginManager.usernameInput demo",
            "type AllLoginManager.passwordInput demo123", "type AllLoginManager.urlInput " + App.Server.BaseUrl, "call AllLoginManager.Button_Submit", "wait 1.5",
            "click PlaylistButtonPrefab.playlistButton", "wait 2", "click DataFetchManager.startIn", "wait 1", "click DataFetchManager.startIn", "wait 2",
            "call SettingManager.Button_Setting", "call SettingManager.Setting_PlaylistInfo", "wait 1");
        // Dates are offsets from the server start time, shown in local time in the same format as
        // the info list, so the expected text does not depend on the current date.
        string Day(int days) => App.Server.StartedAt.AddDays(days).ToLocalTime().ToString("dd MMM yyyy");
        Assert.Contains("Alice | alice | Active | Yes | 0 | " + Day(-10) + " | " + Day(30) + " | 1 |", app.Do("list SettingManager"));

        // The DNS toggle starts off. Turned on, the playlist list shows the real server address
        // instead of a masked one.
        Assert.Equal("active", app.Show("SettingManager.dnsOffImage"));
        app.Do("call SettingManager.DNS_Toggle", "call SettingManager.Button_AllPlaylist", "wait 1");
        Assert.Contains("One | " + App.Server.BaseUrl + " | Local", app.Do("list PlaylistButtonPrefab"));

        // Button #1 is "One", the second playlist added.
        app.Do("click PlaylistButtonPrefab#1.playlistButton", "wait 3", "call SettingManager.Button_Setting", "call SettingManager.Setting_PlaylistInfo", "wait 1");
        Assert.Contains("One | demo | Active | No | 0 | " + Day(-200) + " | " + Day(180) + " | 2 |", app.Do("list SettingManager"));
    }

    [Fact]
    public void PreferencesApplyAndTheLanguageChangeReloadsTheScene()
    {
        var app = new App().ToDashboard();
        // The default player requests .ts streams. After M3u8Button the next channel is requested
        // as .m3u8.
        Assert.Contains("/live/demo/demo123/101.ts", app.Do("call DeshBoardManager.Button_LiveTv", "wait 1"));
        app.Do("call SettingManager.Button_Setting", "call SettingManager.Setting_PlayerSelection", "call SettingManager.M3u8Button",
            "call SettingManager.Button_BackFromSetting");
        Assert.Matches(@"/live/demo/demo123/\d+\.m3u8", app.Do("call DetailManager.Button_Next_Previous_Category true", "wait 1"));

        app.Do("call SettingManager.Button_Setting", "call SettingManager.Setting_TimeFormat", "wait 0.1");
        // The default is a 12-hour clock. MaxHourButton switches to 24-hour.
        Assert.Matches(@"^\d\d:\d\d [AP]M$", app.Show("SettingManager.timeTexts[0]"));
        app.Do("call SettingManager.MaxHourButton");
        Assert.Matches(@"^\d\d:\d\d$", app.Show("SettingManager.timeTexts[0]"));
        Assert.Equal("Cache cleared successfully.", Toast(app, "call SettingManager.Setting_ClearCache", "call SettingManager.ClearCacheButton"));

        app.Do("call SettingManager.Setting_GeneralSettings", "call SettingManager.AutoUpdateChannelButton", "call SettingManager.AutoUpdateMovieButton",
            "call SettingManager.Setting_UserConsent", "call SettingManager.UserConsent_Toggle", "click ScreenManager.popupYesButton",
            "call SettingManager.Setting_HoneyGainConsent", "call SettingManager.HoneyGainConsent_Toggle", "click ScreenManager.popupYesButton",
            "call SettingManager.Setting_SpeedTest");
        // GetInt defaults to 1, so keys never written read 1. AutoUpdateSeries is never toggled
        // and stays 1. The other four were switched from 1 to 0, and each consent only after
        // confirming its popup.
        Assert.Equal("0 0 1 0 0", string.Join(" ", new[] { "AutoUpdateChannel", "AutoUpdateMovie", "AutoUpdateSeries", "UserConsent", "HoneyGainConsent" }
            .Select(p => PlayerPrefs.GetInt(p, 1))));
        // The last setting opened, the speed test, is the visible panel.
        Assert.Equal("active", app.Show("SettingManager.allSettingPanel[13]"));
        Assert.Contains("OpenURL " + App.Server.BaseUrl + "/legal/privacy", app.Do("call SettingManager.Setting_PrivacyPolicy"));

        string refresh = app.Do("call SettingManager.Setting_RefreshData", "call SettingManager.RefreshLiveTv", "wait 2");
        // RefreshLiveTv deletes only the live content of playlist 1. Movie content stays.
        Assert.Contains("Deleted live content for playlist 1", refresh);
        Assert.DoesNotContain("Deleted movie content", refresh);
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));

        app.Do("call SettingManager.Button_Setting", "call SettingManager.Setting_ChangeLanguage", "call SettingManager.Button_ChangeLanguage 1");
        Assert.Equal("Restart", app.Show("ScreenManager.popupHeaderText"));
        // The instance is kept to prove that confirming the popup reloads the scene and creates a
        // new SettingManager.
        SettingManager before = SettingManager.Instance;
        string reload = app.Do("click ScreenManager.popupYesButton", "wait 6");
        Assert.NotSame(before, SettingManager.Instance);
        Assert.Contains("Loaded language: fr", reload);
        // After the reload the app reopens the last playlist and returns to the dashboard.
        Assert.Contains("Open Last Playlist", reload);
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
    }

    [Fact]
    public void ParentalPasswordLocksCategoriesOfEachTypeAndTheLockedOnesAskForIt()
    {
        var app = new App().ToDashboard();
        // old defaults to empty because no parental password exists before the first submit.
        string Submit(string password, string confirm, string old = "") => Toast(app, "type SettingManager.oldPasswordInput " + old,
            "type SettingManager.parentalPasswordInput " + password, "type SettingManager.confirmParentalPasswordInput " + confirm,
            "call SettingManager.Parental_Button_Submit");
        app.Do("call SettingManager.Button_Setting", "call SettingManager.Setting_ParentalControl");
        Assert.Equal("Set Your Parental Password", app.Show("SettingManager.headerText"));
        Assert.Equal("Passwords do not match.", Submit("1234", "1235"));
        // The inputs match, so only the four-digit rule fails.
        Assert.Equal("The parental password should be 4 digits.", Submit("12", "12"));
        Assert.Equal("Password set successfully.", Submit("1234", "1234"));
        Assert.Equal("Enter Your Parental Password", app.Show("SettingManager.headerText"));
        Assert.Equal("Enter Correct Password", Toast(app, "type SettingManager.parentalPasswordInput 9999", "call SettingManager.Parental_Button_Confirm"));

        app.Do("type SettingManager.parentalPasswordInput 1234", "call SettingManager.Parental_Button_Confirm", "call SettingManager.Parental_Button_LoadCategory");
        Assert.Contains("ParentalCategoryButton#6 ParentalCategoryButton 0: Drama Series", app.Do("list ParentalCategoryButton"));
        // Button #1 is clicked twice and ends unlocked. Only #0, #3 and #6 stay locked, one
        // category of each type.
        app.Do("click ParentalCategoryButton#0.categoryButton", "click ParentalCategoryButton#3.categoryButton", "click ParentalCategoryButton#6.categoryButton",
            "click ParentalCategoryButton#1.categoryButton", "click ParentalCategoryButton#1.categoryButton");
        Assert.Equal("active inactive", app.Show("ParentalCategoryButton#0.lockIcon") + " " + app.Show("ParentalCategoryButton#1.lockIcon"));
        // Locked category ids are stored per playlist (suffix 1) as a JSON list of strings.
        Assert.Equal("{\"categories\":[\"1\",\"10\",\"20\"]}", PlayerPrefs.GetString("LockedCategories_1"));

        app.Do("call SettingManager.Parental_Button_ChangePassword");
        // The old password is checked before the new pair.
        Assert.Equal("The old password was incorrect.", Submit("4321", "4321", "1111"));
        Assert.Equal("Passwords do not match.", Submit("4321", "4322", "1234"));
        Assert.Equal("Password changed successfully.", Submit("4321", "4321", "1234"));

        app.Do("call SettingManager.Button_BackFromSetting", "call DeshBoardManager.Button_LiveTv", "wait 1");
        // The locked live category is marked as locked.
        Assert.Equal("active", app.Show("DetailManager.lockedObject"));
        app.Do("click DetailContentBtn#0.contentButton");
        Assert.Equal("active", app.Show("SettingManager.parentalPasswordPopup"));
        // After the change, the old password "1234" no longer opens a locked category.
        Assert.Equal("Please enter the correct parental password.", Toast(app, "type SettingManager.popupPasswordInput 1234",
            "call SettingManager.Parental_Button_SubmitOnParentalPasswordPopup"));
        Assert.Contains("/live/demo/demo123/101.ts", app.Do("type SettingManager.popupPasswordInput 4321",
            "call SettingManager.Parental_Button_SubmitOnParentalPasswordPopup", "wait 1"));
    }
}
