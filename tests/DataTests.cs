/*
 * Checks every tutorial page and level board for known cell values, then plays each stored
 * solution path through the game. The main test runs levels 1 to 100 in one session, moving on
 * with the clear panel's Next, and then, with the extra-level licence earned, runs the 50 levels
 * of extra pack 01 the same way.
 */
using System.Linq;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Range(-13, 16) yields the 16 values -13 through 2.
    /// </summary>
    static readonly int[] knownValues = Enumerable.Range(-13, 16).ToArray();

    static void AssertKnownValues(int[,] board)
    {
        // Both dimensions are checked in one assertion, so a wrong shape reports both sizes.
        Assert.Equal(new[] { 6, 6 }, new[] { board.GetLength(0), board.GetLength(1) });
        Assert.All(board.Cast<int>(), value => Assert.Contains(value, knownValues));
    }

    /// <summary>
    /// Plays each stored path of the level on screen, from its start board, through the game; on the
    /// last level, the first clear also brings the all-levels and all-goals panels.
    /// </summary>
    static void PlayEveryPath(Play play, string[] paths, string clearKey, string goalKey, bool lastLevel)
    {
        for (int k = 0; k < paths.Length; k++) {
            // Every path after the first restarts from the start board through the clear panel's
            // restart.
            if (k > 0) play.Do("tap RestartButtonOnPopUI");
            Assert.Equal(paths[0].Length, paths[k].Length);
            foreach (string swipe in Play.Swipes(paths[k])) {
                // The clear panel must stay hidden before each swipe, so no path clears early;
                // after the last swipe it must show, with the first path's length as the step
                // count.
                Assert.Equal("ClearPanel: OutIdle", play.Line("ClearPanel"));
                play.Do(swipe);
            }
            Assert.Equal("ClearPanel: Idle", play.Line("ClearPanel"));
            Assert.Equal("StepCountText: " + paths[0].Length, play.Line("StepCountText"));
            if (lastLevel && k == 0) {
                play.Do("wait 2");
                Assert.Equal("AllLevelsClearPanel: Idle", play.Line("AllLevelsClearPanel"));
                // The all-levels panel covers the clear panel, so its Back button can't be
                // reached.
                Assert.Equal("BackButton can't be reached\n", play.Do("tap BackButton"));
                play.Do("tap AllLevelsClearCloseButton");
                Assert.Equal("AllGoalsAchievePanel: Idle", play.Line("AllGoalsAchievePanel"));
                play.Do("tap AllGoalsAchieveCloseButton");
            }
        }
        Assert.Equal(1, play.Pref(clearKey));
        Assert.Equal(1, play.Pref(goalKey));
    }

    [Fact]
    public void EveryLevelHoldsKnownValuesAndItsPathsClearItInItsStepCountThenTheExtraLevelsOpen()
    {
        for (int page = 1; page <= 9; page++) AssertKnownValues(new Tutorial { Id = page }.BluePrint);

        using var play = new Play();
        play.Do("tap LevelListButton", "tap Level1");
        for (int id = 1; id <= 100; id++) {
            Assert.Equal(id, Level.level.Id);
            AssertKnownValues(Level.level.BluePrint);
            PlayEveryPath(play, Level.level.stepPath, "Level_" + id + "_Clear", "Level_" + id + "_Goal", id == 100);
            // Level 100 is the last, so no Next is tapped after it.
            if (id < 100) play.Do("tap NextButtonOnPopUI");
        }
        // Back on the list with progress at 100, the rate prompt of that bracket comes first.
        play.Do("tap RestartButtonOnPopUI", "tap BackButton", "tap RateCloseButton", "tap BackButton");

        // All 100 levels cleared with their goals: the licence comes from the game's own rule.
        Assert.Equal(1, play.Pref("LicenseOfExtraLevel01"));
        Assert.Equal("ExtraLevel01UnlockedPanel: Idle", play.Line("ExtraLevel01UnlockedPanel"));
        play.Do("tap UnlockedCloseButton", "tap ExtraLevelsButton", "tap ExtraLevel01Button");
        Assert.Equal("scene: ExtraLevel_01_List", play.Scene());
        // Extra level 2 stays disabled until extra level 1 is cleared.
        Assert.Equal("ExtraLevel2 is disabled\n", play.Do("tap ExtraLevel2"));
        play.Do("tap ExtraLevel1");
        for (int id = 1; id <= 50; id++) {
            Assert.Equal(id, ExtraLevel.level.Id);
            AssertKnownValues(ExtraLevel.level.BluePrint);
            PlayEveryPath(play, ExtraLevel.level.stepPath, "Extra_Level_01_" + id + "_Clear", "Extra_Level_01_" + id + "_Goal", id == 50);
            if (id == 1) {
                // After extra level 1 the list is checked instead: level 1 cleared with its goal,
                // 2 open and 3 locked, and level 2 is entered from there.
                play.Do("tap RestartButtonOnPopUI", "tap BackButton");
                Assert.StartsWith("levels: 1 clear goal, 2, 3 locked,", play.Line("levels"));
                play.Do("tap ExtraLevel2");
            } else if (id < 50) {
                play.Do("tap NextButtonOnPopUI");
            }
        }
    }
}
