using UnityEngine;
using Xunit;

public class CoverTests
{
    [Fact]
    public void FirstLoadPlaysTheIntroDemoThenTheMenuAndGrantsTenHints()
    {
        using var play = new Play();
        Assert.Equal(new int[6, 6], play.Board());
        Assert.Equal("MainPanel: Idle", play.Line("MainPanel"));
        Assert.Equal("TitleText: Idle", play.Line("TitleText"));
        Assert.Equal(10, play.Pref("PlayerHintPoints"));
        Assert.Equal(0, play.Pref("FirstLaunchGame"));
        Assert.Equal("ReceiveMessageText: You received 10 hint points!", play.Line("ReceiveMessageText"));
    }
}
