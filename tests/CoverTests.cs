/*
 * Drives the Cover scene through the Play harness and checks what its menu shows and saves: the
 * first-launch demo and hint grant, totals from saved flags, sound, the sliding panels, language
 * and wall colour kept across a restart, the store, locked extra levels, outbound links and the
 * gift. The strings given to Play seed saved prefs as key=value pairs.
 */
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoverTests
{
    [Fact]
    public void FirstLoadPlaysTheIntroDemoThenTheMenuAndGrantsTenHints()
    {
        // With no saved prefs the first launch plays the intro demo and lands in the menu; the
        // demo leaves an all-empty 6×6 board, ten hint points granted and FirstLaunchGame saved as
        // 0.
        using var play = new Play();
        Assert.Equal(new int[6, 6], play.Board());
        Assert.Equal("MainPanel: Idle", play.Line("MainPanel"));
        Assert.Equal("Idle", Play.State("TitleText"));
        Assert.Equal(10, play.Pref("PlayerHintPoints"));
        Assert.Equal(0, play.Pref("FirstLaunchGame"));
        Assert.Equal("ReceiveMessageText: You received 10 hint points!", play.Line("ReceiveMessageText"));

        // The demo again with tiles popping in slower than the pauses before a move: the second row
        // still moves only once all its tiles are there, and the demo ends in the menu.
        PublicInfo.FirstLoadCover = true;
        Runtime.LoadScene("Cover");
        // The CoverManager exists only after the scene loads, so its tile delay is raised between
        // the load and the run; the 10 s run must end with Runtime.Errors empty.
        Object.FindObjectOfType<CoverManager>().waitBetweenGenerateTile = 1f;
        Runtime.Run(10f);
        Assert.Empty(Runtime.Errors);
        Assert.Equal(new int[6, 6], play.Board());
        Assert.Equal("MainPanel: Idle", play.Line("MainPanel"));
    }

    [Fact]
    public void TotalsAndProgressLevelComeFromTheSavedFlags()
    {
        using var play = new Play("FirstLaunchGame=0", "Level_1_Clear=1", "Level_1_Goal=1", "Level_2_Clear=1", "Extra_Level_01_3_Clear=1", "CurrentProgressLevel=3");
        // Worked from the seeded flags: levels 1 and 2 are cleared and only level 1 has its goal,
        // out of 100 levels, giving 2/1/100; the extra pack has one clear (its level 3), no goal
        // and 50 levels, giving 1/0/50.
        Assert.Equal("ClearChallengeTotalRatioText: 2/1/100", play.Line("ClearChallengeTotalRatioText"));
        Assert.Equal("ClearChallengeTotalRatioOfExtraLevel_01_Text: 1/0/50", play.Line("ClearChallengeTotalRatioOfExtraLevel_01_Text"));
        Assert.Equal("CurrentProgressLevelText: 3", play.Line("CurrentProgressLevelText"));
    }

    [Fact]
    public void SoundButtonSwitchesTheSoundAndTheChoiceIsKept()
    {
        using var play = new Play();
        play.Do("tap SoundButton");
        Assert.Equal(0, play.Pref("AudioListenerVolume"));
        Assert.Equal(0f, AudioListener.volume);
        // The muted volume and the Mute sprite must come back after the restart from the saved
        // AudioListenerVolume.
        play.Restart();
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("Mute", Play.Find<Image>("SoundButton").sprite.name);
        play.Do("tap SoundButton");
        Assert.Equal(1, play.Pref("AudioListenerVolume"));
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("Unmute", Play.Find<Image>("SoundButton").sprite.name);
    }

    [Fact]
    public void EachPanelSlidesInFromTheMenuAndBack()
    {
        using var play = new Play();
        foreach (string panel in new[] { "Language", "WallColor", "Credits", "ExtraLevels" }) {
            // Each pass starts from the menu the previous pass returned to; opening a panel slides
            // the menu and the totals text out, and its back button slides both back in.
            play.Do("tap " + panel + "Button");
            Assert.Equal("MainPanel: OutIdle", play.Line("MainPanel"));
            Assert.Equal(panel + "Panel: Idle", play.Line(panel + "Panel"));
            Assert.Equal("OutIdle", Play.State("ClearChallengeTotalRatioText"));
            play.Do("tap " + panel + "BackButton");
            Assert.Equal("MainPanel: Idle", play.Line("MainPanel"));
            Assert.Equal(panel + "Panel: OutIdle", play.Line(panel + "Panel"));
            Assert.Equal("Idle", Play.State("ClearChallengeTotalRatioText"));
        }
    }

    [Fact]
    public void ChosenLanguageTranslatesTheTutorialAndTheLevelTitleAndIsKept()
    {
        using var play = new Play();
        play.Do("tap LanguageButton", "tap Simplified Chinese", "tap English", "tap LanguageBackButton", "tap StoreButton");
        Assert.Equal("PlayerHintPointsText: You have 10 hint points", play.Line("PlayerHintPointsText"));
        play.Do("tap StoreCloseButton", "tap LanguageButton", "tap Simplified Chinese");
        Assert.Equal("Simplified Chinese", LeanLocalization.CurrentLanguage);
        // After the restart the saved language must reselect its toggle and translate both the
        // tutorial page and the level title.
        play.Restart();
        Assert.True(Play.Find<Toggle>("Simplified Chinese").isOn);
        play.Do("tap TutorialButton");
        Assert.Equal("TutorialTitleText: 移动与合并", play.Line("TutorialTitleText"));
        Assert.StartsWith("TutorialDescriptionText: 滑动", play.Line("TutorialDescriptionText"));
        play.Do("tap BackButton", "tap PlayButton");
        Assert.Equal("LevelTitleText: 第 1 关", play.Line("LevelTitleText"));
    }

    [Fact]
    public void ChosenWallColourIsKeptAndWallsTakeIt()
    {
        using var play = new Play();
        play.Do("tap WallColorButton", "tap Color3");
        Assert.Equal(3, play.Pref("PlayerSelectColor"));
        play.Do("tap Color0");
        Assert.Equal(0, play.Pref("PlayerSelectColor"));
        // The expected pair of wall colours is read off the Color0 swatch and its SecondColor
        // child before the restart.
        Color32 first = Play.Find<Image>("Color0").color;
        Color32 second = GameObject.Find("Color0").transform.Find("SecondColor").GetComponent<Image>().color;
        play.Restart();
        play.Do("tap TutorialButton");
        for (int page = 1; page < 8; page++) play.Do("tap NextPageButton");
        Tile[] walls = Object.FindObjectsOfType<Tile>().Where(t => t.Number == -10).ToArray();
        Assert.NotEmpty(walls);
        // Walls alternate like a checkerboard: a wall at row 2, column 3 has an odd sum, 5, so it
        // takes the second colour; casting to Color32 compares bytes, not floats.
        Assert.All(walls, wall => Assert.Equal((wall.indRow + wall.indCol) % 2 == 0 ? first : second, (Color32)wall.TileImage.color));
    }

    [Fact]
    public void StorePanelShowsTheHintPointsAndCloses()
    {
        using var play = new Play();
        play.Do("tap StoreButton");
        Assert.Equal("StorePanel: Idle", play.Line("StorePanel"));
        Assert.Equal("PlayerHintPointsText: You have 10 hint points", play.Line("PlayerHintPointsText"));
        // An object named AirWallPanel exists only while the store is open.
        Assert.True(GameObject.Find("AirWallPanel") != null);
        play.Do("tap StoreCloseButton");
        Assert.Equal("StorePanel: OutIdle", play.Line("StorePanel"));
        Assert.True(GameObject.Find("AirWallPanel") == null);
    }

    [Fact]
    public void ExtraLevelsAskForThePurchaseWhileUnlicensed()
    {
        using var play = new Play();
        play.Do("tap ExtraLevelsButton", "tap ExtraLevel01Button");
        Assert.Equal("PurchaseExtraLevel_01_Panel: Idle", play.Line("PurchaseExtraLevel_01_Panel"));
        // Without the licence the tap opens the purchase panel and stays in the Cover scene.
        Assert.Equal("scene: Cover", play.Scene());
        play.Do("tap PurchaseCloseButton");
        Assert.Equal("PurchaseExtraLevel_01_Panel: OutIdle", play.Line("PurchaseExtraLevel_01_Panel"));
        Assert.Equal(-1, play.Pref("LicenseOfExtraLevel01"));
    }

    [Fact]
    public void FacebookOpensTheAppThenTheWebPageAndRateOpensTheStore()
    {
        using var play = new Play();
        play.Do("tap FacebookButton", "tap RateButton");
        // Only the output lines announcing an opened URL are kept, in order: the app link first,
        // then the web page, then the store page from the rate button.
        string[] opened = play.Output.ToString().Split('\n').Where(l => l.StartsWith("open URL: ")).ToArray();
        Assert.Equal(new[] {
            "open URL: fb://page/YOUR_FACEBOOK_PAGE_ID",
            "open URL: https://facebook.com/YOUR_FACEBOOK_PAGE_ID",
            "open URL: market://details?id=com.RenreRex.Game1121",
        }, opened);
    }

    [Fact]
    public void GiftButtonAddsTheGiftHints()
    {
        using var play = new Play();
        play.Do("tap GiftHintsButton");
        // The first launch's 10 points plus the 5 that giftHints holds by default give 15.
        Assert.Equal(15, play.Pref("PlayerHintPoints"));
        Assert.Equal("ReceiveMessageText: You received 5 hint points!", play.Line("ReceiveMessageText"));
        Assert.Equal("ReceivePanel: Idle", play.Line("ReceivePanel"));
    }
}
