using Xunit;

/// <summary>
/// Each test drives a fresh App with text commands and reads its state back as strings through
/// Show.
/// </summary>
public class StartTests
{
    [Fact]
    public void FirstRunChoosesLanguageAndIsRememberedOnTheNextStart()
    {
        var app = new App().Start();
        app.Do("wait 3.5");
        Assert.Equal("Select Language", app.Show("ScreenManager.firstThingsHeaderText"));

        app.Do("call ScreenManager.Button_SelectLanguage 0", "call ScreenManager.Button_NextOnFirstThing");
        Assert.Equal("All Set!", app.Show("ScreenManager.firstThingsHeaderText"));

        // Restarting the same App keeps the language saved on the first run, so the first-run
        // screen stays inactive and its header is never filled.
        app.Start().Do("wait 3.5");
        Assert.Equal("inactive", app.Show("ScreenManager.firstThingsScreen"));
        Assert.Equal("", app.Show("ScreenManager.firstThingsHeaderText"));
    }

    [Fact]
    public void NewerServerVersionOffersUpdateThenConsentLeadsToLogin()
    {
        // App.Server is shared by all tests, so it is changed only under its Gate, and "2.0" makes
        // the server newer than the app.
        lock (App.Server.Gate) App.Server.App.config["version"]["version_name"] = "2.0";
        try
        {
            var app = new App().FirstRun();
            Assert.Equal("Update", app.Show("ScreenManager.popupHeaderText"));
            Assert.Contains("OpenURL " + App.Server.BaseUrl + "/download", app.Do("click ScreenManager.popupYesButton"));

            // Declining the update lets the start continue to the privacy consent screen.
            app.Start().Do("wait 4.5", "click ScreenManager.popupNoButton");
            Assert.Equal("active", app.Show("ScreenManager.privacyConsentScreen"));
            Assert.Contains("OpenURL " + App.Server.BaseUrl + "/legal/terms", app.Do("call TextClickHandler.OpenLink PurpleTerms"));
            Assert.Contains("OpenURL " + App.Server.BaseUrl + "/legal/privacy", app.Do("call TextClickHandler.OpenLink PurplePrivacy"));

            // The box is checked before agreeing, and the wait lets the login screen open.
            app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1");
            Assert.Equal("active", app.Show("ScreenManager.purpleLogInScreen"));
        }
        finally
        {
            // Put the server back to "1.0" even when an assert fails, or other tests would meet
            // the update popup.
            lock (App.Server.Gate) App.Server.App.config["version"]["version_name"] = "1.0";
        }
    }

    [Fact]
    public void RebrandedStartAppliesTheCodeThemeAndOpensTheCodeLogin()
    {
        // The rebrand code is used as it stands to choose the theme.
        var app = new App().Start(rebrand: "XTREAM1");
        app.Do("wait 5");
        Assert.Equal("RGBA(0.118, 0.533, 0.898, 1.000)", app.Show("ScreenManager.theme1Color"));
        Assert.Equal("2x2", app.Show("ScreenManager.splashLogo.sprite"));
        Assert.Equal("Select Language", app.Show("ScreenManager.firstThingsHeaderText"));

        // Two Nexts get past the first-run steps, and a rebranded start goes to the list of logins
        // rather than the purple login.
        app.Do("call ScreenManager.Button_NextOnFirstThing", "call ScreenManager.Button_NextOnFirstThing", "wait 1.5");
        Assert.Equal("active", app.Show("ScreenManager.allLoginsScreen"));
    }

    [Fact]
    public void PopupsAndConsentButtons()
    {
        var app = new App().FirstRun();
        Assert.Equal("0", app.Show("SettingManager.HoneyGainConsent"));
        Assert.Contains("Service started", app.Do("call ScreenManager.HoneyGain_Accept", "wait 1"));
        Assert.Equal("1", app.Show("SettingManager.HoneyGainConsent"));
        Assert.Equal("active", app.Show("ScreenManager.purpleLogInScreen"));
        Assert.Contains("Show BrightSDK Consent Dialog", app.Do("call BSDKController.ButtonAccept_OnBrightSDK"));

        // EyeButton toggles, so the first call shows the password and the second hides it again.
        app.Do("call ScreenManager.EyeButton PurpleLoginManager.password");
        Assert.Equal("Standard", app.Show("PurpleLoginManager.password.contentType"));
        app.Do("call ScreenManager.EyeButton PurpleLoginManager.password");
        Assert.Equal("Password", app.Show("PurpleLoginManager.password.contentType"));

        app.Do("call PurpleLoginManager.CheckBackCall");
        Assert.Equal("Exit", app.Show("ScreenManager.popupHeaderText"));
        // No only closes the popup, and only Yes asks the engine to quit.
        app.Do("click ScreenManager.popupNoButton");
        Assert.Equal("inactive", app.Show("ScreenManager.exitPopup"));
        app.Do("call PurpleLoginManager.CheckBackCall", "click ScreenManager.popupYesButton");
        Assert.True(UnityEngine.Engine.QuitRequested);
    }

    [Fact]
    public void AnnouncementsListFromTheConfigAndOpen()
    {
        var app = new App().FirstRun();
        app.Do("call AnnouncementManager.Button_Announcement ScreenManager.deshBoardScreen", "wait 0.5");
        Assert.Equal("active", app.Show("ScreenManager.announcementScreen"));
        Assert.Contains("AnnounceObj#1 announceObjPrefab(Clone): Maintenance", app.Do("list AnnounceObj"));

        app.Do("click AnnounceObj#1.announceButton");
        Assert.Equal("Maintenance", app.Show("AnnouncementManager.titleText"));
        // The first Back closes the open announcement and the second leaves the list for the
        // dashboard it was opened from.
        app.Do("call AnnouncementManager.Button_Back", "call AnnouncementManager.Button_Back");
        Assert.Equal("inactive", app.Show("AnnouncementManager.openAnnouncePanel"));
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
    }
}
