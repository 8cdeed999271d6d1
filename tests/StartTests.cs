using Xunit;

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

        app.Start().Do("wait 3.5");
        Assert.Equal("inactive", app.Show("ScreenManager.firstThingsScreen"));
        Assert.Equal("", app.Show("ScreenManager.firstThingsHeaderText"));
    }
}
