using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tests run as Android so that arrow, Return and Escape keys move and press the focus.
/// </summary>
public class TvTests
{
    /// <summary>The selected control's name, marked when its focus highlight shows.</summary>
    private static string Selected()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        // With nothing selected, or no "Focus" child, this throws and fails the test.
        return selected.name + (selected.transform.Find("Focus").GetComponent<Image>().enabled ? " (focused)" : "");
    }

    [Fact]
    public void RemoteArrowsEnterAndBackDriveTheLoginForms()
    {
        var app = new App().FirstRun(RuntimePlatform.Android);
        app.Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1");
        Assert.Equal("email (focused)", Selected());

        // Down reaches the password, Right its eye button, and Return presses it.
        app.Do("key DownArrow", "key RightArrow", "key Return");
        Assert.Equal("Eye (focused)", Selected());
        Assert.Equal("Standard", app.Show("PurpleLoginManager.password.contentType"));

        app.Do("key Escape", "wait 0.3");
        Assert.Equal("Exit", app.Show("ScreenManager.popupHeaderText"));
        // The exit popup focuses No, so Return dismisses it and focus goes back to Eye.
        Assert.Equal("popupNoButton (focused)", Selected());
        app.Do("key Return");
        Assert.Equal("inactive", app.Show("ScreenManager.exitPopup"));
        Assert.Equal("Eye (focused)", Selected());

        app.Do("call PurpleLoginManager.Button_Skip", "call AllLoginManager.Button_LoginOption 1", "wait 0.5");
        Assert.Equal("playlistNameInput (focused)", Selected());
        // Typing keeps the focus on the name field, so four Downs pass username, password and URL
        // to reach submit.
        app.Do("type AllLoginManager.playlistNameInput Demo", "type AllLoginManager.usernameInput demo",
            "type AllLoginManager.passwordInput demo123", "type AllLoginManager.urlInput " + App.Server.BaseUrl,
            "key DownArrow", "key DownArrow", "key DownArrow", "key DownArrow");
        Assert.Equal("submitButton (focused)", Selected());
        // The URL is the test server, so submitting logs in there and adds its playlist.
        app.Do("key Return", "wait 1.5");
        Assert.Contains("playlistPrefab(Clone): Demo", app.Do("list PlaylistButtonPrefab"));
    }

    [Fact]
    public void WheelAndArrowKeysScrollTheAnnouncements()
    {
        var app = new App().FirstRun(RuntimePlatform.Android);
        app.Do("key DownArrow", "wait 0.5");
        // 1 is the top of the list, and the asserts allow two decimals.
        Assert.Equal(1, double.Parse(app.Show("AnnouncementManager.announceScroll.verticalNormalizedPosition")), 2);

        app.Do("call AnnouncementManager.Button_Announcement ScreenManager.deshBoardScreen", "wait 0.5", "mouse 0 0 -0.5", "wait 0.5");
        Assert.Equal(0.5, double.Parse(app.Show("AnnouncementManager.announceScroll.verticalNormalizedPosition")), 2);
        app.Do("key UpArrow", "wait 0.5");
        Assert.Equal(0.68, double.Parse(app.Show("AnnouncementManager.announceScroll.verticalNormalizedPosition")), 2);

        // With an announcement open, the wheel leaves the list where it was.
        app.Do("click AnnounceObj#1.announceButton", "mouse 0 0 -0.5", "wait 0.5");
        Assert.Equal(0.68, double.Parse(app.Show("AnnouncementManager.announceScroll.verticalNormalizedPosition")), 2);

        // A list that keeps the selected row in view moves by just the part of the row that lies past
        // its top and left edges: 60 of the 600 it can scroll each way, 0.1, in one frame.
        var rows = new GameObject("Rows").AddComponent<ScrollRect>();
        // 1000 of content in 400 of viewport leaves 600 to scroll on each axis.
        rows.viewport.sizeDelta = new Vector2(400, 400);
        rows.content.sizeDelta = new Vector2(1000, 1000);
        rows.verticalNormalizedPosition = rows.horizontalNormalizedPosition = 0.5f;
        var row = new GameObject("Row");
        row.transform.SetParent(rows.content);
        row.transform.localPosition = new Vector3(-210, 210, 0);
        // The scroll rect is a private field, so it is set by reflection.
        typeof(ScrollFocusHandler).GetField("scrollRect", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(rows.gameObject.AddComponent<ScrollFocusHandler>(), rows);
        EventSystem.current.SetSelectedGameObject(row);
        app.Do("mouse 0 0");
        // Up by 0.1 from 0.5 brings the top edge in, and left by 0.1 brings the left edge in.
        Assert.Equal(0.6, rows.verticalNormalizedPosition, 3);
        Assert.Equal(0.4, rows.horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void QrLoginShowsTheDeviceCodeAndImportsItsPlaylistsOnceLinked()
    {
        var app = new App().ToLoginOptions(RuntimePlatform.Android);
        Assert.Equal("active", app.Show("AllLoginManager.scanQrCodeOption"));
        app.Do("call AllLoginManager.Button_LoginWithQrCode");
        string deviceId = app.Show("AllLoginManager.deviceID");
        Assert.Equal(deviceId, app.Show("AllLoginManager.qrCodeInText"));
        Assert.Equal("QRCode", app.Show("AllLoginManager.qrCodeImage.texture"));

        // Linking on the shared server goes under its Gate, and the wait gives the app time to see
        // the link.
        lock (App.Server.Gate) App.Server.LinkDevice(deviceId, "1234", "501");
        app.Do("wait 11");
        Assert.Equal("active", app.Show("ScreenManager.playlistScreen"));
        Assert.Contains("playlistPrefab(Clone): Portal Xtream", app.Do("list PlaylistButtonPrefab"));
        // Single also checks that exactly one playlist was imported.
        Assert.Equal(deviceId, LocalDB.Instance.GetAllPlaylistsDB().Single().activateDeviceCode);
    }

    [Fact]
    public void EscapeOnTheDashboardAsksToExitAndYesQuits()
    {
        var app = new App().ToDashboard(RuntimePlatform.Android);
        // Escape in the settings only goes back to the dashboard, and a second one asks to exit.
        app.Do("call SettingManager.Button_Setting", "wait 0.5", "key Escape", "wait 0.5");
        Assert.Equal("active", app.Show("ScreenManager.deshBoardScreen"));
        Assert.Equal("inactive", app.Show("ScreenManager.exitPopup"));

        app.Do("key Escape", "wait 0.3");
        Assert.Equal("Exit", app.Show("ScreenManager.popupHeaderText"));
        // Left moves the focus from No to Yes.
        app.Do("key LeftArrow", "key Return");
        Assert.True(Engine.QuitRequested);
    }
}
