using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using System.Linq;
using ExtensionMethods;
using UnityStandardAssets.ImageEffects;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Seconds GenerateCoroutineWithDestroyAndDelay waits before clearing the board; it is used
    /// only when that coroutine is called with IsWaitBeforeGenerate true, which only the pop-up
    /// Next and Restart handlers pass.
    /// </summary>
    [Range(0.0f, 2f)]
    public float waitBeforeGenerate;
    /// <summary>
    /// Pause the generation coroutines insert after creating an object, but only when
    /// notGenerateTileCount is even, so how many pauses occur depends on where the non-empty cells
    /// fall in the shuffled order.
    /// </summary>
    [Range(0.0f, 1f)]
    public float waitBetweenGenerateTile;
    /// <summary>
    /// Extra wait taken at the last of the 36 cells, before the counter reaches zero and releases
    /// the caller, so State stays Generating this long after the last tile appears.
    /// </summary>
    [Range(0.0f, 2f)]
    public float waitAfterGenerate;

    /// <summary>
    /// Base fraction passed to Vector2.Lerp each frame in TileMoveAnimationCoroutine; 0.01 more is
    /// added per frame, so with 0.2 the frames use 0.2, 0.21, 0.22 and so on.
    /// </summary>
    [Range(0.0f, 1f)]
    public float moveFraction;
    /// <summary>
    /// Distance threshold with two uses: a moving object snaps to its target once closer than this,
    /// and the merge coroutines treat two objects closer than this as stacked on one cell.
    /// </summary>
    [Range(0.0f, 5f)]
    public float distBetweenStartAndTarget;
    /// <summary>
    /// Delay between the move that empties the board of movable tiles and the switch to State Clear
    /// with the clear panel.
    /// </summary>
    [Range(0.0f, 2f)]
    public float waitBeforePopUpClearPanel;
    /// <summary>
    /// Pause before each stage of the clear-panel sequence in ShowClearPanelCoroutine.
    /// </summary>
    [Range(0.0f, 1f)]
    public float waitBeforeShowUI;
    /// <summary>
    /// Pause before each automatic move that RunUnlockedStepsCoroutine plays.
    /// </summary>
    [Range(0.0f, 1f)]
    public float intervalTimeInAutoPlay;
    [Range(0.0f, 1f)]
    public float waitForUpdateHintPoint;

    /// <summary>
    /// Read by the button handlers: most act only in Playing or Clear, and
    /// RunUnlockedStepsCoroutine waits for Playing between automatic moves.
    /// </summary>
    public GameState State;

    private Canvas mainCanvas;
    private Canvas popCanvas;
    private CanvasGroup board;

    private GameObject previousLevelButton;
    private GameObject nextLevelButton;

    private GameObject movableTileObjects;
    private GameObject fixedTileObjects;

    private GameObject airWallPanel;

    private GameObject clearPanel;
    private GameObject runButtonObjectOnPopUI;
    private GameObject restartButtonObjectOnPopUI;
    private GameObject nextLevelButtonObjectOnPopUI;

    private GameObject backButtonObject;
    private GameObject undoButtonObject;
    private GameObject hintNextStepButtonObject;
    private GameObject runButtonObject;
    private GameObject restartButtonObject;
    private GameObject regularButtonPosition;

    /// <summary>
    /// Pooled objects drawing the movable tiles, indexed [row, column] like allTiles; a null entry
    /// means no movable object at that cell, and after a changed move the entries are replaced from
    /// the cache grid.
    /// </summary>
    private GameObject[,] allMovableTileObjects = new GameObject[6, 6];
    /// <summary>
    /// Scratch grid the Make…Move methods fill with the object that will sit at each cell after the
    /// move; it is nulled at the start of every move and copied into allMovableTileObjects only
    /// when the move changed the board.
    /// </summary>
    private GameObject[,] cacheAllMovableTileObjects = new GameObject[6, 6];
    /// <summary>
    /// Objects for fixed cells (numbers -5 to -10 and -13); a restart keeps them and only a full
    /// reset returns them to the pool.
    /// </summary>
    private GameObject[,] allFixedTileObjects = new GameObject[6, 6];
    /// <summary>
    /// The logical board, indexed [row, column]; each Tile's Number encodes its content and 0 means
    /// empty. Filled once by InitializeAllTiles from each tile's own indRow and indCol.
    /// </summary>
    private Tile[,] allTiles = new Tile[6, 6];
    private Tile[] allTilesOneDim;
    /// <summary>
    /// columns[c] lists column c from row 0 to row 5; these one-dimensional views share Tile
    /// instances with allTiles, so writing a Number through a view changes the board.
    /// </summary>
    private List<Tile[]> columns = new List<Tile[]>();
    /// <summary>
    /// rows[r] lists row r from column 0 to column 5, used by left and right moves and row
    /// matching.
    /// </summary>
    private List<Tile[]> rows = new List<Tile[]>();
    /// <summary>
    /// Tiles found in matching triples by the Check…TileRelevance methods; it may hold duplicates
    /// until Eliminate removes them and empties the list.
    /// </summary>
    private List<Tile> matchedTiles = new List<Tile>();
    /// <summary>
    /// All 36 tiles in row-major order, so index k is row k / 6 and column k % 6, the same order in
    /// which the generation coroutines flatten the blueprint.
    /// </summary>
    private List<Tile> tileListInBoard = new List<Tile>();
    /// <summary>
    /// Holds 0..35 after GenerateNumberList, then is shuffled to give the order in which cells are
    /// filled and animated.
    /// </summary>
    private List<int> numberList = new List<int>();
    /// <summary>
    /// The level blueprint flattened row-major; generation appends 36 values and reads only indices
    /// 0 to 35, so it is cleared whenever the level id changes.
    /// </summary>
    private List<int> numberListInBluePrint = new List<int>();
    /// <summary>
    /// One 6×6 snapshot of all Numbers per board state: entry 0 after generation, then one more
    /// after each move that changed the board. Undo restores the second-to-last entry and drops the
    /// last.
    /// </summary>
    private List<int[,]> TilesNumberRecordList = new List<int[,]>();
    /// <summary>
    /// Letter of the direction being processed (U, D, L or R), appended to tracks when the move
    /// changes the board.
    /// </summary>
    private string moveDirection;

    private string levelBestStepsKey;
    private string levelUnlockHintStepsKey;
    private string mostMatchedChallengeStepsKey;
    private string mostMatchedChallengePathIndexKey;
    /// <summary>
    /// Letters of all board-changing moves since generation, for example "ULD" after up, left,
    /// down; undo trims the last letter and AnalyzePlayerTracks compares the string with the
    /// level's stored paths.
    /// </summary>
    private string tracks;
    /// <summary>
    /// Prefix of the stored path as long as the player's current move count, rebuilt in
    /// HintNextStepButtonHandler to test whether the player is still on that path.
    /// </summary>
    private string standardRoute;
    /// <summary>
    /// Set false by Move and true by any Make…Move call that moved or merged a tile; if it stays
    /// false the move adds no step, snapshot or track letter.
    /// </summary>
    private bool moveMade;
    private bool MoveComplete;
    private bool WereTilesMatch;
    private bool FirstTimeClear;
    private bool FirstTimeAchieveGoal;
    /// <summary>
    /// True when the latest finish raised the unlocked hint step count; ShowClearPanelCoroutine
    /// then plays the unlock text animation.
    /// </summary>
    private bool UpdateUnlockHintStepCount;
    private int currentLevel;
    /// <summary>
    /// Cells still to be processed by the running generation coroutine: set to 36 before it starts,
    /// decremented once per cell, and polled by the caller until it reaches 0.
    /// </summary>
    private int notGenerateTileCount;
    private int[,] tilesNumberRecord;
    private int MovableTileCount;
    /// <summary>
    /// Counters of running animation coroutines; each coroutine raises its counter before its first
    /// yield and lowers it when done, so MoveCoroutine can wait for a whole stage by polling for
    /// zero.
    /// </summary>
    private int tileMoveAnimationCoroutineRunningCount;
    private int tileMergeAnimationCoroutineRunningCount;
    private int eliminateAndDestroyObjectCoroutineCount;
    private int mostMatchedChallengeSteps;
    /// <summary>
    /// Index into the level's stepPath of the stored path that best matched the player's moves;
    /// hints and auto-play read their moves from this path.
    /// </summary>
    private int mostMatchedChallengePathIndex;
    /// <summary>
    /// Darkness of the blocking panel during the blur, raised by 10 per frame in
    /// BlurCanvasCoroutine.
    /// </summary>
    private byte airWallPanelImageAlpha;

    private Color32 transparent = new Color32(0, 0, 0, 0);
    /// <summary>
    /// Grey used for disabled buttons; the enabled colours are captured from the scene in Awake.
    /// </summary>
    private Color32 disableColor = new Color32(200, 200, 200, 255);

    private BlurOptimized blurOptimized;

    /// <summary>
    /// Scratch references reused by GenerateTileObject and UpdateTileObject to reach the three
    /// images of a tile object.
    /// </summary>
    private Image prefabTileImage, prefabMarkedCellImage, prefabStateMark, airPanelImage;
    /// <summary>
    /// Original tints of the action buttons, read in Awake, so a disabled button can later be
    /// restored to its own colour.
    /// </summary>
    private Color32 enableHintNextStepButtonColor, enableRunButtonColor, enableUndoButtonColor, enableRestartButtonColor, enableRunButtonOnPopUI_Color, enableNextLevelButtonOnPopUI_Color;
    /// <summary>
    /// Per move, the Transform of the tile each moving object starts on, indexed by the object's
    /// starting cell; a fresh grid is allocated at the start of every move.
    /// </summary>
    private Transform[,] startPosition;
    /// <summary>
    /// Target Transform for each moving object, indexed by its starting cell; a null entry means
    /// the object at that cell does not move this turn.
    /// </summary>
    private Transform[,] endPosition;

    private Animator panelAnim, animClearPanel, animUnlockedStepsText, animClearFrameImage, animAchieveClearImage, animGoalFrameImage, animAchieveGoalImage, animAllGoalsAchievePanel, animAllLevelsClearPanel, animStorePanel;

    public Text hintPointsNumberText, playerHintPointsText;
    LeanLocalizedText allLevelsClearDescriptionTextLocalizedText, allGoalsAchieveDescriptionTextLocalizedText;

    /// <summary>
    /// Caches scene references by object name. GameObject.Find returns only active objects, so this
    /// has to run before Start deactivates airWallPanel; a missing name yields null and the chained
    /// GetComponent call throws.
    /// </summary>
    void Awake()
    {
        // The blur ramp and the tile Lerp advance once per frame, so this frame rate also sets how
        // fast they run.
        Application.targetFrameRate = PublicInfo.AllFrameRate;

        mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        popCanvas = GameObject.Find("PopCanvas").GetComponent<Canvas>();

        board = GameObject.Find("Board").GetComponent<CanvasGroup>();
        // Every Tile in the scene; InitializeAllTiles places each by its own row and column, so
        // the order FindObjectsOfType returns does not matter.
        allTilesOneDim = FindObjectsOfType<Tile>();

        previousLevelButton = GameObject.Find("PreviousLevelButton");
        nextLevelButton = GameObject.Find("NextLevelButton");

        fixedTileObjects = GameObject.Find("FixedTileObjects");
        movableTileObjects = GameObject.Find("MovableTileObjects");

        airWallPanel = GameObject.Find("AirWallPanel");

        clearPanel = GameObject.Find("ClearPanel");
        runButtonObjectOnPopUI = GameObject.Find("RunButtonOnPopUI");
        restartButtonObjectOnPopUI = GameObject.Find("RestartButtonOnPopUI");
        nextLevelButtonObjectOnPopUI = GameObject.Find("NextButtonOnPopUI");

        backButtonObject = GameObject.Find("BackButton");
        undoButtonObject = GameObject.Find("UndoButton");
        hintNextStepButtonObject = GameObject.Find("HintNextStepButton");
        runButtonObject = GameObject.Find("RunButton");
        restartButtonObject = GameObject.Find("RestartButton");
        regularButtonPosition =  GameObject.Find("RegularButtonPosition");

        blurOptimized = GameObject.Find("MainCamera").GetComponent<BlurOptimized>();

        panelAnim = GameObject.Find("Panel").GetComponent<Animator>();
        animClearPanel = clearPanel.GetComponent<Animator>();
        animUnlockedStepsText = GameObject.Find("UnlockedStepsText").GetComponent<Animator>();
        animClearFrameImage = GameObject.Find("ClearFrameImage").GetComponent<Animator>();
        animAchieveClearImage = GameObject.Find("AchieveClearImage").GetComponent<Animator>();
        animGoalFrameImage = GameObject.Find("GoalFrameImage").GetComponent<Animator>();
        animAchieveGoalImage = GameObject.Find("AchieveGoalImage").GetComponent<Animator>();
        animAllGoalsAchievePanel = GameObject.Find("AllGoalsAchievePanel").GetComponent<Animator>();
        animAllLevelsClearPanel = GameObject.Find("AllLevelsClearPanel").GetComponent<Animator>();
        animStorePanel =  GameObject.Find("StorePanel").GetComponent<Animator>();

        // The current Image tints are taken as the enabled colours, so these buttons have to start
        // in their enabled look in the scene for the stored colours to be right.
        enableHintNextStepButtonColor = hintNextStepButtonObject.GetComponentInChildren<Image>().color;
        enableRunButtonColor = runButtonObject.GetComponentInChildren<Image>().color;
        enableUndoButtonColor = undoButtonObject.GetComponentInChildren<Image>().color;
        enableRestartButtonColor = restartButtonObject.GetComponentInChildren<Image>().color;
        enableRunButtonOnPopUI_Color = runButtonObjectOnPopUI.GetComponentInChildren<Image>().color;
        enableNextLevelButtonOnPopUI_Color = nextLevelButtonObjectOnPopUI.GetComponentInChildren<Image>().color;
        airPanelImage = airWallPanel.GetComponent<Image>();

        hintPointsNumberText = GameObject.Find("HintPointsNumberText").GetComponent<Text>();
        playerHintPointsText = GameObject.Find("PlayerHintPointsText").GetComponent<Text>();
        allLevelsClearDescriptionTextLocalizedText = GameObject.Find("AllLevelsClearDescriptionText").GetComponent<LeanLocalizedText>();
        allGoalsAchieveDescriptionTextLocalizedText = GameObject.Find("AllGoalsAchieveDescriptionText").GetComponent<LeanLocalizedText>();
    }

    /// <summary>
    /// Subscribes UpdatePlayerHintNumber while enabled; OnDisable removes the same delegate, so the
    /// two calls stay paired.
    /// </summary>
    void OnEnable()
    {
        EventManager.StartListening(GameEventString.UpdatePlayerHintNumber, UpdatePlayerHintNumber);
    }

    void OnDisable()
    {
        EventManager.StopListening(GameEventString.UpdatePlayerHintNumber, UpdatePlayerHintNumber);
    }

    /// <summary>
    /// Runs as a coroutine: sets up the UI for the current level, waits for the Panel animator to
    /// reach Idle, fades the board in, then starts generation without the extra wait.
    /// </summary>
    IEnumerator Start()
    {
        // Reparents the back button under RegularButtonPosition with worldPositionStays false, so
        // it takes that parent's layout; this happens only when arriving from one of the two level
        // list scenes.
        if (PublicInfo.previousSceneName == "LevelList" || PublicInfo.previousSceneName == "ExtraLevel_01_List") {
            backButtonObject.transform.SetParent(regularButtonPosition.transform, false);
        }

        State = GameState.Initializing;
        // An absent PlayerHintPoints key reads as 0 points.
        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");
        hintPointsNumberText.text = PlayerHintPoints.PlayerHintPointsNumber.ToString();

        // Only a saved value of exactly 1 turns sound on; an absent key reads as 0 and mutes the
        // listener.
        if (PlayerPrefs.GetInt("AudioListenerVolume") == 1) {
            AudioListener.volume = 1;
        } else {
            AudioListener.volume = 0;
        }

        // Overlay is the normal mode; BlurCanvasCoroutine switches to camera space while the blur
        // is shown and UndoBlurCanvas switches back.
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

        // The board stays invisible and the back button inert until the opening Panel animation
        // reaches Idle below.
        board.alpha = 0;
        backButtonObject.GetComponent<Button>().enabled = false;

        blurOptimized.enabled = false;
        airWallPanel.SetActive(false);

        popCanvas.enabled = false;

        PublicInfo.DisableSwipeTiles = false;

        // Normal levels use phrase 0 for the all-clear texts, keys prefixed "level_" and a last
        // level of 100; the else branch uses phrase 1, "Extra_Level_01_" and 50.
        if (PublicInfo.IsNormalLevel) {
            allLevelsClearDescriptionTextLocalizedText.PhraseName = string.Format("AllLevelsClearDescriptionText_{0}", 0);
            allGoalsAchieveDescriptionTextLocalizedText.PhraseName = string.Format("AllGoalsAchieveDescriptionText_{0}", 0);

            if (Level.level.Id > 1) {
                previousLevelButton.SetActive(true);
            } else {
                previousLevelButton.SetActive(false);
            }

            // The next-level arrow is shown only below the last level and only when this level's
            // Clear flag is 1.
            if (Level.level.Id < 100 && PlayerPrefs.GetInt(string.Format("Level_{0}_Clear", Level.level.Id)) == 1) {
                nextLevelButton.SetActive(true);
            } else {
                nextLevelButton.SetActive(false);
            }

            // Per-level keys, for example level 7 reads "level_7_MMS", "level_7_MMCPI",
            // "level_7_BS" and "level_7_UHS"; absent keys read 0, which the rest of the code
            // treats as nothing saved.
            mostMatchedChallengeStepsKey = string.Format("level_{0}_MMS", Level.level.Id);
            mostMatchedChallengeSteps = PlayerPrefs.GetInt(mostMatchedChallengeStepsKey);

            mostMatchedChallengePathIndexKey = string.Format("level_{0}_MMCPI", Level.level.Id);
            mostMatchedChallengePathIndex = PlayerPrefs.GetInt(mostMatchedChallengePathIndexKey);

            levelBestStepsKey = string.Format("level_{0}_BS", Level.level.Id);
            BestStepCounter.Instance.BestStepCount = PlayerPrefs.GetInt(levelBestStepsKey);

            levelUnlockHintStepsKey = string.Format("level_{0}_UHS", Level.level.Id);
            UnlockHintStep.Instance.UnlockHintStepCount = PlayerPrefs.GetInt(levelUnlockHintStepsKey);
        } else {
            allLevelsClearDescriptionTextLocalizedText.PhraseName = string.Format("AllLevelsClearDescriptionText_{0}", 1);
            allGoalsAchieveDescriptionTextLocalizedText.PhraseName = string.Format("AllGoalsAchieveDescriptionText_{0}", 1);

            if (ExtraLevel.level.Id > 1) {
                previousLevelButton.SetActive(true);
            } else {
                previousLevelButton.SetActive(false);
            }

            if (ExtraLevel.level.Id < 50 && PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Clear", ExtraLevel.level.Id)) == 1) {
                nextLevelButton.SetActive(true);
            } else {
                nextLevelButton.SetActive(false);
            }

            mostMatchedChallengeStepsKey = string.Format("Extra_Level_01_{0}_MMS", ExtraLevel.level.Id);
            mostMatchedChallengeSteps = PlayerPrefs.GetInt(mostMatchedChallengeStepsKey);

            mostMatchedChallengePathIndexKey = string.Format("Extra_Level_01_{0}_MMCPI", ExtraLevel.level.Id);
            mostMatchedChallengePathIndex = PlayerPrefs.GetInt(mostMatchedChallengePathIndexKey);

            levelBestStepsKey = string.Format("Extra_Level_01_{0}_BS", ExtraLevel.level.Id);
            BestStepCounter.Instance.BestStepCount = PlayerPrefs.GetInt(levelBestStepsKey);

            levelUnlockHintStepsKey = string.Format("Extra_Level_01_{0}_UHS", ExtraLevel.level.Id);
            UnlockHintStep.Instance.UnlockHintStepCount = PlayerPrefs.GetInt(levelUnlockHintStepsKey);
        }

        // With no step unlocked the run button is greyed; when every challenge step is unlocked
        // the hint button is greyed instead.
        if (UnlockHintStep.Instance.UnlockHintStepCount == 0) {
            ChangeButtonColorAndEnabled(runButtonObject, disableColor, false);
        } else if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
        }

        if (StepCounter.Instance.StepCount == 0) {
            ChangeButtonColorAndEnabled(undoButtonObject, disableColor, false);
        }

        // Has to run before any generation or move, since those index rows, columns and
        // tileListInBoard, which are built here.
        InitializeAllTiles();

        // Polls each frame until the Panel animator's base layer is in its Idle state.
        while (!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }

        backButtonObject.GetComponent<Button>().enabled = true;

        // FadeBoardFromTo ends by writing exactly the curve's last key, so the exact equality test
        // below is reached, after about half a second.
        StartCoroutine(FadeBoardFromTo(0f, 1f));
        while (board.alpha != 1f) {
            yield return null;
        }

        // IsResetAll true clears all objects; IsWaitBeforeGenerate false skips the extra pause.
        if (PublicInfo.IsNormalLevel) {
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, true, false));
        } else {
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, true, false));
        }
    }

    /// <summary>
    /// Places each scene tile into allTiles and builds the row and column views and the row-major
    /// list from it. It appends to those lists, so it is called once, from Start.
    /// </summary>
    void InitializeAllTiles()
    {
        for (int i = 0; i < allTilesOneDim.Length; i++) {
            // Clears any scene-set Number so the board is empty before generation writes the
            // blueprint.
            allTilesOneDim[i].Number = 0;
            allTiles[allTilesOneDim[i].indRow, allTilesOneDim[i].indCol] = allTilesOneDim[i];
        }

        columns.Add(new Tile[] { allTiles[0, 0], allTiles[1, 0], allTiles[2, 0], allTiles[3, 0], allTiles[4, 0], allTiles[5, 0] });
        columns.Add(new Tile[] { allTiles[0, 1], allTiles[1, 1], allTiles[2, 1], allTiles[3, 1], allTiles[4, 1], allTiles[5, 1] });
        columns.Add(new Tile[] { allTiles[0, 2], allTiles[1, 2], allTiles[2, 2], allTiles[3, 2], allTiles[4, 2], allTiles[5, 2] });
        columns.Add(new Tile[] { allTiles[0, 3], allTiles[1, 3], allTiles[2, 3], allTiles[3, 3], allTiles[4, 3], allTiles[5, 3] });
        columns.Add(new Tile[] { allTiles[0, 4], allTiles[1, 4], allTiles[2, 4], allTiles[3, 4], allTiles[4, 4], allTiles[5, 4] });
        columns.Add(new Tile[] { allTiles[0, 5], allTiles[1, 5], allTiles[2, 5], allTiles[3, 5], allTiles[4, 5], allTiles[5, 5] });

        rows.Add(new Tile[] { allTiles[0, 0], allTiles[0, 1], allTiles[0, 2], allTiles[0, 3], allTiles[0, 4], allTiles[0, 5] });
        rows.Add(new Tile[] { allTiles[1, 0], allTiles[1, 1], allTiles[1, 2], allTiles[1, 3], allTiles[1, 4], allTiles[1, 5] });
        rows.Add(new Tile[] { allTiles[2, 0], allTiles[2, 1], allTiles[2, 2], allTiles[2, 3], allTiles[2, 4], allTiles[2, 5] });
        rows.Add(new Tile[] { allTiles[3, 0], allTiles[3, 1], allTiles[3, 2], allTiles[3, 3], allTiles[3, 4], allTiles[3, 5] });
        rows.Add(new Tile[] { allTiles[4, 0], allTiles[4, 1], allTiles[4, 2], allTiles[4, 3], allTiles[4, 4], allTiles[4, 5] });
        rows.Add(new Tile[] { allTiles[5, 0], allTiles[5, 1], allTiles[5, 2], allTiles[5, 3], allTiles[5, 4], allTiles[5, 5] });

        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                tileListInBoard.Add(allTiles[i, j]);
            }
        }
    }

    /// <summary>
    /// Fills numberList with 0 up to length - start - 1; the only call, (0, 36), gives 0..35.
    /// Values always begin at 0 whatever start is.
    /// </summary>
    void GenerateNumberList(int start, int length)
    {
        numberList.Clear();
        for (int i = 0; i < length - start; ++i) {
            numberList.Add(i);
        }
    }

    /// <summary>
    /// Fades the board alpha from `from` to `to`. Time advances by twice the frame time, so the
    /// fade lasts about 0.5 s, and the two keys are created with zero tangents, so the change eases
    /// in and out.
    /// </summary>
    IEnumerator FadeBoardFromTo(float from, float to)
    {
        AnimationCurve curve = new AnimationCurve(new Keyframe(0f, from), new Keyframe(1f, to));

        float time = 0f;
        while (time < 1) {
            board.alpha = curve.Evaluate(time);
            time += Time.deltaTime * 2;
            yield return null;
        }
        // Time usually overshoots 1 on the last frame, so the end value is written explicitly to
        // land exactly on `to`.
        board.alpha = curve.Evaluate(1f);
    }

    /// <summary>
    /// Toggles the Button component itself rather than its interactable flag, so the look is set by
    /// hand: the first child Image, inactive included, and every active child Text get the given
    /// colour.
    /// </summary>
    void ChangeButtonColorAndEnabled(GameObject button, Color color, bool enabled)
    {
        button.GetComponent<Button>().enabled = enabled;
        button.GetComponentInChildren<Image>(true).color = color;
        Text[] childTexts = button.GetComponentsInChildren<Text>();
        for (int i = 0; i < childTexts.Length; i++) {
            childTexts[i].color = color;
        }
    }

    /// <summary>
    /// Switches the whole toolbar at once: back, previous and next only have their Button component
    /// toggled, while restart, undo, hint and run are also recoloured with their captured colours
    /// or grey. Auto-play calls it around its moves.
    /// </summary>
    void ChangeButtonGroupEnabled(bool enabled)
    {
        backButtonObject.GetComponent<Button>().enabled = enabled;
        previousLevelButton.GetComponent<Button>().enabled = enabled;
        nextLevelButton.GetComponent<Button>().enabled = enabled;

        if (enabled) {
            ChangeButtonColorAndEnabled(restartButtonObject, enableRestartButtonColor, enabled);
            ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, enabled);
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, enableHintNextStepButtonColor, enabled);
            ChangeButtonColorAndEnabled(runButtonObject, enableRunButtonColor, enabled);
        } else {
            ChangeButtonColorAndEnabled(restartButtonObject, disableColor, enabled);
            ChangeButtonColorAndEnabled(undoButtonObject, disableColor, enabled);
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, enabled);
            ChangeButtonColorAndEnabled(runButtonObject, disableColor, enabled);
        }
    }

    /// <summary>
    /// Acts only in Playing or Clear. StopAllCoroutines halts any generation, auto-play or
    /// clear-panel coroutine of the current level before the id changes, and the blueprint list is
    /// cleared because generation appends to it. Level 1 has no previous level.
    /// </summary>
    public void PreviousLevelButtonHandler()
    {
        if (State == GameState.Playing || State == GameState.Clear) {
            if (PublicInfo.IsNormalLevel && Level.level.Id > 1) {
                StopAllCoroutines();
                AudioManager.Instance.PlaySound("Click");
                Level.level.Id--;
                numberListInBluePrint.Clear();
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, true, false));
            } else if (!PublicInfo.IsNormalLevel && ExtraLevel.level.Id > 1) {
                StopAllCoroutines();
                AudioManager.Instance.PlaySound("Click");
                ExtraLevel.level.Id--;
                numberListInBluePrint.Clear();
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, true, false));
            }
        }
    }

    /// <summary>
    /// Same as PreviousLevelButtonHandler but increments the id; the only bound tested here is id
    /// &gt; 0, while whether the arrow is shown is decided in Start, in generation and in
    /// FinishLevelCoroutine.
    /// </summary>
    public void NextLevelButtonHandler()
    {
        if (State == GameState.Playing || State == GameState.Clear) {
            if (PublicInfo.IsNormalLevel && Level.level.Id > 0) {
                StopAllCoroutines();
                AudioManager.Instance.PlaySound("Click");
                Level.level.Id++;
                numberListInBluePrint.Clear();
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, true, false));
            } else if (!PublicInfo.IsNormalLevel && ExtraLevel.level.Id > 0) {
                StopAllCoroutines();
                AudioManager.Instance.PlaySound("Click");
                ExtraLevel.level.Id++;
                numberListInBluePrint.Clear();
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, true, false));
            }
        }
    }

    /// <summary>
    /// Keeps the level id and passes IsResetAll false, so fixed-cell objects stay and only movable
    /// ones are rebuilt; RestartWasPressed is raised first for its listeners.
    /// </summary>
    public void RestartButtonHandler()
    {
        if (State == GameState.Playing || State == GameState.Clear) {
            AudioManager.Instance.PlaySound("Click");
            EventManager.TriggerEvent(GameEventString.RestartWasPressed);

            if (PublicInfo.IsNormalLevel) {
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, false, false));
            } else {
                StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, false, false));
            }
        }
    }

    /// <summary>
    /// Needs at least two snapshots, that is, one recorded move. Example: after U then L the list
    /// holds three snapshots; undo writes snapshot 1 back into the tiles, rebuilds the movable
    /// objects, drops snapshot 2, lowers the step count to 1 and trims tracks from "UL" to "U".
    /// </summary>
    public void UndoButtonHandler()
    {
        if (State == GameState.Playing || State == GameState.Clear) {
            if (TilesNumberRecordList.Count > 1) {
                AudioManager.Instance.PlaySound("Click");
                // Old objects go back to the pool before fresh ones are taken for the restored
                // numbers, and the arrow animations are replayed on the new objects.
                ResetAllMovableTileObjects();
                PasteRecordToAlltiles();
                GenerateMovableTileObejectFromAllTile();
                PlayStateMarkAnimationOnOneWayTile();
                TilesNumberRecordList.RemoveAt(TilesNumberRecordList.Count - 1);
                StepCounter.Instance.StepCount--;
                tracks = tracks.Remove(tracks.Length - 1, 1);
                if (StepCounter.Instance.StepCount == 0) {
                    ChangeButtonColorAndEnabled(undoButtonObject, disableColor, false);
                } else {
                    ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, true);
                }
                // Re-applies the tag change MoveCoroutine makes after each move: a tile tagged
                // "Stop Point" whose number is neither -10 nor -13 becomes "end of stop".
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        if (allTiles[i, j].Number != -10) {
                            if (allTiles[i, j].tag == "Stop Point" && allTiles[i, j].Number != -13) {
                                allTiles[i, j].tag = "end of stop";
                            }
                        }
                    }
                }
                // Undo is also allowed from Clear, and it always returns the game to Playing.
                State = GameState.Playing;
            }
        }
    }

    /// <summary>
    /// Spends one hint point to unlock one more step of the stored path and then replays moves.
    /// Allowed while fewer steps are unlocked than the challenge count, or while no best step count
    /// is saved; with no points left, the blurred store panel opens instead.
    /// </summary>
    public void HintNextStepButtonHandler()
    {
        if (UnlockHintStep.Instance.UnlockHintStepCount < ChallengeStepCounter.Instance.ChallengeStepCount || BestStepCounter.Instance.BestStepCount == 0) {
            AudioManager.Instance.PlaySound("Click");

            if (PlayerHintPoints.PlayerHintPointsNumber > 0) {
                PlayerHintPoints.PlayerHintPointsNumber--;
                hintPointsNumberText.text = PlayerHintPoints.PlayerHintPointsNumber.ToString();
                PlayerPrefs.SetInt("PlayerHintPoints", PlayerHintPoints.PlayerHintPointsNumber);
                EventManager.TriggerEvent(GameEventString.StartCountdown);
                // Compared before the increment, so the hint button greys only when every step was
                // already unlocked, which can be the case here only through the BestStepCount == 0
                // condition.
                if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
                    ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
                }
                UnlockHintStep.Instance.UnlockHintStepCount++;
                PlayerPrefs.SetInt(levelUnlockHintStepsKey, UnlockHintStep.Instance.UnlockHintStepCount);
                // At least one step is now unlocked, so the run button becomes usable.
                ChangeButtonColorAndEnabled(runButtonObject, enableRunButtonColor, true);

                // Three replay choices: on an untouched board, play all unlocked steps; when the
                // player is exactly one move short of the unlocked count and still on the stored
                // path, play only the next move; otherwise restart and play all unlocked steps.
                if (StepCounter.Instance.StepCount == 0) {
                    StartCoroutine(RunUnlockedStepsCoroutine(false, 0, UnlockHintStep.Instance.UnlockHintStepCount));
                } else if (StepCounter.Instance.StepCount == UnlockHintStep.Instance.UnlockHintStepCount - 1) {
                    if (PublicInfo.IsNormalLevel) {
                        // Cuts the stored path down to the player's move count. With a 6-letter
                        // path, stepCounts 6 and StepCount 2, Remove(2, 4) keeps the first 2
                        // letters.
                        standardRoute = Level.level.stepPath[mostMatchedChallengePathIndex];
                        standardRoute = standardRoute.Remove(standardRoute.Length - (Level.level.stepCounts - StepCounter.Instance.StepCount)
                                        , Level.level.stepCounts - StepCounter.Instance.StepCount);
                    } else {
                        standardRoute = ExtraLevel.level.stepPath[mostMatchedChallengePathIndex];
                        standardRoute = standardRoute.Remove(standardRoute.Length - (ExtraLevel.level.stepCounts - StepCounter.Instance.StepCount)
                                        , ExtraLevel.level.stepCounts - StepCounter.Instance.StepCount);
                    }

                    // Equal strings mean every move so far followed the stored path, so only the
                    // move at index StepCount is played from the current board.
                    if (string.Equals(tracks, standardRoute)) {
                        StartCoroutine(RunUnlockedStepsCoroutine(false, StepCounter.Instance.StepCount, 1));
                    } else {
                        StartCoroutine(RunUnlockedStepsCoroutine(true, 0, UnlockHintStep.Instance.UnlockHintStepCount));
                    }
                } else {
                    StartCoroutine(RunUnlockedStepsCoroutine(true, 0, UnlockHintStep.Instance.UnlockHintStepCount));
                }
            } else {
                StartCoroutine(BlurCanvasCoroutine());
                ShowStorePanel();
            }
        }
    }

    /// <summary>
    /// Replays all unlocked steps: directly when no move has been made, otherwise after a restart
    /// so playback starts from the generated board.
    /// </summary>
    public void RunUnlockedStepsButtonHandler()
    {
        if (UnlockHintStep.Instance.UnlockHintStepCount > 0) {
            AudioManager.Instance.PlaySound("Click");
            if (StepCounter.Instance.StepCount == 0) {
                StartCoroutine(RunUnlockedStepsCoroutine(false, 0, UnlockHintStep.Instance.UnlockHintStepCount));
            } else {
                StartCoroutine(RunUnlockedStepsCoroutine(true, 0, UnlockHintStep.Instance.UnlockHintStepCount));
            }
        }
    }

    /// <summary>
    /// True only if levels 1 to 100 all have a non-zero Goal key; returns false at the first level
    /// without one.
    /// </summary>
    bool AllGoalsWereAchieved()
    {
        for (int i = 0; i < 100; i++) {
            if (PlayerPrefs.GetInt(string.Format("Level_{0}_Goal", i + 1), 0) == 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same test over the 50 extra levels and their "Extra_Level_01_" Goal keys.
    /// </summary>
    bool AllExtraLevel_01_GoalsWereAchieved()
    {
        for (int i = 0; i < 50; i++) {
            if (PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Goal", i + 1), 0) == 0) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Toggles the three pop-up Button components together; FinishLevelCoroutine turns them off and
    /// ShowClearPanelCoroutine turns them back on at its end, so they stay inert during the clear
    /// sequence.
    /// </summary>
    void EnablePopUpUI_Button(bool enable)
    {
        runButtonObjectOnPopUI.GetComponent<Button>().enabled = enable;
        restartButtonObjectOnPopUI.GetComponent<Button>().enabled = enable;
        nextLevelButtonObjectOnPopUI.GetComponent<Button>().enabled = enable;
    }

    /// <summary>
    /// Switches the main canvas to camera space so the camera's BlurOptimized effect also covers
    /// the UI, then ramps blur size from 0 to 4 in 0.5 steps, one per frame, while darkening the
    /// panel. After 8 frames blur size is 4 and alpha is 80 of 255.
    /// </summary>
    IEnumerator BlurCanvasCoroutine()
    {
        airWallPanel.SetActive(true);
        airWallPanelImageAlpha = 0;
        mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        blurOptimized.enabled = true;
        blurOptimized.downsample = 2; //0 1 ~ 2
        blurOptimized.blurSize = 0f; //0 ~ 4
        while (blurOptimized.blurSize < 4) {
            airWallPanelImageAlpha += 10;
            blurOptimized.blurSize += 0.5f;
            airPanelImage.color = new Color32(0, 0, 0, airWallPanelImageAlpha);
            yield return null;
        }
    }

    /// <summary>
    /// Reverses BlurCanvasCoroutine in one call; blur size is left as is and reset to 0 at the next
    /// blur.
    /// </summary>
    void UndoBlurCanvas()
    {
        blurOptimized.enabled = false;
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        airWallPanel.SetActive(false);
    }

    /// <summary>
    /// Plays the clear sequence: sets each badge animator's starting state, slides the panel in,
    /// reveals the unlock text and any clear or goal badge earned for the first time, shows each
    /// one-time all-clear panel and waits for it to close, raises the cleared event and possibly
    /// the rate prompt, and only then enables the pop-up buttons.
    /// </summary>
    IEnumerator ShowClearPanelCoroutine()
    {
        popCanvas.enabled = true;

        // The pop-up run button mirrors the toolbar rule: usable only when at least one hint step
        // is unlocked.
        if (UnlockHintStep.Instance.UnlockHintStepCount == 0) {
            ChangeButtonColorAndEnabled(runButtonObjectOnPopUI, disableColor, false);
        } else {
            ChangeButtonColorAndEnabled(runButtonObjectOnPopUI, enableRunButtonOnPopUI_Color, true);
        }

        // Each badge animator first gets a fixed starting state, Idle or ImageIdle, chosen by the
        // flags; the reveals below change only the animators that have something new to show.
        if (UpdateUnlockHintStepCount) {
            animUnlockedStepsText.Play("Idle");
        } else {
            animUnlockedStepsText.Play("ImageIdle");
        }

        if (!FirstTimeClear) {
            animClearFrameImage.Play("Idle");
            animAchieveClearImage.Play("ImageIdle");
        } else {
            animClearFrameImage.Play("ImageIdle");
            animAchieveClearImage.Play("Idle");
        }

        if (PublicInfo.IsNormalLevel) {
            // A goal reached on an earlier finish gets the same pair of states as an unearned
            // clear badge; otherwise the goal badge starts in the other pair, which the reveal
            // below changes when the goal was reached this time.
            if (PlayerPrefs.GetInt(string.Format("Level_{0}_Goal", Level.level.Id)) == 1 && !FirstTimeAchieveGoal) {
                animGoalFrameImage.Play("Idle");
                animAchieveGoalImage.Play("ImageIdle");
            } else {
                animGoalFrameImage.Play("ImageIdle");
                animAchieveGoalImage.Play("Idle");
            }
        } else {
            if (PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Goal", ExtraLevel.level.Id)) == 1 && !FirstTimeAchieveGoal) {
                animGoalFrameImage.Play("Idle");
                animAchieveGoalImage.Play("ImageIdle");
            } else {
                animGoalFrameImage.Play("ImageIdle");
                animAchieveGoalImage.Play("Idle");
            }
        }

        animClearPanel.Play("SwipeInFromTop");

        // One frame passes before polling, because the animator reports the new state only after
        // it updates; polling at once could still see the old Idle and end the wait early.
        yield return null;
        while (!animClearPanel.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }

        yield return new WaitForSeconds(waitBeforeShowUI);

        if (UpdateUnlockHintStepCount) {
            AudioManager.Instance.PlaySound("Unlock");
            animUnlockedStepsText.Play("Appear");
        }

        // First clear: the frame image disappears and the achieved image appears with a sound.
        // When no goal reveal follows, it waits here until the Appear state ends.
        if (FirstTimeClear) {
            yield return new WaitForSeconds(waitBeforeShowUI);
            animClearFrameImage.Play("Disappear");
            yield return null;
            animAchieveClearImage.Play("Appear");
            AudioManager.Instance.PlaySound("Achieve1");
            yield return null;
            if (!FirstTimeAchieveGoal) {
                while (animAchieveClearImage.GetCurrentAnimatorStateInfo(0).IsName("Appear")) {
                    yield return null;
                }
            }
        }

        // The goal reveal plays only when this finish used exactly the challenge step count and
        // the goal was reached for the first time.
        if (StepCounter.Instance.StepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
            if (FirstTimeAchieveGoal) {
                yield return new WaitForSeconds(waitBeforeShowUI);
                animGoalFrameImage.Play("Disappear");
                yield return null;
                animAchieveGoalImage.Play("Appear");
                AudioManager.Instance.PlaySound("Achieve2");
                yield return null;
                while (animAchieveGoalImage.GetCurrentAnimatorStateInfo(0).IsName("Appear")) {
                    yield return null;
                }
            }
        }

        // && binds tighter than ||, so this waits while either badge is in neither Idle nor
        // ImageIdle, that is, until both badges settle.
        while (!animAchieveClearImage.GetCurrentAnimatorStateInfo(0).IsName("Idle") && !animAchieveClearImage.GetCurrentAnimatorStateInfo(0).IsName("ImageIdle")
               || !animAchieveGoalImage.GetCurrentAnimatorStateInfo(0).IsName("Idle") && !animAchieveGoalImage.GetCurrentAnimatorStateInfo(0).IsName("ImageIdle")) {
            yield return null;
        }

        if (PublicInfo.IsNormalLevel) {
            // The all-levels panel shows once ever, when level 100 is cleared, and a PlayerPrefs
            // flag records that. The loop after it waits for the panel's OutIdle state, which
            // CloseAllLevelsClearPanel leads to by playing Disappear; when the panel was not
            // shown, the loop relies on the animator already being in OutIdle.
            if (currentLevel == 100 && PlayerPrefs.GetInt("AlreadyShowAllLevelsClear", 0) == 0) {
                yield return new WaitForSeconds(waitBeforeShowUI);
                AudioManager.Instance.PlaySound("AllComplete");
                animAllLevelsClearPanel.Play("SwipeInFromTop");
                PlayerPrefs.SetInt("AlreadyShowAllLevelsClear", 1);
                yield return null;
            }
            while (!animAllLevelsClearPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
                yield return null;
            }
            // Same once-only scheme for the all-goals panel, which requires every normal goal
            // flag; the loop after it waits until both one-time panels are in OutIdle.
            if (PlayerPrefs.GetInt("AlreadyShowAllGoalsAchieve", 0) == 0 && AllGoalsWereAchieved()) {
                yield return new WaitForSeconds(waitBeforeShowUI);
                AudioManager.Instance.PlaySound("AllComplete");
                animAllGoalsAchievePanel.Play("SwipeInFromTop");
                PlayerPrefs.SetInt("AlreadyShowAllGoalsAchieve", 1);
                yield return null;
            }
            while (!animAllGoalsAchievePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle") || !animAllLevelsClearPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
                yield return null;
            }
        } else {
            // Extra-level version: the all-clear panel shows once, on clearing extra level 50, and
            // the all-goals panel once when every extra goal is set, each with its own flag.
            if (ExtraLevel.level.Id == 50 && PlayerPrefs.GetInt("AlreadyShowAllExtraLevel_01_Clear", 0) == 0) {
                yield return new WaitForSeconds(waitBeforeShowUI);
                AudioManager.Instance.PlaySound("AllComplete");
                animAllLevelsClearPanel.Play("SwipeInFromTop");
                PlayerPrefs.SetInt("AlreadyShowAllExtraLevel_01_Clear", 1);
                yield return null;
            }
            while (!animAllLevelsClearPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
                yield return null;
            }
            if (PlayerPrefs.GetInt("AlreadyShowAllExtraLevel_01_GoalsAchieve", 0) == 0 && AllExtraLevel_01_GoalsWereAchieved()) {
                yield return new WaitForSeconds(waitBeforeShowUI);
                AudioManager.Instance.PlaySound("AllComplete");
                animAllGoalsAchievePanel.Play("SwipeInFromTop");
                PlayerPrefs.SetInt("AlreadyShowAllExtraLevel_01_GoalsAchieve", 1);
                yield return null;
            }
            while (!animAllGoalsAchievePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle") || !animAllLevelsClearPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
                yield return null;
            }
        }

        EventManager.TriggerEvent(GameEventString.LevelWasCleared);

        // The flag is cleared and then the GetRateFlag event is raised; the rate panel appears
        // only if a listener set the flag during that call, AlreadyRated is unset, and the level
        // id is a multiple of 5, for example 5, 10 or 15.
        PublicInfo.GetRateFlag = false;
        if (PlayerPrefs.GetInt("AlreadyRated", 0) == 0) {
            EventManager.TriggerEvent(ASCString.GetRateFlag);
            if (PublicInfo.GetRateFlag) {
                if (PublicInfo.IsNormalLevel) {
                    if (Level.level.Id % 5 == 0) {
                        EventManager.TriggerEvent(GameEventString.ShowRateGamePanel);
                    }
                } else {
                    if (ExtraLevel.level.Id % 5 == 0) {
                        EventManager.TriggerEvent(GameEventString.ShowRateGamePanel);
                    }
                }
            }
        }

        // Only now can the pop-up buttons be pressed.
        EnablePopUpUI_Button(true);
    }

    /// <summary>
    /// Its Disappear state leads to OutIdle, which lets the waiting loops in
    /// ShowClearPanelCoroutine move on.
    /// </summary>
    public void CloseAllLevelsClearPanel()
    {
        AudioManager.Instance.PlaySound("Click");
        animAllLevelsClearPanel.Play("Disappear");
    }

    /// <summary>
    /// Same role as CloseAllLevelsClearPanel, for the all-goals panel.
    /// </summary>
    public void CloseAllGoalsAchievePanel()
    {
        AudioManager.Instance.PlaySound("Click");
        animAllGoalsAchievePanel.Play("Disappear");
    }

    /// <summary>
    /// Plays Disappear and hides the pop canvas once the panel reaches OutIdle; it runs as a
    /// coroutine, so the caller goes on at once.
    /// </summary>
    IEnumerator CloseClearPanelCoroutine()
    {
        animClearPanel.Play("Disappear");

        while (!animClearPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        popCanvas.enabled = false;
    }

    /// <summary>
    /// Empties the board at once, moves to the next id and generates with the extra wait; ignored
    /// on the last level, 100 for normal and 50 for extra levels.
    /// </summary>
    public void NextLevelButtonOnPopUI()
    {
        if (PublicInfo.IsNormalLevel && Level.level.Id < 100) {
            AudioManager.Instance.PlaySound("Click");
            StartCoroutine(CloseClearPanelCoroutine());
            UndoBlurCanvas();
            ResetTilesAndAllTileObjects();
            Level.level.Id++;
            numberListInBluePrint.Clear();
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, true, true));
        } else if (!PublicInfo.IsNormalLevel && ExtraLevel.level.Id < 50) {
            AudioManager.Instance.PlaySound("Click");
            StartCoroutine(CloseClearPanelCoroutine());
            UndoBlurCanvas();
            ResetTilesAndAllTileObjects();
            ExtraLevel.level.Id++;
            numberListInBluePrint.Clear();
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, true, true));
        }
    }

    /// <summary>
    /// Closes the panel and unblurs, then follows the toolbar run rule; after a finished level
    /// StepCount is above 0, so playback restarts the board.
    /// </summary>
    public void RunUnlockedStepsButtonOnPopUI()
    {
        AudioManager.Instance.PlaySound("Click");
        StartCoroutine(CloseClearPanelCoroutine());
        UndoBlurCanvas();
        RunUnlockedStepsButtonHandler();
    }

    /// <summary>
    /// Restart from the clear panel: like RestartButtonHandler, but without the state check and
    /// with the wait before generation.
    /// </summary>
    public void RestartButtonOnPopUI()
    {
        AudioManager.Instance.PlaySound("Click");
        EventManager.TriggerEvent(GameEventString.RestartWasPressed);
        StartCoroutine(CloseClearPanelCoroutine());
        UndoBlurCanvas();

        if (PublicInfo.IsNormalLevel) {
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(Level.level, false, true));
        } else {
            StartCoroutine(GenerateCoroutineWithDestroyAndDelay(ExtraLevel.level, false, true));
        }

    }

    /// <summary>
    /// Opens the store over the blurred board and blocks swiping until
    /// CloseStorePanelAndUndoBlurCanvasCoroutine re-enables it; the text fills the localized
    /// template with the saved hint point count.
    /// </summary>
    void ShowStorePanel()
    {
        PublicInfo.DisableSwipeTiles = true;
        popCanvas.enabled = true;
        animStorePanel.Play("Appear");
        playerHintPointsText.text = string.Format(LeanLocalization.GetTranslationText("PlayerHintPointsText"), 
                                                  PlayerPrefs.GetInt("PlayerHintPoints").ToString());
    }

    /// <summary>
    /// Hides the store once its animator reaches OutIdle, then removes the blur and allows swiping
    /// again, in that order.
    /// </summary>
    IEnumerator CloseStorePanelAndUndoBlurCanvasCoroutine()
    {
        animStorePanel.Play("Disappear");

        while (!animStorePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        popCanvas.enabled = false;
        UndoBlurCanvas();
        PublicInfo.DisableSwipeTiles = false;
    }

    public void CloseStorePanelButtonHandler()
    {
        StartCoroutine(CloseStorePanelAndUndoBlurCanvasCoroutine());
    }

    /// <summary>
    /// Raises ShowRewardedAd and closes the store at once; the shown hint count changes only when
    /// UpdatePlayerHintNumber's event is raised and it rereads PlayerPrefs.
    /// </summary>
    public void WatchRewardedAdButtonHandler()
    {
        AudioManager.Instance.PlaySound("Click");
        EventManager.TriggerEvent(ASCString.ShowRewardedAd);
        CloseStorePanelButtonHandler();
    }

    /// <summary>
    /// A new array on every call keeps each entry of TilesNumberRecordList an independent snapshot;
    /// reusing one array would make every entry alias the latest board.
    /// </summary>
    void CopyAlltilesToRecord()
    {
        tilesNumberRecord = new int[6, 6];
        for (int i = 0; i < rows.Count; i++) {
            for (int j = 0; j < columns.Count; j++) {
                tilesNumberRecord[i, j] = allTiles[i, j].Number;
            }
        }
    }

    /// <summary>
    /// Restores the board from before the last move, the second-to-last snapshot, so it needs at
    /// least two entries; cells whose current number is -10 keep it.
    /// </summary>
    void PasteRecordToAlltiles()
    {
        for (int i = 0; i < rows.Count; i++) {
            for (int j = 0; j < columns.Count; j++) {
                if (allTiles[i, j].Number != -10) {
                    allTiles[i, j].Number = TilesNumberRecordList[TilesNumberRecordList.Count - 2][i, j];
                }
            }
        }
    }

    /// <summary>
    /// Takes a pooled object under parent, places and sizes it on the tile, and copies the sprites
    /// and colours of the three images, so the object matches the tile at this moment; later tile
    /// changes show only after UpdateTileObject.
    /// </summary>
    GameObject GenerateTileObject(Tile tile, GameObject parent)
    {
        GameObject go = TileObjectPool.instance.TakeFromPool(parent.transform);

        go.transform.position = tile.transform.position;
        ((RectTransform)go.transform).sizeDelta = ((RectTransform)tile.transform).sizeDelta;

        prefabTileImage = go.GetComponent<Image>();
        prefabMarkedCellImage = go.transform.Find("MarkedCell").GetComponent<Image>();
        prefabStateMark = go.transform.Find("MarkedCell/StateMark").GetComponent<Image>();

        prefabTileImage.sprite = tile.TileImage.sprite;
        prefabTileImage.color = tile.TileImage.color;
        prefabMarkedCellImage.sprite = tile.MarkedCellImage.sprite;
        prefabMarkedCellImage.color = tile.MarkedCellImage.color;
        prefabStateMark.sprite = tile.StateMark.sprite;
        prefabStateMark.color = tile.StateMark.color;

        return go;
    }

    /// <summary>
    /// Re-copies the three sprites and colours from tile[i, j] onto an existing object; used after
    /// moves, merges and eliminations once Numbers have changed.
    /// </summary>
    GameObject UpdateTileObject(GameObject go, Tile[,] tile, int i, int j)
    {
        prefabTileImage = go.GetComponent<Image>();
        prefabMarkedCellImage = go.transform.Find("MarkedCell").GetComponent<Image>();
        prefabStateMark = go.transform.Find("MarkedCell/StateMark").GetComponent<Image>();

        prefabTileImage.sprite = tile[i, j].TileImage.sprite;
        prefabTileImage.color = tile[i, j].TileImage.color;
        prefabMarkedCellImage.sprite = tile[i, j].MarkedCellImage.sprite;
        prefabMarkedCellImage.color = tile[i, j].MarkedCellImage.color;
        prefabStateMark.sprite = tile[i, j].StateMark.sprite;
        prefabStateMark.color = tile[i, j].StateMark.color;

        return go;
    }

    /// <summary>
    /// Returns every movable object to the pool, forcing its animator to Idle first so the object
    /// is reused without a leftover animation state.
    /// </summary>
    void ResetAllMovableTileObjects()
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                if (allMovableTileObjects[i, j] != null) {
                    allMovableTileObjects[i, j].GetComponent<Animator>().Play("Idle");
                    TileObjectPool.instance.BackToPool(allMovableTileObjects[i, j]);
                    allMovableTileObjects[i, j] = null;
                }
            }
        }
    }

    /// <summary>
    /// Creates a fresh object for each movable cell from the current Numbers, with no appear
    /// animation; used by undo.
    /// </summary>
    void GenerateMovableTileObejectFromAllTile()
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                if (TileNumberIsMovable(allTiles, i, j)) {
                    allMovableTileObjects[i, j] = GenerateTileObject(allTiles[i, j], movableTileObjects);
                }
            }
        }
    }

    /// <summary>
    /// Full reset for a level change or a first generation: every non-empty tile is emptied (tag
    /// "0", Number 0, no state mark) and all pooled objects, movable and fixed, are returned.
    /// </summary>
    void ResetTilesAndAllTileObjects()
    {
        for (int i = 0; i < tileListInBoard.Count; i++) {
            if (tileListInBoard[i].Number != 0) {
                tileListInBoard[i].tag = "0";
                tileListInBoard[i].Number = 0;
                tileListInBoard[i].StateMark.sprite = null;
                tileListInBoard[i].StateMark.color = transparent;
            }
        }

        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                if (allMovableTileObjects[i, j] != null) {
                    TileObjectPool.instance.BackToPool(allMovableTileObjects[i, j]);
                    allMovableTileObjects[i, j] = null;
                }
                if (allFixedTileObjects[i, j] != null) {
                    TileObjectPool.instance.BackToPool(allFixedTileObjects[i, j]);
                    allFixedTileObjects[i, j] = null;
                }
            }
        }
    }

    /// <summary>
    /// Same tile reset, but fixed objects stay, matching the restart path in which the generation
    /// coroutine does not recreate them.
    /// </summary>
    void ResetTilesAndMovableTileObjects()
    {
        for (int i = 0; i < tileListInBoard.Count; i++) {
            if (tileListInBoard[i].Number != 0) {
                tileListInBoard[i].tag = "0";
                tileListInBoard[i].Number = 0;
                tileListInBoard[i].StateMark.sprite = null;
                tileListInBoard[i].StateMark.color = transparent;
            }
        }

        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                if (allMovableTileObjects[i, j] != null) {
                    TileObjectPool.instance.BackToPool(allMovableTileObjects[i, j]);
                    allMovableTileObjects[i, j] = null;
                }
            }
        }
    }

    /// <summary>
    /// Prepares and generates a normal level: updates the navigation buttons, per-level keys,
    /// counters and texts, then resets the board, runs the tile coroutine and waits for its counter
    /// to reach 0. Only then is the first snapshot stored and State set to Playing.
    /// </summary>
    IEnumerator GenerateCoroutineWithDestroyAndDelay(Level level, bool IsResetAll, bool IsWaitBeforeGenerate)
    {
        EventManager.TriggerEvent(GameEventString.HideMessage);

        // Read from the static Level.level, the same object every caller passes in.
        currentLevel = Level.level.Id;

        if (level.Id > 1) {
            previousLevelButton.SetActive(true);
        } else {
            previousLevelButton.SetActive(false);
        }

        if (level.Id < 100 && PlayerPrefs.GetInt(string.Format("Level_{0}_Clear", level.Id)) == 1) {
            nextLevelButton.SetActive(true);
        } else {
            nextLevelButton.SetActive(false);
        }

        if (level.Id < 100) {
            nextLevelButtonObjectOnPopUI.SetActive(true);
        } else {
            nextLevelButtonObjectOnPopUI.SetActive(false);
        }

        // Marks the level id as loaded at least once.
        if (PlayerPrefs.GetInt(string.Format("FirstLoadLevel_{0}", level.Id)) == 0) {
            PlayerPrefs.SetInt(string.Format("FirstLoadLevel_{0}", level.Id), 1);
        }

        EventManager.TriggerEvent(ASCString.StartLevel);

        FirstTimeClear = false;
        FirstTimeAchieveGoal = false;

        // Each generation restarts the step count, the track letters and undo.
        StepCounter.Instance.StepCount = 0;
        ChangeButtonColorAndEnabled(undoButtonObject, disableColor, false);

        tracks = null;
        standardRoute = null;
        moveDirection = null;

        LevelTitle.Instance.LevelTitleText[0].text = level.Id.ToString();
        LevelTitle.Instance.LevelTitleText[1].text = string.Format(LeanLocalization.GetTranslationText("LevelTitleText"), level.Id.ToString());
        ChallengeStepCounter.Instance.ChallengeStepCountText[0].text = level.stepCounts.ToString();
        ChallengeStepCounter.Instance.ChallengeStepCountText[1].text = string.Format(LeanLocalization.GetTranslationText("ChallengeSteps"), level.stepCounts.ToString());

        // Reloaded here because the level id may have changed since Start; same key scheme, absent
        // keys read 0.
        mostMatchedChallengeStepsKey = string.Format("level_{0}_MMS", level.Id);
        mostMatchedChallengeSteps = PlayerPrefs.GetInt(mostMatchedChallengeStepsKey);

        mostMatchedChallengePathIndexKey = string.Format("level_{0}_MMCPI", level.Id);
        mostMatchedChallengePathIndex = PlayerPrefs.GetInt(mostMatchedChallengePathIndexKey);

        levelBestStepsKey = string.Format("level_{0}_BS", level.Id);
        BestStepCounter.Instance.BestStepCount = PlayerPrefs.GetInt(levelBestStepsKey);

        levelUnlockHintStepsKey = string.Format("level_{0}_UHS", level.Id);
        UnlockHintStep.Instance.UnlockHintStepCount = PlayerPrefs.GetInt(levelUnlockHintStepsKey);

        // Button colours are left alone while swiping is disabled, because auto-play restarts the
        // level through here and keeps its greyed toolbar until it ends.
        if (!PublicInfo.DisableSwipeTiles) {
            if (UnlockHintStep.Instance.UnlockHintStepCount == 0) {
                ChangeButtonColorAndEnabled(runButtonObject, disableColor, false);
            } else {
                ChangeButtonColorAndEnabled(runButtonObject, enableRunButtonColor, true);
            }

            if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
                ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
            } else {
                ChangeButtonColorAndEnabled(hintNextStepButtonObject, enableHintNextStepButtonColor, true);
            }
        }

        // Until State returns to Playing, the handlers that require Playing or Clear ignore
        // clicks.
        State = GameState.Generating;
        if (IsWaitBeforeGenerate) {
            yield return new WaitForSeconds(waitBeforeGenerate);
        }
        if (IsResetAll) {
            ResetTilesAndAllTileObjects();
        } else {
            ResetTilesAndMovableTileObjects();
        }
        // The counter is set before the coroutine starts; StartCoroutine runs it up to its first
        // wait, and this loop then polls each frame until every cell is processed.
        notGenerateTileCount = allTiles.Length;
        StartCoroutine(GenerateTilesAndTileObjectsCoroutine(allTiles, level, IsResetAll));
        while (notGenerateTileCount > 0) {
            yield return null;
        }
        // The list restarts with the freshly generated board as entry 0, the floor undo cannot go
        // below.
        TilesNumberRecordList.Clear();
        CopyAlltilesToRecord();
        TilesNumberRecordList.Add(tilesNumberRecord);
        State = GameState.Playing;
    }

    /// <summary>
    /// Extra-level twin of the overload above; it differs in the StartExtraLevel event, the
    /// "Extra_Level_01_" key prefix, the limit of 50 and having no first-load flag.
    /// </summary>
    IEnumerator GenerateCoroutineWithDestroyAndDelay(ExtraLevel level, bool IsResetAll, bool IsWaitBeforeGenerate)
    {
        EventManager.TriggerEvent(GameEventString.HideMessage);
        currentLevel = ExtraLevel.level.Id;

        EventManager.TriggerEvent(ASCString.StartExtraLevel);

        if (level.Id > 1) {
            previousLevelButton.SetActive(true);
        } else {
            previousLevelButton.SetActive(false);
        }

        if (level.Id < 50 && PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Clear", level.Id)) == 1) {
            nextLevelButton.SetActive(true);
        } else {
            nextLevelButton.SetActive(false);
        }

        if (level.Id < 50) {
            nextLevelButtonObjectOnPopUI.SetActive(true);
        } else {
            nextLevelButtonObjectOnPopUI.SetActive(false);
        }

        FirstTimeClear = false;
        FirstTimeAchieveGoal = false;

        StepCounter.Instance.StepCount = 0;
        ChangeButtonColorAndEnabled(undoButtonObject, disableColor, false);

        tracks = null;
        standardRoute = null;
        moveDirection = null;

        LevelTitle.Instance.LevelTitleText[0].text = level.Id.ToString();
        LevelTitle.Instance.LevelTitleText[1].text = string.Format(LeanLocalization.GetTranslationText("LevelTitleText"), level.Id.ToString());
        ChallengeStepCounter.Instance.ChallengeStepCountText[0].text = level.stepCounts.ToString();
        ChallengeStepCounter.Instance.ChallengeStepCountText[1].text = string.Format(LeanLocalization.GetTranslationText("ChallengeSteps"), level.stepCounts.ToString());

        mostMatchedChallengeStepsKey = string.Format("Extra_Level_01_{0}_MMS", level.Id);
        mostMatchedChallengeSteps = PlayerPrefs.GetInt(mostMatchedChallengeStepsKey);

        mostMatchedChallengePathIndexKey = string.Format("Extra_Level_01_{0}_MMCPI", level.Id);
        mostMatchedChallengePathIndex = PlayerPrefs.GetInt(mostMatchedChallengePathIndexKey);

        levelBestStepsKey = string.Format("Extra_Level_01_{0}_BS", level.Id);
        BestStepCounter.Instance.BestStepCount = PlayerPrefs.GetInt(levelBestStepsKey);

        levelUnlockHintStepsKey = string.Format("Extra_Level_01_{0}_UHS", level.Id);
        UnlockHintStep.Instance.UnlockHintStepCount = PlayerPrefs.GetInt(levelUnlockHintStepsKey);

        if (!PublicInfo.DisableSwipeTiles) {
            if (UnlockHintStep.Instance.UnlockHintStepCount == 0) {
                ChangeButtonColorAndEnabled(runButtonObject, disableColor, false);
            } else {
                ChangeButtonColorAndEnabled(runButtonObject, enableRunButtonColor, true);
            }

            if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
                ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
            } else {
                ChangeButtonColorAndEnabled(hintNextStepButtonObject, enableHintNextStepButtonColor, true);
            }
        }

        State = GameState.Generating;
        if (IsWaitBeforeGenerate) {
            yield return new WaitForSeconds(waitBeforeGenerate);
        }
        if (IsResetAll) {
            ResetTilesAndAllTileObjects();
        } else {
            ResetTilesAndMovableTileObjects();
        }
        notGenerateTileCount = allTiles.Length;
        StartCoroutine(GenerateTilesAndTileObjectsCoroutine(allTiles, level, IsResetAll));
        while (notGenerateTileCount > 0) {
            yield return null;
        }
        TilesNumberRecordList.Clear();
        CopyAlltilesToRecord();
        TilesNumberRecordList.Add(tilesNumberRecord);
        State = GameState.Playing;
    }

    /// <summary>
    /// Fills the board from the blueprint in a shuffled cell order so tiles pop in at random
    /// places. For each cell it writes the blueprint number, creates and animates a fixed or
    /// movable object where needed, and decrements notGenerateTileCount, which the caller polls.
    /// </summary>
    IEnumerator GenerateTilesAndTileObjectsCoroutine(Tile[,] allTiles, Level level, bool IsResetAll)
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                // Read row by row, so list index i * 6 + j matches tileListInBoard's row-major
                // index.
                numberListInBluePrint.Add(level.BluePrint[i, j]);
            }
        }
        // The shuffled indices decide the order; if the first index is 14, the first cell filled
        // is row 2, column 2.
        GenerateNumberList(0, 36);
        numberList.Shuffle();
        for (int k = 0; k < numberList.Count; k++) {
            int randIndex = numberList[k];
            // The blueprint value is written even when it is 0, so every cell is assigned.
            tileListInBoard[randIndex].Number = numberListInBluePrint[randIndex];
            if (tileListInBoard[randIndex].Number != 0) {
                // Fixed numbers (-5 to -10 and -13) get an object only on a full reset; on restart
                // their existing objects remain, though their Number has still been rewritten.
                if (IsResetAll && ((tileListInBoard[randIndex].Number <= -5 && tileListInBoard[randIndex].Number >= -10) || tileListInBoard[randIndex].Number == -13)) {
                    allFixedTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], fixedTileObjects);
                    allFixedTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
                    // Waits only when the counter is even; the counter also drops for empty cells,
                    // so the pauses follow the shuffled positions rather than every second object.
                    if (notGenerateTileCount % 2 == 0) {
                        yield return new WaitForSeconds(waitBetweenGenerateTile);
                    }
                } else if ((tileListInBoard[randIndex].Number >= -4 && tileListInBoard[randIndex].Number != 0)
                        || (tileListInBoard[randIndex].Number == -11 || tileListInBoard[randIndex].Number == -12)) {
                    // Movable numbers, the same set TileNumberIsMovable accepts, get an object
                    // under movableTileObjects.
                    allMovableTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], movableTileObjects);
                    allMovableTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
                    if (notGenerateTileCount % 2 == 0) {
                        yield return new WaitForSeconds(waitBetweenGenerateTile);
                    }
                }
            }
            // The last cell waits waitAfterGenerate before the decrement that lets the caller
            // continue.
            if (notGenerateTileCount == 1) {
                yield return new WaitForSeconds(waitAfterGenerate);
            }
            notGenerateTileCount--;
        }
    }

    /// <summary>
    /// Extra-level twin of the method above, with the same cell order, object rules and counter
    /// handling.
    /// </summary>
    IEnumerator GenerateTilesAndTileObjectsCoroutine(Tile[,] allTiles, ExtraLevel level, bool IsResetAll)
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                numberListInBluePrint.Add(level.BluePrint[i, j]);
            }
        }
        GenerateNumberList(0, 36);
        numberList.Shuffle();
        for (int k = 0; k < numberList.Count; k++) {
            int randIndex = numberList[k];
            tileListInBoard[randIndex].Number = numberListInBluePrint[randIndex];
            if (tileListInBoard[randIndex].Number != 0) {
                if (IsResetAll && ((tileListInBoard[randIndex].Number <= -5 && tileListInBoard[randIndex].Number >= -10) || tileListInBoard[randIndex].Number == -13)) {
                    allFixedTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], fixedTileObjects);
                    allFixedTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
                    if (notGenerateTileCount % 2 == 0) {
                        yield return new WaitForSeconds(waitBetweenGenerateTile);
                    }
                } else if ((tileListInBoard[randIndex].Number >= -4 && tileListInBoard[randIndex].Number != 0)
                        || (tileListInBoard[randIndex].Number == -11 || tileListInBoard[randIndex].Number == -12)) {
                    allMovableTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], movableTileObjects);
                    allMovableTileObjects[tileListInBoard[randIndex].indRow, tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
                    if (notGenerateTileCount % 2 == 0) {
                        yield return new WaitForSeconds(waitBetweenGenerateTile);
                    }
                }
            }
            if (notGenerateTileCount == 1) {
                yield return new WaitForSeconds(waitAfterGenerate);
            }
            notGenerateTileCount--;
        }
    }

    /// <summary>
    /// Entry point for a swipe or an automatic move: clears moveMade and starts MoveCoroutine,
    /// which sets State to Moving before its first yield.
    /// </summary>
    public void Move(MoveDriection md)
    {
        moveMade = false;
        StartCoroutine(MoveCoroutine(md));
    }

    /// <summary>
    /// Runs one move: the logical pass over every line updates Numbers and fills the cache and end
    /// positions, then move animations run, then merge animations, and only after both does the
    /// cache replace the object grid. Eliminations, a visual refresh and a new snapshot follow when
    /// the board changed; finally the level ends if no movable tile remains.
    /// </summary>
    IEnumerator MoveCoroutine(MoveDriection md)
    {
        State = GameState.Moving;
        // New grids every move, so an end position left from the previous move cannot send an
        // object that stays still this time.
        startPosition = new Transform[6, 6];
        endPosition = new Transform[6, 6];

        for (int n = 0; n < 6; n++) {
            for (int m = 0; m < 6; m++) {
                cacheAllMovableTileObjects[n, m] = null;
            }
        }

        switch (md) {
            case MoveDriection.Up:
                moveDirection = "U";
                MoveComplete = false;
                // Up: each column is processed top to bottom by MakeColumnMoveUp.
                for (int i = 0; i < columns.Count; i++) {
                    MakeColumnMoveUp(columns[i], i);
                }
                // A step, a track letter and the move sound come only when something moved or
                // merged; the undo button is re-enabled unless auto-play has disabled swiping.
                if (moveMade) {
                    StepCounter.Instance.StepCount += 1;
                    tracks += moveDirection;
                    AudioManager.Instance.PlaySound("Move");
                    if (!PublicInfo.DisableSwipeTiles) {
                        ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, true);
                    }
                }
                // One coroutine per cell is started; only cells with an end position raise the
                // counter, and they do so before their first yield, so the loop below cannot see
                // zero too early.
                tileMoveAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        StartCoroutine(TileMoveAnimationCoroutine(i, j));
                    }
                }
                while (tileMoveAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                // Merges are resolved per column only after every object has reached its target,
                // because the merge coroutines look for two objects resting on one spot.
                tileMergeAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    StartCoroutine(MergeAndDestroyObjectAfterMoveUpCoroutine(i));
                }
                while (tileMergeAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                MoveComplete = true;
                break;

            // The other three directions repeat the same stages with their own line pass and merge
            // coroutine: Down walks columns bottom to top, Left and Right walk rows.
            case MoveDriection.Down:
                moveDirection = "D";
                MoveComplete = false;
                for (int i = 0; i < columns.Count; i++) {
                    MakeColumnMoveDown(columns[i], i);
                }
                if (moveMade) {
                    StepCounter.Instance.StepCount += 1;
                    tracks += moveDirection;
                    AudioManager.Instance.PlaySound("Move");
                    if (!PublicInfo.DisableSwipeTiles) {
                        ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, true);
                    }
                }
                tileMoveAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        StartCoroutine(TileMoveAnimationCoroutine(i, j));
                    }
                }
                while (tileMoveAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                tileMergeAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    StartCoroutine(MergeAndDestroyObjectAfterMoveDownCoroutine(i));
                }
                while (tileMergeAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                MoveComplete = true;
                break;

            case MoveDriection.Left:
                moveDirection = "L";
                MoveComplete = false;
                for (int i = 0; i < rows.Count; i++) {
                    MakeRowMoveLeft(rows[i], i);
                }
                if (moveMade) {
                    StepCounter.Instance.StepCount += 1;
                    tracks += moveDirection;
                    AudioManager.Instance.PlaySound("Move");
                    if (!PublicInfo.DisableSwipeTiles) {
                        ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, true);
                    }
                }
                tileMoveAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        StartCoroutine(TileMoveAnimationCoroutine(i, j));
                    }
                }
                while (tileMoveAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                tileMergeAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    StartCoroutine(MergeAndDestroyObjectAfterMoveLeftCoroutine(i));
                }
                while (tileMergeAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                MoveComplete = true;
                break;

            case MoveDriection.Right:
                moveDirection = "R";
                MoveComplete = false;
                for (int i = 0; i < rows.Count; i++) {
                    MakeRowMoveRight(rows[i], i);
                }
                if (moveMade) {
                    StepCounter.Instance.StepCount += 1;
                    tracks += moveDirection;
                    AudioManager.Instance.PlaySound("Move");
                    if (!PublicInfo.DisableSwipeTiles) {
                        ChangeButtonColorAndEnabled(undoButtonObject, enableUndoButtonColor, true);
                    }
                }
                tileMoveAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    for (int j = 0; j < 6; j++) {
                        StartCoroutine(TileMoveAnimationCoroutine(i, j));
                    }
                }
                while (tileMoveAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                tileMergeAnimationCoroutineRunningCount = 0;
                for (int i = 0; i < 6; i++) {
                    StartCoroutine(MergeAndDestroyObjectAfterMoveRightCoroutine(i));
                }
                while (tileMergeAnimationCoroutineRunningCount != 0) {
                    yield return null;
                }
                MoveComplete = true;
                break;
        }

        while (MoveComplete == false) {
            yield return null;
        }

        // Only a changed board swaps in the cached objects, rewrites tags, eliminates and records
        // a snapshot.
        if (moveMade) {
            for (int n = 0; n < rows.Count; n++) {
                for (int m = 0; m < columns.Count; m++) {
                    if (allTiles[n, m].Number != -10) {
                        if (allTiles[n, m].tag == "Stop Point" && allTiles[n, m].Number != -13) {
                            allTiles[n, m].tag = "end of stop";
                        }
                        // Cells numbered -10 keep their current object entry, and their cache slot
                        // is not cleared here.
                        allMovableTileObjects[n, m] = cacheAllMovableTileObjects[n, m];
                        cacheAllMovableTileObjects[n, m] = null;
                    }
                }
            }
            PlayStateMarkAnimationOnOneWayTile();
            // Eliminate zeroes matched tiles at once; the coroutines below then play the
            // elimination on objects whose cells no longer hold a movable number.
            Eliminate();
            // Reset right after Eliminate used it, so the next move starts from false.
            WereTilesMatch = false;
            eliminateAndDestroyObjectCoroutineCount = 0;
            for (int i = 0; i < 6; i++) {
                for (int j = 0; j < 6; j++) {
                    StartCoroutine(EliminateAndDestroyObjectCoroutine(i, j));
                }
            }
            while (eliminateAndDestroyObjectCoroutineCount != 0) {
                yield return null;
            }
            // Every remaining movable object is redrawn from its tile, for example showing 2 where
            // two 1s merged.
            for (int i = 0; i < rows.Count; i++) {
                for (int j = 0; j < columns.Count; j++) {
                    if (TileNumberIsMovable(allTiles, i, j)) {
                        UpdateTileObject(allMovableTileObjects[i, j], allTiles, i, j);
                    }
                }
            }
            CopyAlltilesToRecord();
            TilesNumberRecordList.Add(tilesNumberRecord);
        } else {
            for (int n = 0; n < rows.Count; n++) {
                for (int m = 0; m < columns.Count; m++) {
                    cacheAllMovableTileObjects[n, m] = null;
                }
            }
        }

        // Checked after every move, changed or not: with no movable number left the level finishes
        // and FinishLevelCoroutine later sets Clear, otherwise play resumes.
        if (MovableTileIsZero()) {
            StartCoroutine(FinishLevelCoroutine());
        } else {
            State = GameState.Playing;
        }
    }

    /// <summary>
    /// Movable numbers are all values from -4 upward except 0 (so -4 to -1 and positive values such
    /// as 1 and 2), plus -11 and -12. This overload reads the field allTiles at (i, j).
    /// </summary>
    bool TileNumberIsMovable(Tile[,] tile, int i, int j)
    {
        if ((allTiles[i, j].Number >= -4 && allTiles[i, j].Number != 0) 
            || (allTiles[i, j].Number == -11 || allTiles[i, j].Number == -12)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule applied to position i of one line.
    /// </summary>
    bool TileNumberIsMovable(Tile[] LineOfTiles, int i)
    {
        if ((LineOfTiles[i].Number >= -4 && LineOfTiles[i].Number != 0)
            || (LineOfTiles[i].Number == -11 || LineOfTiles[i].Number == -12)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// False only for the fixed values -5 to -10; 0 and -13 count as not static here.
    /// </summary>
    bool TileNumberIsNotStaticType(Tile[] LineOfTiles, int i)
    {
        if (LineOfTiles[i].Number != -5 && LineOfTiles[i].Number != -6 && LineOfTiles[i].Number != -7
            && LineOfTiles[i].Number != -8 && LineOfTiles[i].Number != -9 && LineOfTiles[i].Number != -10) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A line tile can be pushed in the direction named by oneWay when it is non-empty, its number
    /// is not -5 to -10, and its tag is neither "Static Tile", "Stop Point" nor an arrow other than
    /// oneWay.
    /// </summary>
    bool TileIsMovableAndTagIsItSelfOrOneWay(Tile[] LineOfTiles, int i, string oneWay)
    {
        if (LineOfTiles[i].Number != 0 && TileNumberIsNotStaticType(LineOfTiles, i) && TileTagIsNotStaticTypeExceptOneWay(LineOfTiles, i, oneWay)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// False for "Static Tile" and "Stop Point", otherwise true unless the tag is one of the other
    /// three arrows; an unrecognised oneWay value also gives false.
    /// </summary>
    bool TileTagIsNotStaticTypeExceptOneWay(Tile[] LineOfTiles, int i, string oneWay)
    {
        if (LineOfTiles[i].tag == "Static Tile" || LineOfTiles[i].tag == "Stop Point") {
            return false;
        }
        
        switch (oneWay) {
            case "▲":
                if (LineOfTiles[i].tag != "▼" && LineOfTiles[i].tag != "◄" && LineOfTiles[i].tag != "►") {
                    return true;
                }
                break;
            case "▼":
                if (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "◄" && LineOfTiles[i].tag != "►") {
                    return true;
                }
                break;
            case "◄":
                if (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "▼" && LineOfTiles[i].tag != "►") {
                    return true;
                }
                break;
            case "►":
                if (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "▼" && LineOfTiles[i].tag != "◄") {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Looks only at arrow tags: false when the tile carries an arrow other than oneWay, true
    /// otherwise, including static or stop tags and unrecognised oneWay values.
    /// </summary>
    bool TileTagIfHaveOneWayIsThat(Tile[] LineOfTiles, int i, string oneWay)
    {
        switch (oneWay) {
            case "▲":
                if (LineOfTiles[i].tag == "▼" || LineOfTiles[i].tag == "◄" || LineOfTiles[i].tag == "►") {
                    return false;
                }
                break;
            case "▼":
                if (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "◄" || LineOfTiles[i].tag == "►") {
                    return false;
                }
                break;
            case "◄":
                if (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "▼" || LineOfTiles[i].tag == "►") {
                    return false;
                }
                break;
            case "►":
                if (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "▼" || LineOfTiles[i].tag == "◄") {
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Moves the number and empties the source; whatever the destination held, such as -9 or -13,
    /// is overwritten.
    /// </summary>
    void MoveTileFromTo(Tile[] LineOfTiles, int from, int to)
    {
        LineOfTiles[to].Number = LineOfTiles[from].Number;
        LineOfTiles[from].Number = 0;
    }

    /// <summary>
    /// Doubles the destination and empties the source; it is called only when both hold 1, so the
    /// destination becomes 2.
    /// </summary>
    void MergeTileFromTo(Tile[] LineOfTiles, int from, int to)
    {
        LineOfTiles[to].Number = LineOfTiles[to].Number * 2;
        LineOfTiles[from].Number = 0;
    }

    /// <summary>
    /// Records start and end for the object that began at row i + step + 1; while one tile keeps
    /// sliding through repeated calls, step grows, so the same entry keeps having its end moved up
    /// to the current row i.
    /// </summary>
    void UpdateStartEndPositionOfUpMoveColumn(Tile[] LineOfTiles, int index, int i, int j)
    {
        startPosition[i + j + 1, index] = LineOfTiles[i + j + 1].transform;
        endPosition[i + j + 1, index] = LineOfTiles[i].transform;
    }

    /// <summary>
    /// Row version for left moves: the object began at column i + step + 1 of row index and now
    /// ends at column i.
    /// </summary>
    void UpdateStartEndPositionOfLeftMoveRow(Tile[] LineOfTiles, int index, int i, int j)
    {
        startPosition[index, i + j + 1] = LineOfTiles[i + j + 1].transform;
        endPosition[index, i + j + 1] = LineOfTiles[i].transform;
    }

    /// <summary>
    /// Column version for down moves: the object began at row i - step - 1, above the target row i.
    /// </summary>
    void UpdateStartEndPositionOfDownMoveColumn(Tile[] LineOfTiles, int index, int i, int j)
    {
        startPosition[i - j - 1, index] = LineOfTiles[i - j - 1].transform;
        endPosition[i - j - 1, index] = LineOfTiles[i].transform;
    }

    /// <summary>
    /// Row version for right moves: the object began at column i - step - 1, left of the target
    /// column i.
    /// </summary>
    void UpdateStartEndPositionOfRightMoveRow(Tile[] LineOfTiles, int index, int i, int j)
    {
        startPosition[index, i - j - 1] = LineOfTiles[i - j - 1].transform;
        endPosition[index, i - j - 1] = LineOfTiles[i].transform;
    }

    /// <summary>
    /// A cell can receive a tile when it is empty, holds -9 or -13, or holds this direction's
    /// one-way number (-5 up, -6 down, -7 left, -8 right).
    /// </summary>
    bool TileOrOneWayTileIsReplaceable(Tile[] LineOfTiles, int i, int oneWayNmuber)
    {
        if ((LineOfTiles[i].Number == 0 || LineOfTiles[i].Number == -9 
             || LineOfTiles[i].Number == oneWayNmuber || LineOfTiles[i].Number == -13)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Slides one column toward row 0. For each pair (i, i + 1) it either moves the lower tile into
    /// a free cell above or merges two 1s; after a move it may step i back so the same tile keeps
    /// rising, counting rows travelled in step. Each resulting object is written into the cache at
    /// its final row.
    /// </summary>
    void MakeColumnMoveUp(Tile[] LineOfTiles, int index)
    {
        int step = 0;
        for (int i = 0; i < LineOfTiles.Length - 1; i++) {
            if (TileOrOneWayTileIsReplaceable(LineOfTiles, i, -5) && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i + 1, "▲")) {
                MoveTileFromTo(LineOfTiles, i + 1, i);
                UpdateStartEndPositionOfUpMoveColumn(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                // At row 0 the tile can go no further, so the object that started step rows lower
                // is cached here and step restarts.
                if (i == 0) {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i + step, index];
                    step = 0;
                } else {
                    // Keep sliding when the next cell up can receive the tile, or when both cells
                    // hold 1 so a merge comes next, provided this cell's tag is not static or a
                    // stop and the cell above has no opposing arrow.
                    if (TileOrOneWayTileIsReplaceable(LineOfTiles, i - 1, -5) || (LineOfTiles[i - 1].Number == 1 && LineOfTiles[i].Number == 1)) {
                        if (LineOfTiles[i].tag != "Static Tile" && LineOfTiles[i].tag != "Stop Point" && TileTagIfHaveOneWayIsThat(LineOfTiles, i - 1, "▲")) {
                            // Subtracting 2 (the loop adds 1) re-tests the pair one row higher.
                            // Example: a lone tile at row 3 with rows 0 to 2 empty moves 3→2, 2→1,
                            // 1→0, step reaching 3, endPosition[3] ends on row 0, and the object
                            // from row 3 is cached at row 0.
                            i = i - 2;
                            continue;
                        }
                    }
                    // The slide stops at row i: the object that started step rows below is cached
                    // here and step restarts.
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i + step, index];
                    step = 0;
                }
                continue;
            }
            // Two 1s merge into row i; the lower tile may have slid here already, so step can
            // exceed 0 and the cache takes the object that started step rows below. The object
            // already at row i is left out of the cache; the merge coroutine returns it to the
            // pool.
            if (LineOfTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(LineOfTiles, i, "▲") && LineOfTiles[i + 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i + 1, "▲")) {
                MergeTileFromTo(LineOfTiles, i + 1, i);
                UpdateStartEndPositionOfUpMoveColumn(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (step == 1) {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i, index];
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i + step, index];
                } else {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i + step, index];
                }
                step = 0;
                continue;
            }
            // Movable tiles that stayed keep their object at the same cell; the last cell is never
            // visited as i, so it is handled on the final iteration.
            if (TileNumberIsMovable(LineOfTiles, i)) {
                cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i, index];
            }
            if (i == LineOfTiles.Length - 2) {
                if (TileNumberIsMovable(LineOfTiles, i + 1)) {
                    cacheAllMovableTileObjects[i + 1, index] = allMovableTileObjects[i + 1, index];
                }
            }
        }
    }

    /// <summary>
    /// Left: the same procedure on one row toward column 0, with -7 and "◄" as the accepting
    /// one-way number and arrow, and the cache indexed [index, column].
    /// </summary>
    void MakeRowMoveLeft(Tile[] LineOfTiles, int index)
    {
        int step = 0;
        for (int i = 0; i < LineOfTiles.Length - 1; i++) {
            if (TileOrOneWayTileIsReplaceable(LineOfTiles, i, -7) && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i + 1, "◄")) {
                MoveTileFromTo(LineOfTiles, i + 1, i);
                UpdateStartEndPositionOfLeftMoveRow(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (i == 0) {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i + step];
                    step = 0;
                } else {
                    if (TileOrOneWayTileIsReplaceable(LineOfTiles, i - 1, -7) || (LineOfTiles[i - 1].Number == 1 && LineOfTiles[i].Number == 1)) {
                        if (LineOfTiles[i].tag != "Static Tile" && LineOfTiles[i].tag != "Stop Point" && TileTagIfHaveOneWayIsThat(LineOfTiles, i - 1, "◄")) {
                            i = i - 2;
                            continue;
                        }
                    }
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i + step];
                    step = 0;
                }
                continue;
            }
            if (LineOfTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(LineOfTiles, i, "◄") && LineOfTiles[i + 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i + 1, "◄")) {
                MergeTileFromTo(LineOfTiles, i + 1, i);
                UpdateStartEndPositionOfLeftMoveRow(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (step == 1) {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i];
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i + step];
                } else {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i + step];
                }
                step = 0;
                continue;
            }
            if (TileNumberIsMovable(LineOfTiles, i)) {
                cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i];
            }
            if (i == LineOfTiles.Length - 2) {
                if (TileNumberIsMovable(LineOfTiles, i + 1)) {
                    cacheAllMovableTileObjects[index, i + 1] = allMovableTileObjects[index, i + 1];
                }
            }
        }
    }

    /// <summary>
    /// Down: mirror of MakeColumnMoveUp walking from row 5 toward row 1; adding 2 (the loop
    /// subtracts 1) keeps a tile falling, -6 and "▼" are the accepting pair, and row 0 is cached at
    /// i == 1.
    /// </summary>
    void MakeColumnMoveDown(Tile[] LineOfTiles, int index)
    {
        int step = 0;
        for (int i = LineOfTiles.Length - 1; i > 0; i--) {
            if (TileOrOneWayTileIsReplaceable(LineOfTiles, i, -6) && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i - 1, "▼")) {
                MoveTileFromTo(LineOfTiles, i - 1, i);
                UpdateStartEndPositionOfDownMoveColumn(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (i == LineOfTiles.Length - 1) {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i - step, index];
                    step = 0;
                } else {
                    if (TileOrOneWayTileIsReplaceable(LineOfTiles, i + 1, -6) || (LineOfTiles[i + 1].Number == 1 && LineOfTiles[i].Number == 1)) {
                        if (LineOfTiles[i].tag != "Static Tile" && LineOfTiles[i].tag != "Stop Point" && TileTagIfHaveOneWayIsThat(LineOfTiles, i + 1, "▼")) {
                            i = i + 2;
                            continue;
                        }
                    }
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i - step, index];
                    step = 0;
                }
                continue;
            }
            if (LineOfTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(LineOfTiles, i, "▼") && LineOfTiles[i - 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i - 1, "▼")) {
                MergeTileFromTo(LineOfTiles, i - 1, i);
                UpdateStartEndPositionOfDownMoveColumn(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (step == 1) {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i, index];
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i - step, index];
                } else {
                    cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i - step, index];
                }
                step = 0;
                continue;
            }
            if (TileNumberIsMovable(LineOfTiles, i)) {
                cacheAllMovableTileObjects[i, index] = allMovableTileObjects[i, index];
            }
            if (i == 1) {
                if (TileNumberIsMovable(LineOfTiles, i - 1)) {
                    cacheAllMovableTileObjects[i - 1, index] = allMovableTileObjects[i - 1, index];
                }
            }
        }
    }

    /// <summary>
    /// Mirror of MakeRowMoveLeft: tiles slide toward column 5, and -8 is the accepting one-way
    /// number.
    /// </summary>
    void MakeRowMoveRight(Tile[] LineOfTiles, int index)
    {
        // Walks from column 5 toward column 1; adding 2 (the loop subtracts 1) re-tests the pair
        // one column further right so a tile keeps sliding, and step counts how far the object
        // from column i - step - 1 has travelled.
        int step = 0;
        for (int i = LineOfTiles.Length - 1; i > 0; i--) {
            if (TileOrOneWayTileIsReplaceable(LineOfTiles, i, -8) && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i - 1, "►")) {
                MoveTileFromTo(LineOfTiles, i - 1, i);
                UpdateStartEndPositionOfRightMoveRow(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (i == LineOfTiles.Length - 1) {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i - step];
                    step = 0;
                } else {
                    if (TileOrOneWayTileIsReplaceable(LineOfTiles, i + 1, -8) || (LineOfTiles[i + 1].Number == 1 && LineOfTiles[i].Number == 1)) {
                        if (LineOfTiles[i].tag != "Static Tile" && LineOfTiles[i].tag != "Stop Point" && TileTagIfHaveOneWayIsThat(LineOfTiles, i + 1, "►")) {
                            i = i + 2;
                            continue;
                        }
                    }
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i - step];
                    step = 0;
                }
                continue;
            }
            if (LineOfTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(LineOfTiles, i, "►") && LineOfTiles[i - 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(LineOfTiles, i - 1, "►")) {
                MergeTileFromTo(LineOfTiles, i - 1, i);
                UpdateStartEndPositionOfRightMoveRow(LineOfTiles, index, i, step);
                moveMade = true;
                step++;
                if (step == 1) {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i];
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i - step];
                } else {
                    cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i - step];
                }
                step = 0;
                continue;
            }
            if (TileNumberIsMovable(LineOfTiles, i)) {
                cacheAllMovableTileObjects[index, i] = allMovableTileObjects[index, i];
            }
            if (i == 1) {
                if (TileNumberIsMovable(LineOfTiles, i - 1)) {
                    cacheAllMovableTileObjects[index, i - 1] = allMovableTileObjects[index, i - 1];
                }
            }
        }
    }

    /// <summary>
    /// In one column after an up move, finds object pairs closer than distBetweenStartAndTarget,
    /// meaning two objects ended on one cell. The object with the smaller row index is returned to
    /// the pool, the other plays Merge and is redrawn from the tile holding 2 beneath it, and the
    /// counter stays raised until the Merge state ends.
    /// </summary>
    IEnumerator MergeAndDestroyObjectAfterMoveUpCoroutine(int index)
    {
        for (int i = 0; i < 6; i++) {
            if (allMovableTileObjects[i, index] != null) {
                for (int j = i + 1; j < 6; j++) {
                    if (allMovableTileObjects[i, index] != null && allMovableTileObjects[j, index] != null) {
                        if ((allMovableTileObjects[i, index].transform.position - allMovableTileObjects[j, index].transform.position).magnitude < distBetweenStartAndTarget) {
                            TileObjectPool.instance.BackToPool(allMovableTileObjects[i, index]);
                            allMovableTileObjects[i, index] = null;
                            tileMergeAnimationCoroutineRunningCount++;
                            Animator anim = allMovableTileObjects[j, index].GetComponent<Animator>();
                            anim.Play("Merge");
                            AudioManager.Instance.PlaySound("Merge");
                            // After one frame the surviving object is redrawn from whichever tile
                            // in this column holds 2 at its position.
                            yield return null;
                            for (int k = 0; k < 6; k++) {
                                if (allTiles[k, index].Number == 2) {
                                    if ((allTiles[k, index].transform.position - allMovableTileObjects[j, index].transform.position).magnitude < distBetweenStartAndTarget) {
                                        UpdateTileObject(allMovableTileObjects[j, index], allTiles, k, index);
                                    }
                                }
                            }
                            while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge")) {
                                yield return null;
                            }
                            tileMergeAnimationCoroutineRunningCount--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Down twin: scans from row 5 upward and returns the object with the larger row index to the
    /// pool, keeping the one that arrived from above.
    /// </summary>
    IEnumerator MergeAndDestroyObjectAfterMoveDownCoroutine(int index)
    {
        for (int i = 5; i >= 0; i--) {
            if (allMovableTileObjects[i, index] != null) {
                for (int j = i - 1; j >= 0; j--) {
                    if (allMovableTileObjects[i, index] != null && allMovableTileObjects[j, index] != null) {
                        if ((allMovableTileObjects[i, index].transform.position - allMovableTileObjects[j, index].transform.position).magnitude < distBetweenStartAndTarget) {
                            TileObjectPool.instance.BackToPool(allMovableTileObjects[i, index]);
                            allMovableTileObjects[i, index] = null;
                            tileMergeAnimationCoroutineRunningCount++;
                            Animator anim = allMovableTileObjects[j, index].GetComponent<Animator>();
                            anim.Play("Merge");
                            AudioManager.Instance.PlaySound("Merge");
                            yield return null;
                            for (int k = 0; k < 6; k++) {
                                if (allTiles[k, index].Number == 2) {
                                    if ((allTiles[k, index].transform.position - allMovableTileObjects[j, index].transform.position).magnitude < distBetweenStartAndTarget) {
                                        UpdateTileObject(allMovableTileObjects[j, index], allTiles, k, index);
                                    }
                                }
                            }
                            while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge")) {
                                yield return null;
                            }
                            tileMergeAnimationCoroutineRunningCount--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Left twin over one row: the object with the smaller column index goes back to the pool.
    /// </summary>
    IEnumerator MergeAndDestroyObjectAfterMoveLeftCoroutine(int index)
    {
        for (int i = 0; i < 6; i++) {
            if (allMovableTileObjects[index, i] != null) {
                for (int j = i + 1; j < 6; j++) {
                    if (allMovableTileObjects[index, i] != null && allMovableTileObjects[index, j] != null) {
                        if ((allMovableTileObjects[index, i].transform.position - allMovableTileObjects[index, j].transform.position).magnitude < distBetweenStartAndTarget) {
                            TileObjectPool.instance.BackToPool(allMovableTileObjects[index, i]);
                            allMovableTileObjects[index, i] = null;
                            tileMergeAnimationCoroutineRunningCount++;
                            Animator anim = allMovableTileObjects[index, j].GetComponent<Animator>();
                            anim.Play("Merge");
                            AudioManager.Instance.PlaySound("Merge");
                            yield return null;
                            for (int k = 0; k < 6; k++) {
                                if (allTiles[index, k].Number == 2) {
                                    if ((allTiles[index, k].transform.position - allMovableTileObjects[index, j].transform.position).magnitude < distBetweenStartAndTarget) {
                                        UpdateTileObject(allMovableTileObjects[index, j], allTiles, index, k);
                                    }
                                }
                            }
                            while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge")) {
                                yield return null;
                            }
                            tileMergeAnimationCoroutineRunningCount--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Right twin over one row: the object with the larger column index goes back to the pool.
    /// </summary>
    IEnumerator MergeAndDestroyObjectAfterMoveRightCoroutine(int index)
    {
        for (int i = 5; i >= 0; i--) {
            if (allMovableTileObjects[index, i] != null) {
                for (int j = i - 1; j >= 0; j--) {
                    if (allMovableTileObjects[index, i] != null && allMovableTileObjects[index, j] != null) {
                        if ((allMovableTileObjects[index, i].transform.position - allMovableTileObjects[index, j].transform.position).magnitude < distBetweenStartAndTarget) {
                            TileObjectPool.instance.BackToPool(allMovableTileObjects[index, i]);
                            allMovableTileObjects[index, i] = null;
                            tileMergeAnimationCoroutineRunningCount++;
                            Animator anim = allMovableTileObjects[index, j].GetComponent<Animator>();
                            anim.Play("Merge");
                            AudioManager.Instance.PlaySound("Merge");
                            yield return null;
                            for (int k = 0; k < 6; k++) {
                                if (allTiles[index, k].Number == 2) {
                                    if ((allTiles[index, k].transform.position - allMovableTileObjects[index, j].transform.position).magnitude < distBetweenStartAndTarget) {
                                        UpdateTileObject(allMovableTileObjects[index, j], allTiles, index, k);
                                    }
                                }
                            }
                            while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge")) {
                                yield return null;
                            }
                            tileMergeAnimationCoroutineRunningCount--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares the neighbours of i: true only for 2 at i - 1 and 1 at i + 1.
    /// </summary>
    bool LeftHandIsGreaterThanRightHand(Tile[] LineOfTiles, int i)
    {
        if (LineOfTiles[i - 1].Number == 2 && LineOfTiles[i + 1].Number == 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only for 1 at i - 1 and 2 at i + 1.
    /// </summary>
    bool LeftHandIsLessThanRightHand(Tile[] LineOfTiles, int i)
    {
        if (LineOfTiles[i - 1].Number == 1 && LineOfTiles[i + 1].Number == 2) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when both neighbours are 1 or both are 2.
    /// </summary>
    bool LeftHandIsEqualToRightHand(Tile[] LineOfTiles, int i)
    {
        if ((LineOfTiles[i - 1].Number == 1 && LineOfTiles[i + 1].Number == 1)
            || (LineOfTiles[i - 1].Number == 2 && LineOfTiles[i + 1].Number == 2)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the triple centred on i, which is why i must be between 1 and length - 2.
    /// </summary>
    void AddMatchedTileToList(Tile[] LineOfTiles, int i)
    {
        matchedTiles.Add(LineOfTiles[i - 1]);
        matchedTiles.Add(LineOfTiles[i]);
        matchedTiles.Add(LineOfTiles[i + 1]);
    }

    /// <summary>
    /// In a column the i - 1 neighbour is the row above: -1 matches 1 above and 2 below, -2 matches
    /// 2 above and 1 below, -11 matches equal neighbours. Example: rows 2, 3, 4 holding 1, -1, 2
    /// add all three tiles.
    /// </summary>
    void CheckColTileRelevance(Tile[] LineOfTiles)
    {
        for (int i = 1; i < LineOfTiles.Length - 1; ++i) {
            if (LineOfTiles[i].Number == -1 && LeftHandIsLessThanRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
            if (LineOfTiles[i].Number == -2 && LeftHandIsGreaterThanRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
            if (LineOfTiles[i].Number == -11 && LeftHandIsEqualToRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
        }
    }

    /// <summary>
    /// Rows: -3 matches 1 on the left and 2 on the right, -4 matches 2 left and 1 right, -12
    /// matches equal neighbours.
    /// </summary>
    void CheckRowTileRelevance(Tile[] LineOfTiles)
    {
        for (int i = 1; i < LineOfTiles.Length - 1; ++i) {
            if (LineOfTiles[i].Number == -3 && LeftHandIsLessThanRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
            if (LineOfTiles[i].Number == -4 && LeftHandIsGreaterThanRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
            if (LineOfTiles[i].Number == -12 && LeftHandIsEqualToRightHand(LineOfTiles, i)) {
                AddMatchedTileToList(LineOfTiles, i);
                WereTilesMatch = true;
            }
        }
    }

    /// <summary>
    /// Collects matches from all columns and rows before clearing anything, so one tile can
    /// complete triples in both directions. A tile found twice, such as the shared cell of a row
    /// and a column triple, is kept once, then every matched tile's Number is set to 0 and the list
    /// is emptied.
    /// </summary>
    void Eliminate()
    {
        for (int i = 0; i < rows.Count; i++) {
            CheckColTileRelevance(columns[i]);
            CheckRowTileRelevance(rows[i]);
        }

        if (WereTilesMatch) {
            // State stays Eliminating until MoveCoroutine sets Playing or the finish sets Clear.
            State = GameState.Eliminating;
            AudioManager.Instance.PlaySound("Eliminate");
            for (int i = 0; i < matchedTiles.Count; i++) {
                for (int j = matchedTiles.Count - 1; j > i; j--) {
                    if (matchedTiles[i] == matchedTiles[j]) {
                        matchedTiles.RemoveAt(j);
                    }
                }
            }
            for (int i = matchedTiles.Count - 1; i >= 0; i--) {
                matchedTiles[i].Number = 0;
                matchedTiles.RemoveAt(i);
            }
            return;
        }
    }

    /// <summary>
    /// Moves one object toward its target with a fraction that grows by 0.01 per frame, snapping
    /// once within the threshold. It then finds the tile under the object, within 0.1 units, and
    /// redraws the object from it, so a tile that just became 2 shows as 2.
    /// </summary>
    IEnumerator TileMoveAnimationCoroutine(int i, int j)
    {
        if (endPosition[i, j] != null) {
            float speedCorrectionFactor = 0f;
            tileMoveAnimationCoroutineRunningCount++;
            while ((allMovableTileObjects[i, j].transform.position - endPosition[i, j].position).magnitude > distBetweenStartAndTarget) {
                float deltaDistance = (allMovableTileObjects[i, j].transform.position - endPosition[i, j].position).magnitude;
                allMovableTileObjects[i, j].transform.position = Vector2.Lerp(allMovableTileObjects[i, j].transform.position, endPosition[i, j].position, moveFraction + speedCorrectionFactor);
                speedCorrectionFactor += 0.01f;
                if (deltaDistance < distBetweenStartAndTarget) {
                    allMovableTileObjects[i, j].transform.position = endPosition[i, j].position;
                } else {
                    yield return null;
                }
            }
            allMovableTileObjects[i, j].transform.position = endPosition[i, j].position;
            for (int m = 0; m < 6; m++) {
                for (int n = 0; n < 6; n++) {
                    if ((allTiles[m, n].transform.position - allMovableTileObjects[i, j].transform.position).magnitude < 0.1f) {
                        UpdateTileObject(allMovableTileObjects[i, j], allTiles, m, n);
                    }
                }
            }
            tileMoveAnimationCoroutineRunningCount--;
        }
    }

    /// <summary>
    /// Plays the elimination on an object whose cell now holds 0 or a fixed number from -5 to -9 or
    /// -13, then pools it. The delay is |i - j| * 2 / 20 seconds, so cells on the main diagonal go
    /// first and cell (0, 5) waits 0.5 s.
    /// </summary>
    IEnumerator EliminateAndDestroyObjectCoroutine(int i, int j)
    {
        if (allMovableTileObjects[i, j] != null) {
            if (allTiles[i, j].Number == 0 || ((allTiles[i, j].Number <= -5 && allTiles[i, j].Number >= -9) 
               || allTiles[i, j].Number == -13)) {
                eliminateAndDestroyObjectCoroutineCount++;
                Animator anim = allMovableTileObjects[i, j].GetComponent<Animator>();
                yield return new WaitForSeconds(System.Math.Abs(i - j) * 2 / 20f);
                anim.Play("Eliminate");
                // The object is pooled only after its animator reaches the Empty state.
                while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Empty")) {
                    yield return null;
                }
                anim.Play("Idle");
                TileObjectPool.instance.BackToPool(allMovableTileObjects[i, j]);
                allMovableTileObjects[i, j] = null;
                eliminateAndDestroyObjectCoroutineCount--;
            }
        }
    }

    /// <summary>
    /// For each tile tagged with an arrow whose number is not that arrow's fixed one-way number,
    /// plays the matching arrow animation on the movable object at that cell, so an object is
    /// expected there.
    /// </summary>
    void PlayStateMarkAnimationOnOneWayTile()
    {
        for (int i = 0; i < 6; i++) {
            for (int j = 0; j < 6; j++) {
                switch (allTiles[i, j].tag) {
                    case "▲":
                        if (allTiles[i, j].Number != -5) {
                            allMovableTileObjects[i, j].GetComponent<Animator>().Play("OneWayUp");
                        }
                        break;
                    case "▼":
                        if (allTiles[i, j].Number != -6) {
                            allMovableTileObjects[i, j].GetComponent<Animator>().Play("OneWayDown");
                        }
                        break;
                    case "◄":
                        if (allTiles[i, j].Number != -7) {
                            allMovableTileObjects[i, j].GetComponent<Animator>().Play("OneWayLeft");
                        }
                        break;
                    case "►":
                        if (allTiles[i, j].Number != -8) {
                            allMovableTileObjects[i, j].GetComponent<Animator>().Play("OneWayRight");
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Counts cells with a movable number; MovableTileCount keeps the last count.
    /// </summary>
    bool MovableTileIsZero()
    {
        MovableTileCount = 0;
        for (int i = 0; i < rows.Count; i++) {
            for (int j = 0; j < columns.Count; j++) {
                if (TileNumberIsMovable(allTiles, i, j)) {
                    MovableTileCount++;
                }
            }
        }
        if (MovableTileCount == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Records a finished level, then shows the clear panel. Best steps are saved when lower than
    /// the stored value or when none is stored (0); tracks are analysed for hint steps; first clear
    /// and first goal flags are set and saved; progress moves on when this was the newest level.
    /// </summary>
    IEnumerator FinishLevelCoroutine()
    {
        if (StepCounter.Instance.StepCount < PlayerPrefs.GetInt(levelBestStepsKey) || PlayerPrefs.GetInt(levelBestStepsKey) == 0) {
            BestStepCounter.Instance.BestStepCount = StepCounter.Instance.StepCount;
            PlayerPrefs.SetInt(levelBestStepsKey, StepCounter.Instance.StepCount);
        }

        if (PublicInfo.IsNormalLevel) {
            AnalyzePlayerTracks(Level.level);
            EventManager.TriggerEvent(ASCString.FinishLevel);

            if (PlayerPrefs.GetInt(string.Format("Level_{0}_Clear", Level.level.Id)) == 0) {
                FirstTimeClear = true;
                PlayerPrefs.SetInt(string.Format("Level_{0}_Clear", Level.level.Id), 1);
            } else {
                FirstTimeClear = false;
            }

            if (PlayerPrefs.GetInt(string.Format("Level_{0}_Goal", Level.level.Id)) == 0) {
                if (StepCounter.Instance.StepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
                    FirstTimeAchieveGoal = true;
                    PlayerPrefs.SetInt(string.Format("Level_{0}_Goal", Level.level.Id), 1);
                }
            } else {
                FirstTimeAchieveGoal = false;
            }

            // Progress moves to id + 1 only when the saved progress equals this id (default 1) and
            // is below 100, so replaying an older level leaves it alone.
            if (PlayerPrefs.GetInt("CurrentProgressLevel", 1) == Level.level.Id && PlayerPrefs.GetInt("CurrentProgressLevel") < 100) {
                PlayerPrefs.SetInt("CurrentProgressLevel", Level.level.Id + 1);
            }
        } else {
            AnalyzePlayerTracks(ExtraLevel.level);
            EventManager.TriggerEvent(ASCString.FinishExtraLevel);

            if (PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Clear", ExtraLevel.level.Id)) == 0) {
                FirstTimeClear = true;
                PlayerPrefs.SetInt(string.Format("Extra_Level_01_{0}_Clear", ExtraLevel.level.Id), 1);
            } else {
                FirstTimeClear = false;
            }

            if (PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Goal", ExtraLevel.level.Id)) == 0) {
                if (StepCounter.Instance.StepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
                    FirstTimeAchieveGoal = true;
                    PlayerPrefs.SetInt(string.Format("Extra_Level_01_{0}_Goal", ExtraLevel.level.Id), 1);
                }
            } else {
                FirstTimeAchieveGoal = false;
            }

            if (PlayerPrefs.GetInt("CurrentProgressExtraLevel_01", 1) == ExtraLevel.level.Id && PlayerPrefs.GetInt("CurrentProgressExtraLevel_01") < 50) {
                PlayerPrefs.SetInt("CurrentProgressExtraLevel_01", ExtraLevel.level.Id + 1);
            }
        }

        // Buttons are refreshed here because AnalyzePlayerTracks may have just raised the unlocked
        // hint step count.
        if (UnlockHintStep.Instance.UnlockHintStepCount == 0) {
            ChangeButtonColorAndEnabled(runButtonObject, disableColor, false);
        } else {
            ChangeButtonColorAndEnabled(runButtonObject, enableRunButtonColor, true);
        }

        if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
        } else {
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, enableHintNextStepButtonColor, true);
        }

        // After the delay State becomes Clear, from which restart, undo and level navigation are
        // accepted again.
        yield return new WaitForSeconds(waitBeforePopUpClearPanel);
        State = GameState.Clear;
        AudioManager.Instance.PlaySound("Clear");

        if (PublicInfo.IsNormalLevel) {
            if (Level.level.Id < 100) {
                nextLevelButton.SetActive(true);
                ChangeButtonColorAndEnabled(nextLevelButtonObjectOnPopUI, enableNextLevelButtonOnPopUI_Color, true);
            } else {
                ChangeButtonColorAndEnabled(nextLevelButtonObjectOnPopUI, disableColor, false);
            }
        } else {
            if (ExtraLevel.level.Id < 50) {
                nextLevelButton.SetActive(true);
                ChangeButtonColorAndEnabled(nextLevelButtonObjectOnPopUI, enableNextLevelButtonOnPopUI_Color, true);
            } else {
                ChangeButtonColorAndEnabled(nextLevelButtonObjectOnPopUI, disableColor, false);
            }
        }

        // Pop-up buttons stay inert until ShowClearPanelCoroutine completes; the blur and the
        // panel coroutines run side by side.
        EnablePopUpUI_Button(false);

        StartCoroutine(BlurCanvasCoroutine());
        StartCoroutine(ShowClearPanelCoroutine());
    }

    /// <summary>
    /// For each stored path, counts the leading moves of tracks that equal it, stopping at the
    /// first difference or at stepCounts letters. Example with stepCounts 4: tracks "UDLR" against
    /// "UDRR" and "UDLL" gives 2 and 3. If the best count exceeds the unlocked steps, it becomes
    /// the new unlocked count and the first path reaching it becomes the hint path.
    /// </summary>
    void AnalyzePlayerTracks(Level level)
    {
        int[] correctTracksWithStandard = new int[level.stepPath.Length];

        for (int i = 0; i < level.stepPath.Length; i++) {
            for (int j = 0; j < level.stepCounts; j++) {
                if (object.Equals(tracks[j], level.stepPath[i][j])) {
                    correctTracksWithStandard[i]++;
                } else {
                    break;
                }
            }
        }

        UpdateUnlockHintStepCount = false;
        if (correctTracksWithStandard.Max() > UnlockHintStep.Instance.UnlockHintStepCount) {
            mostMatchedChallengeSteps = correctTracksWithStandard.Max();
            PlayerPrefs.SetInt(mostMatchedChallengeStepsKey, mostMatchedChallengeSteps);
            mostMatchedChallengePathIndex = System.Array.IndexOf(correctTracksWithStandard, mostMatchedChallengeSteps);
            PlayerPrefs.SetInt(mostMatchedChallengePathIndexKey, mostMatchedChallengePathIndex);

            UnlockHintStep.Instance.UnlockHintStepCount = correctTracksWithStandard.Max();
            PlayerPrefs.SetInt(levelUnlockHintStepsKey, UnlockHintStep.Instance.UnlockHintStepCount);
            UpdateUnlockHintStepCount = true;
        }
    }

    /// <summary>
    /// Extra-level twin of the analysis above, writing to the keys set up for the current extra
    /// level.
    /// </summary>
    void AnalyzePlayerTracks(ExtraLevel level)
    {
        int[] correctTracksWithStandard = new int[level.stepPath.Length];

        for (int i = 0; i < level.stepPath.Length; i++) {
            for (int j = 0; j < level.stepCounts; j++) {
                if (object.Equals(tracks[j], level.stepPath[i][j])) {
                    correctTracksWithStandard[i]++;
                } else {
                    break;
                }
            }
        }

        UpdateUnlockHintStepCount = false;
        if (correctTracksWithStandard.Max() > UnlockHintStep.Instance.UnlockHintStepCount) {
            mostMatchedChallengeSteps = correctTracksWithStandard.Max();
            PlayerPrefs.SetInt(mostMatchedChallengeStepsKey, mostMatchedChallengeSteps);
            mostMatchedChallengePathIndex = System.Array.IndexOf(correctTracksWithStandard, mostMatchedChallengeSteps);
            PlayerPrefs.SetInt(mostMatchedChallengePathIndexKey, mostMatchedChallengePathIndex);

            UnlockHintStep.Instance.UnlockHintStepCount = correctTracksWithStandard.Max();
            PlayerPrefs.SetInt(levelUnlockHintStepsKey, UnlockHintStep.Instance.UnlockHintStepCount);
            UpdateUnlockHintStepCount = true;
        }
    }

    /// <summary>
    /// Turns one path letter into a Move call; any other character does nothing.
    /// </summary>
    void GoMoveDriection(char moveDirection)
    {
        switch (moveDirection) {
            case 'U':
                this.Move(MoveDriection.Up);
                break;
            case 'D':
                this.Move(MoveDriection.Down);
                break;
            case 'L':
                this.Move(MoveDriection.Left);
                break;
            case 'R':
                this.Move(MoveDriection.Right);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Auto-play: greys the toolbar and blocks swipes, restarts if asked, then plays letters start
    /// to start + steps - 1 of the hint path, waiting for Playing and then intervalTimeInAutoPlay
    /// before each. Example: start 0 and steps 3 play letters 0, 1 and 2.
    /// </summary>
    IEnumerator RunUnlockedStepsCoroutine(bool restart, int start, int steps)
    {
        ChangeButtonGroupEnabled(false);
        PublicInfo.DisableSwipeTiles = true;

        // RestartButtonHandler leaves State at Generating when it returns, so the first wait below
        // holds until the new board is ready.
        if (restart) {
            RestartButtonHandler();
        }

        // Each Move sets State to Moving at once, so the next iteration waits for the previous
        // move, including its eliminations, to finish.
        for (int i = start; i < start + steps; i++) {
            while (State != GameState.Playing) {
                yield return null;
            }
            yield return new WaitForSeconds(intervalTimeInAutoPlay);

            if (PublicInfo.IsNormalLevel) {
                GoMoveDriection(Level.level.stepPath[mostMatchedChallengePathIndex][i]);
            } else {
                GoMoveDriection(ExtraLevel.level.stepPath[mostMatchedChallengePathIndex][i]);
            }
        }

        // Clear also ends the wait, because the last automatic move may finish the level.
        while (State != GameState.Playing && State != GameState.Clear) {
            yield return null;
        }

        PublicInfo.DisableSwipeTiles = false;
        ChangeButtonGroupEnabled(true);

        if (UnlockHintStep.Instance.UnlockHintStepCount == ChallengeStepCounter.Instance.ChallengeStepCount) {
            ChangeButtonColorAndEnabled(hintNextStepButtonObject, disableColor, false);
        }
    }

    /// <summary>
    /// Re-reads the saved hint points into the static counter and both texts; it runs when the
    /// UpdatePlayerHintNumber event is raised through EventManager.
    /// </summary>
    void UpdatePlayerHintNumber()
    {
        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");
        playerHintPointsText.text = string.Format(LeanLocalization.GetTranslationText("PlayerHintPointsText"), 
                                                  PlayerPrefs.GetInt("PlayerHintPoints").ToString());
        hintPointsNumberText.text = PlayerPrefs.GetInt("PlayerHintPoints").ToString();
        print("Player hints: " + PlayerHintPoints.PlayerHintPointsNumber);
    }
}
