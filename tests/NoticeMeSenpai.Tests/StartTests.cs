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
}
