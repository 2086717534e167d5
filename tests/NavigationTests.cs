/*
 * Checks the buttons that lead between the Cover, Tutorial, LevelList and Main scenes, and how the
 * level list and the rate prompt follow the saved progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void ButtonsLeadBetweenTheScenesAndTheListKeepsItsScrollPosition()
    {
        using var play = new Play("CurrentProgressLevel=4");
        play.Do("tap TutorialButton");
        Assert.Equal("scene: Tutorial", play.Scene());
        play.Do("tap BackButton", "tap PlayButton");
        Assert.Equal("scene: Main", play.Scene());
        // With progress 4, Play opens level 4 directly.
        Assert.Equal("LevelNumberText: 4", play.Line("LevelNumberText"));
        play.Do("tap BackButton");
        Assert.Equal("scene: LevelList", play.Scene());
        Play.Find<ScrollRect>("LevelScroll").verticalNormalizedPosition = 0.4f;
        play.Do("tap Level3");
        Assert.Equal("LevelNumberText: 3", play.Line("LevelNumberText"));
        play.Do("tap BackButton");
        // The list's scroll position, set to 0.4 before leaving, is restored on return.
        Assert.Equal(0.4f, Play.Find<ScrollRect>("LevelScroll").verticalNormalizedPosition);
        play.Do("tap BackButton");
        Assert.Equal("scene: Cover", play.Scene());
        Assert.Equal("Idle", Play.State("Panel"));
    }

    [Fact]
    public void LevelListLocksLevelsPastProgressAndMarksClearsAndGoals()
    {
        using var play = new Play("Level_1_Clear=1", "Level_1_Goal=1", "Level_2_Clear=1", "CurrentProgressLevel=3");
        play.Do("tap LevelListButton");
        // With progress 3, levels 1 to 3 are open and 4 onward locked; level 1 shows its clear and
        // goal, level 2 its clear only.
        Assert.StartsWith("levels: 1 clear goal, 2 clear, 3, 4 locked, 5 locked,", play.Line("levels"));
        // A locked level's image is grey, 200 per colour channel, and its button is disabled while
        // Back stays enabled.
        Assert.Equal(new Color32(200, 200, 200, 255), (Color32)Play.Find<Image>("Level4").color);
        Assert.Equal("Level4 is disabled\n", play.Do("tap Level4"));
        Assert.True(Play.Find<Button>("BackButton").enabled);
    }

    [Fact]
    public void RatePromptShowsOnceInTheProgressBracketWhenComingBackFromMain()
    {
        using var play = new Play("CurrentProgressLevel=12");
        play.Do("tap LevelListButton");
        // At progress 12 the prompt stays hidden on entering the list and shows only on return
        // from Main, covering Back; closing it saves a remind count of 5 and it doesn't show
        // again.
        Assert.Equal("OutIdle", Play.State("RateGamePanel"));
        play.Do("tap Level1", "tap BackButton");
        Assert.Equal("Idle", Play.State("RateGamePanel"));
        Assert.Equal("BackButton can't be reached\n", play.Do("tap BackButton"));
        play.Do("tap RateCloseButton");
        Assert.Equal("OutIdle", Play.State("RateGamePanel"));
        Assert.Equal(5, play.Pref("RemindRateCount"));
        play.Do("tap Level1", "tap BackButton");
        Assert.Equal("OutIdle", Play.State("RateGamePanel"));
    }

    [Fact]
    public void RateAndNoOnThePromptStopItForGood()
    {
        foreach (string answer in new[] { "RateButton", "NoButton" }) {
            // A fresh Play per answer, disposed at the end of each pass; both answers set the
            // remind count to 0 so the prompt never returns, and only Rate opens the store page.
            using var play = new Play("CurrentProgressLevel=30");
            play.Do("tap LevelListButton", "tap Level1", "tap BackButton");
            Assert.Equal("Idle", Play.State("RateGamePanel"));
            play.Do("tap " + answer);
            Assert.Equal("OutIdle", Play.State("RateGamePanel"));
            Assert.Equal(0, play.Pref("RemindRateCount"));
            Assert.Equal(answer == "RateButton", play.Output.ToString().Contains("open URL: market://details?id=com.RenreRex.Game1121"));
            play.Do("tap Level1", "tap BackButton");
            Assert.Equal("OutIdle", Play.State("RateGamePanel"));
        }
    }
}
