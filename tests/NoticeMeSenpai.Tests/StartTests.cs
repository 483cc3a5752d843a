using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewPlayerReachesTheHubWithTheTutorialsFirstText()
    {
        Game.Start();

        Assert.IsType<GenericScene>(Game.Current);
        Assert.IsType<GameScene>(Game.Current.Parent);
        Assert.Equal("1000", Game.Text("LOWER_LEFT/coin/text"));
        Assert.Equal("30", Game.Text("LOWER_LEFT/gem/text"));
        Assert.Equal("Welcome!", Game.Text("popup/title"));
    }

    [Fact]
    public void BackOnTheHubAsksToQuit()
    {
        string folder = Game.Start();
        DataManager.Instance.Save(DataManager.DataID.HasDoneTutorial, true);
        Game.Start(folder);
        while (!(Game.Current is GameScene))
            Game.Tap("ok button");

        PlayerLoop.Back();
        Game.Frames(10);

        Assert.IsType<GenericScene>(Game.Current);
        Assert.Equal("Exit game?", Game.Text("popup/title"));
    }
}
