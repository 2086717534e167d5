/*
 * Plays level 1 and a few others in the Main scene through the Play harness and checks the board,
 * step count, clear panel and saved prefs: clearing above and at the step goal, undo, restart,
 * run, the level arrows, hints paid with points or an ad, hint steps unlocked by a clear, the rate
 * prompt after level five and the FPS label. OpenLevelOne opens level 1 from the list with
 * optional seeded prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainTests
{
    /// <summary>Level 1 after its first move left (column 0) or right (column 5): the 1, the ∧ and the 2 in that column.</summary>
    static int[,] LevelOneInColumn(int col)
    {
        var board = new int[6, 6];
        board[1, col] = 1;
        board[3, col] = -1;
        board[5, col] = 2;
        return board;
    }

    /// <summary>
    /// The start board of level 1, read from the level data so it follows any change to that data.
    /// </summary>
    static readonly int[,] levelOne = new Level { Id = 1 }.BluePrint;

    static Play OpenLevelOne(params string[] savedPrefs)
    {
        var play = new Play(savedPrefs);
        play.Do("tap LevelListButton", "tap Level1");
        return play;
    }

    [Fact]
    public void ClearingByMoreStepsThanTheGoalGivesTheClearOnlyAndTheGoalPathThenGivesTheGoal()
    {
        using var play = OpenLevelOne();
        // Before level 1 is cleared no NextLevelButton is active.
        Assert.Equal("no active button or toggle named NextLevelButton\n", play.Do("tap NextLevelButton"));

        // Three swipes clear the level but miss the two-step goal: only the clear is saved (the
        // goal stays -1), best is 3, and progress moves to level 2 without a rate prompt.
        play.Do(Play.Swipes("RLD"));
        Assert.Equal("ClearPanel: Idle", play.Line("ClearPanel"));
        Assert.Contains("\nClearFrameImage: OutIdle\nAchieveClearImage: Idle\nGoalFrameImage: ImageIdle\n", play.Show());
        Assert.Equal("BestStepsText: Best: 3 steps", play.Line("BestStepsText"));
        Assert.Equal(3, play.Pref("level_1_BS"));
        Assert.Equal(1, play.Pref("Level_1_Clear"));
        Assert.Equal(-1, play.Pref("Level_1_Goal"));
        Assert.Equal(2, play.Pref("CurrentProgressLevel"));
        Assert.NotNull(GameObject.Find("NextLevelButton"));
        Assert.Equal("RateGamePanel: OutIdle", play.Line("RateGamePanel"));

        play.Do("tap RestartButtonOnPopUI");
        // The two-step path meets the goal: best drops from 3 to 2 and the goal is saved, while
        // progress stays at 2 because the level was already cleared.
        play.Do(Play.Swipes("LD"));
        Assert.Contains("\nClearFrameImage: Idle\nAchieveClearImage: ImageIdle\nGoalFrameImage: OutIdle\nAchieveGoalImage: Idle\n", play.Show());
        Assert.Equal("BestStepsText: Best: 2 steps", play.Line("BestStepsText"));
        Assert.Equal(2, play.Pref("level_1_BS"));
        Assert.Equal(1, play.Pref("Level_1_Goal"));
        Assert.Equal(2, play.Pref("CurrentProgressLevel"));
    }

    [Fact]
    public void UndoStepsBackOneMoveAtATimeToTheStartBoard()
    {
        using var play = OpenLevelOne();
        // Right slides the pieces to column 5, left back to column 0; each undo restores one board
        // and one step, and at step 0 the undo button is disabled.
        play.Do("swipe right", "swipe left");
        Assert.Equal(LevelOneInColumn(0), play.Board());
        Assert.Equal("StepCountText: 2", play.Line("StepCountText"));

        play.Do("tap UndoButton");
        Assert.Equal(LevelOneInColumn(5), play.Board());
        Assert.Equal("StepCountText: 1", play.Line("StepCountText"));

        play.Do("tap UndoButton");
        Assert.Equal(levelOne, play.Board());
        Assert.Equal("StepCountText: 0", play.Line("StepCountText"));
        Assert.Equal("UndoButton is disabled\n", play.Do("tap UndoButton"));
    }

    [Fact]
    public void OnAScreenTallerInShapeThanTheReferenceASwipeFromNearTheBoardsTopMoves()
    {
        using var play = new Play();
        play.Do("tap LevelListButton");
        play.TapWithReference("Level1", new Vector2(1080, 1620));
        // A 200-unit drag to the right from (540, 1000) must move the pieces right, to column 5.
        Program.Drag(new Vector2(540, 1000), new Vector2(200, 0));
        Assert.Equal(LevelOneInColumn(5), play.Board());
    }

    [Fact]
    public void RestartAndRestartOnTheClearPanelBringBackTheStartBoard()
    {
        using var play = OpenLevelOne();
        play.Do("swipe right", "tap RestartButton");
        Assert.Equal(levelOne, play.Board());
        Assert.Equal("StepCountText: 0", play.Line("StepCountText"));

        play.Do(Play.Swipes("LD"));
        Assert.Equal("ClearPanel: Idle", play.Line("ClearPanel"));
        play.Do("tap RestartButtonOnPopUI");
        Assert.Equal("ClearPanel: OutIdle", play.Line("ClearPanel"));
        Assert.Equal(levelOne, play.Board());
        Assert.Equal("StepCountText: 0", play.Line("StepCountText"));
    }

    [Fact]
    public void NextOnTheClearPanelAndThePreviousAndNextArrowsOpenThoseLevels()
    {
        using var play = OpenLevelOne();
        play.Do(Play.Swipes("LD"));
        play.Do("tap NextButtonOnPopUI");
        Assert.Equal("ClearPanel: OutIdle", play.Line("ClearPanel"));
        // Next hides the clear panel, so it can't be tapped again; level 2 has no best yet, shown
        // as a dash, and no BestStepsText at all.
        Assert.Equal("NextButtonOnPopUI can't be reached\n", play.Do("tap NextButtonOnPopUI"));
        Assert.Equal("LevelNumberText: 2", play.Line("LevelNumberText"));
        Assert.Equal(new Level { Id = 2 }.BluePrint, play.Board());
        Assert.Equal("BestStepCountText: -", play.Line("BestStepCountText"));
        Assert.Null(play.Line("BestStepsText"));

        play.Do("tap PreviousLevelButton");
        Assert.Equal("LevelNumberText: 1", play.Line("LevelNumberText"));
        Assert.Equal(levelOne, play.Board());

        play.Do("tap NextLevelButton");
        Assert.Equal("LevelNumberText: 2", play.Line("LevelNumberText"));
        Assert.Equal(new Level { Id = 2 }.BluePrint, play.Board());
    }

    [Fact]
    public void HintSpendsAPointToUnlockAndPlayTheNextStepAndWithoutPointsTheAdGivesThree()
    {
        using var play = OpenLevelOne("PlayerHintPoints=1", "FirstLaunchGame=0");
        // With one point, the point is spent, one step of two is unlocked and played, moving the
        // pieces left to column 0.
        play.Do("tap HintNextStepButton");
        Assert.Equal("HintPointsNumberText: 0", play.Line("HintPointsNumberText"));
        Assert.Equal(0, play.Pref("PlayerHintPoints"));
        Assert.Equal(1, play.Pref("level_1_UHS"));
        Assert.Equal("UnlockHintStepCountText: 1/2", play.Line("UnlockHintStepCountText"));
        Assert.Equal(LevelOneInColumn(0), play.Board());
        Assert.Equal("StepCountText: 1", play.Line("StepCountText"));

        // With no points left the tap opens the store and unlocks nothing; the ad then adds 3
        // points, 0 + 3.
        play.Do("tap HintNextStepButton");
        Assert.Equal("StorePanel: Idle", play.Line("StorePanel"));
        Assert.Equal(1, play.Pref("level_1_UHS"));

        play.Do("tap WatchAdButton");
        Assert.Equal("StorePanel: OutIdle", play.Line("StorePanel"));
        Assert.Equal(3, play.Pref("PlayerHintPoints"));
        Assert.Equal("HintPointsNumberText: 3", play.Line("HintPointsNumberText"));
    }

    [Fact]
    public void RunAndRunOnTheClearPanelReplayTheUnlockedStepsFromTheStartBoard()
    {
        // One step of level 1's third path, "RD", unlocked earlier.
        using var play = OpenLevelOne("level_1_UHS=1", "level_1_MMCPI=2");
        // Run starts over from the start board and replays the one unlocked step, R, so the
        // earlier left swipe is undone: column 5, step 1.
        play.Do("swipe left", "tap RunButton");
        Assert.Equal(LevelOneInColumn(5), play.Board());
        Assert.Equal("StepCountText: 1", play.Line("StepCountText"));

        play.Do("swipe left", "swipe down");
        Assert.Equal("ClearPanel: Idle", play.Line("ClearPanel"));
        play.Do("tap RunButtonOnPopUI");
        Assert.Equal("ClearPanel: OutIdle", play.Line("ClearPanel"));
        Assert.Equal(LevelOneInColumn(5), play.Board());
        Assert.Equal("StepCountText: 1", play.Line("StepCountText"));
    }

    [Fact]
    public void AClearWhoseMovesStartLikeAStoredPathUnlocksThatManyStepsOnce()
    {
        using var play = OpenLevelOne();
        play.Do(Play.Swipes("LRLD"));    // starts like "LD" and "LU": one step
        // The first move matches the first stored path (index 0), so one step is unlocked and the
        // unlocked text animates in.
        Assert.Equal(1, play.Pref("level_1_UHS"));
        Assert.Equal(0, play.Pref("level_1_MMCPI"));
        Assert.Equal("UnlockHintStepCountText: 1/2", play.Line("UnlockHintStepCountText"));
        Assert.Contains("\nUnlockedStepsText: 1/2 hint steps unlocked\n", play.Show());
        Assert.Contains("\nUnlockedStepsText: Idle\n", play.Show());

        play.Do("tap RestartButtonOnPopUI");
        play.Do(Play.Swipes("RLD"));     // one step of "RD": no more than before
        // Only the R of RD matches, one step, no more than already unlocked, so neither pref
        // changes and the text stays in its ImageIdle state.
        Assert.Equal(1, play.Pref("level_1_UHS"));
        Assert.Equal(0, play.Pref("level_1_MMCPI"));
        Assert.Contains("\nUnlockedStepsText: ImageIdle\n", play.Show());
    }

    [Fact]
    public void ClearingLevelFiveAsksForARatingAndRatingGivesFiveHints()
    {
        // Progress 5 makes Play open level 5; its first stored path clears it and the prompt
        // appears a second later.
        using var play = new Play("CurrentProgressLevel=5");
        play.Do("tap PlayButton");
        Assert.Equal("LevelNumberText: 5", play.Line("LevelNumberText"));
        play.Do(Play.Swipes(new Level { Id = 5 }.stepPath[0]));
        play.Do("wait 1");
        Assert.Equal("RateGamePanel: Idle", play.Line("RateGamePanel"));

        play.Do("tap EvaluationButton");
        Assert.Equal("RateGamePanel: OutIdle", play.Line("RateGamePanel"));
        Assert.Equal(1, play.Pref("AlreadyRated"));
        // Rating saves AlreadyRated and adds 5 to the first launch's 10: 15 points.
        Assert.Equal(15, play.Pref("PlayerHintPoints"));
        Assert.Equal("HintPointsNumberText: 15", play.Line("HintPointsNumberText"));
    }

    [Fact]
    public void ShowFpsMeasuresSixtyFramesASecond()
    {
        using var play = OpenLevelOne();
        play.Do("wait 2");
        // After 2 s the number after the label prefix must lie near 60.
        Assert.InRange(float.Parse(play.Line("label").Substring("label: ".Length)), 58f, 62f);
    }
}
