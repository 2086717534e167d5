/*
 * Checks the hint-point countdown in the Main scene and that the receive panel hides on a scene
 * change.
 */
using Xunit;

public class HintTests
{
    [Fact]
    public void UnderFivePointsTheCountdownAddsOnePointAMinuteUpToFive()
    {
        // The countdown starts with the Cover; the Play and the two taps take 16 s of it.
        using var play = new Play("PlayerHintPoints=3", "FirstLaunchGame=0");
        play.Do("tap LevelListButton", "tap Level1");
        Assert.Equal("ReceivePanel: OutIdle", play.Line("ReceivePanel"));

        // 16 + 38 = 54 s since the Cover loaded: still 3; 10 s more, 64 s, passes the first minute
        // and gives the fourth point.
        play.Do("wait 38");
        Assert.Equal(3, play.Pref("PlayerHintPoints"));
        Assert.Equal("HintPointsNumberText: 3", play.Line("HintPointsNumberText"));

        play.Do("wait 10");
        Assert.Equal(4, play.Pref("PlayerHintPoints"));
        Assert.Equal("HintPointsNumberText: 4", play.Line("HintPointsNumberText"));
        Assert.Equal("ReceiveMessageText: You received 1 hint points!", play.Line("ReceiveMessageText"));
        Assert.Equal("ReceivePanel: Idle", play.Line("ReceivePanel"));

        // At 124 s the fifth point has come; 130 s later the count stays at the cap of 5.
        play.Do("wait 60");
        Assert.Equal(5, play.Pref("PlayerHintPoints"));
        play.Do("wait 130");
        Assert.Equal(5, play.Pref("PlayerHintPoints"));
        Assert.Equal("HintPointsNumberText: 5", play.Line("HintPointsNumberText"));
    }

    [Fact]
    public void LoadingAnotherSceneHidesTheReceivePanel()
    {
        using var play = new Play();    // the first launch grants 10 points
        Assert.Equal("ReceivePanel: Idle", play.Line("ReceivePanel"));
        play.Do("tap LevelListButton");
        Assert.Equal("scene: LevelList", play.Scene());
        // Leaving the Cover hides the panel that the first-launch grant opened.
        Assert.Equal("ReceivePanel: OutIdle", play.Line("ReceivePanel"));
    }
}
