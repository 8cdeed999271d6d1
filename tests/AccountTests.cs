using System;
using Server;
using Xunit;

public class AccountTests
{
    /// <summary>First run and consent: the vendor login screen is open.</summary>
    private static App ToPurpleLogin()
    {
        var app = new App().FirstRun();
        app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1");
        return app;
    }

    /// <summary>
    /// Registers Dan Doe with password pass123, which the tests read back, and returns the toast
    /// text.
    /// </summary>
    private static string Register(App app, string email)
    {
        app.Do("call PurpleLoginManager.Button_Login_Register 1", "type PurpleLoginManager.firstName Dan", "type PurpleLoginManager.lastName Doe",
            "type PurpleLoginManager.email " + email, "type PurpleLoginManager.password pass123",
            "type PurpleLoginManager.confirmPassword pass123", "call PurpleLoginManager.Button_Submit", "wait 1");
        return app.Show("ToastMessage.toastText");
    }

    /// <summary>
    /// The empty-field checks pass with a wait of 0, so their toast appears at once; a successful
    /// login uses 3 seconds, which also covers the cloud playlist sync the login test checks.
    /// </summary>
    private static string LogIn(App app, string email, string password, double wait = 3)
    {
        app.Do("type PurpleLoginManager.email " + email, "type PurpleLoginManager.password " + password,
            "call PurpleLoginManager.Button_Submit", "wait " + wait);
        return app.Show("ToastMessage.toastText");
    }

    [Fact]
    public void RegisterCreatesTheAccountButNotTwice()
    {
        var app = ToPurpleLogin();
        string email = Guid.NewGuid().ToString("N") + "@example.com";
        Register(app, email);
        Assert.Equal("active", app.Show("PurpleLoginManager.registerCompletePopup"));
        Assert.Equal(email, app.Show("PurpleLoginManager.registerMail"));
        // Server data is only read under App.Server.Gate, as everywhere in these tests.
        lock (App.Server.Gate) Assert.Equal("Dan", App.Server.Accounts.accounts.Find(a => a.email == email).first_name);
        Assert.Equal("pass123", SDKTest.GetPurplePassword());

        Assert.Equal("This email has already been taken.", Register(app, "alice@example.com"));
    }

    [Fact]
    public void LoginStoresTheLoginAndSyncsTheCloudPlaylists()
    {
        var app = ToPurpleLogin();
        Assert.Equal("Login successful.", LogIn(app, "alice@example.com", "secret123"));
        Assert.Equal("1001", SDKTest.GetPurplelogin().data.user.user_id);
        Assert.NotEmpty(SDKTest.GetPurplelogin().data.token);
        Assert.NotEmpty(SDKTest.GetPurplelogin().data.access_token);
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        Assert.Contains("Alice Cloud TV | https://**************** | Cloud", app.Do("list PlaylistButtonPrefab"));
        Assert.Equal("301", Assert.Single(LocalDB.Instance.GetAllPlaylistsDB()).id);
    }

    [Fact]
    public void LoginRefusesEmptyFieldsWrongPasswordAndUnusableAccounts()
    {
        var app = ToPurpleLogin();
        // One app for all attempts: each call retypes both fields, so no earlier entry carries
        // over.
        Assert.Equal("Enter Email", LogIn(app, "", "", 0));
        Assert.Equal("Enter Password", LogIn(app, "alice@example.com", "", 0));
        Assert.Equal("Invalid email or password.", LogIn(app, "alice@example.com", "wrong12", 1));
        Assert.Equal("This email is not registered.", LogIn(app, "nobody@example.com", "secret123", 1));
        Assert.Equal("Please verify your email.", LogIn(app, "bob@example.com", "secret123", 1));
        Assert.Equal("Your account is inactive.", LogIn(app, "carol@example.com", "secret123", 1));
        // None of the refused attempts may leave a stored login.
        Assert.False(SDKTest.HasPurpleLogin());
        Assert.Equal("active", app.Show("ScreenManager.purpleLogInScreen"));
    }

    [Fact]
    public void ForgotPasswordSendsTheResetLinkToAKnownEmail()
    {
        var app = ToPurpleLogin();
        app.Do("call PurpleLoginManager.Button_ForgetPassword", "type PurpleLoginManager.emailForForget nobody@example.com",
            "call PurpleLoginManager.Button_SendMail", "wait 1");
        Assert.Equal("No user is associated with this account.", app.Show("ToastMessage.toastText"));

        app.Do("type PurpleLoginManager.emailForForget alice@example.com", "call PurpleLoginManager.Button_SendMail", "wait 1");
        Assert.Equal("A password reset link has been sent to your email.", app.Show("ToastMessage.toastText"));
        Assert.Equal("inactive", app.Show("PurpleLoginManager.forgetPasswordPopup"));
        lock (App.Server.Gate) Assert.Contains("alice@example.com", App.Server.PasswordResetRequests);
    }

    [Fact]
    public void SkipOpensTheOptionsThenCheckStatusLeadsToALoginThatJoinsTheMediaCloud()
    {
        var app = new App().ToLoginOptions();
        Assert.Equal("active", app.Show("ScreenManager.allLoginsScreen"));
        Assert.False(SDKTest.HasPurpleLogin());

        string email = Guid.NewGuid().ToString("N") + "@example.com";
        app.Do("call AllLoginManager.Button_PurpleLoginOption");
        Register(app, email);
        // Check Status closes the completion popup and enables loginOrange before any login.
        app.Do("call PurpleLoginManager.Button_CheckStatus");
        Assert.Equal("inactive", app.Show("PurpleLoginManager.registerCompletePopup"));
        Assert.Equal("enabled", app.Show("PurpleLoginManager.loginOrange"));

        Assert.Equal("Login successful.", LogIn(app, email, "pass123"));
        string userId = SDKTest.GetPurplelogin().data.user.user_id;
        // A first login of a new account also adds a media cloud user named by its user id.
        lock (App.Server.Gate) Assert.Contains(App.Server.Accounts.media_users, m => m.username == userId);
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
    }
}
