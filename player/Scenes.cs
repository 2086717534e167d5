// The player's scene builders: what the engine's scene files would hold. Each builder creates the
// objects that the scene's scripts find by name, with the components they ask for and the inspector
// values they read, and wires every button and toggle to the handler it serves.
using System;
using System.Linq;
using Lean.Localization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Builds each scene as plain objects; Program.Tap, Program.Show and the game scripts find them by
/// name, so every name and parent here is part of what the scripts and commands rely on.
/// </summary>
public static class Scenes
{
    /// <summary>Board cells are this far apart; the game's tile objects snap within 1 of a target.</summary>
    const float CellSpacing = 100f;

    /// <summary>Where a swipe starts: the middle of the board's touch area (MainField, 1080 by 1080 from the origin).</summary>
    public static readonly Vector2 SwipeStart = new Vector2(540, 540);

    /// <summary>
    /// Cover turns each name into a Sound whose clip carries the same name; only Theme loops.
    /// </summary>
    static readonly string[] soundNames = { "Achieve1", "Achieve2", "AllComplete", "Clear", "Click", "Eliminate", "Merge", "Move", "Theme", "Unlock" };

    /// <summary>
    /// Program.Start calls this before Runtime.LoadScene("Cover"), so every scene a button can load
    /// must be registered here under exactly the name the loader passes.
    /// </summary>
    public static void Register()
    {
        Runtime.RegisterScene("Cover", Cover);
        Runtime.RegisterScene("LevelList", LevelList);
        Runtime.RegisterScene("ExtraLevel_01_List", ExtraLevelList);
        Runtime.RegisterScene("Main", MainScene);
        Runtime.RegisterScene("Tutorial", Tutorial);
    }

    /// <summary>
    /// Parents with worldPositionStays false, so the child keeps its local position. A null parent
    /// leaves the object at the scene root. Components are added in the order given.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Closes the generic AddComponent&lt;T&gt; over the runtime type and invokes it, so Make can
    /// take its components as a params Type[] array.
    /// </summary>
    static Component AddComponent(this GameObject go, Type t)
    {
        return (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
    }

    /// <summary>
    /// With a phrase, a LeanLocalizedText carrying that PhraseName is added next to the Text.
    /// Without one, the text stays whatever the caller or a script sets.
    /// </summary>
    static Text MakeText(string name, Transform parent, string phrase = null)
    {
        Text text = Make(name, parent).AddComponent<Text>();
        if (phrase != null) text.gameObject.AddComponent<LeanLocalizedText>().PhraseName = phrase;
        return text;
    }

    /// <summary>
    /// The Image is added before the Button. Listeners are added in argument order, so
    /// ExtraLevel01Button runs CheckExtraLevel01License before LoadExtraLevel_01_ListScene. With no
    /// actions, the button starts with no listener and MakeList adds its own.
    /// </summary>
    static Button MakeButton(string name, Transform parent, params UnityAction[] onClick)
    {
        GameObject go = Make(name, parent, typeof(Image));
        Button button = go.AddComponent<Button>();
        foreach (UnityAction call in onClick) button.onClick.AddListener(call);
        return button;
    }

    /// <summary>A panel that the scene shows only when asked: its animator rests out of sight.</summary>
    static GameObject MakeHiddenPanel(string name, Transform parent)
    {
        // Program.Visible treats an object as unseen while any animator from it up to its root
        // reports OutIdle, so nothing under this panel shows in Show or can be tapped until a
        // script plays another state.
        GameObject go = Make(name, parent, typeof(Animator));
        go.GetComponent<Animator>().Play("OutIdle");
        return go;
    }

    /// <summary>
    /// Each canvas is a root object. Program.Reachable finds a control's nearest Canvas and looks
    /// for an AirWallPanel directly under it, so a wall on one canvas never blocks another.
    /// </summary>
    static Transform MakeCanvas(string name)
    {
        GameObject go = Make(name, null, typeof(Canvas), typeof(CanvasScaler));
        go.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        return go.transform;
    }

    /// <summary>
    /// Places the tile at (col*100, -row*100), so rows grow downward: row 2, col 3 lands at (300,
    /// -200, 0). The MarkedCell and StateMark children are built first, so they exist by the time
    /// Tile is attached.
    /// </summary>
    static Tile MakeTile(string name, Transform parent, int row, int col)
    {
        GameObject go = Make(name, parent, typeof(Image));
        go.transform.position = new Vector3(col * CellSpacing, -row * CellSpacing, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(90, 90);
        Transform marked = Make("MarkedCell", go.transform, typeof(Image)).transform;
        Make("StateMark", marked, typeof(Image));
        Tile tile = go.AddComponent<Tile>();
        tile.indRow = row;
        tile.indCol = col;
        return tile;
    }

    /// <summary>TileStyleHolder with 15 styles, blank sprites and distinct colours; the tile object pool.</summary>
    static void MakeTileStylesAndPool(GameObject controller)
    {
        // Number runs 1, 2 for i = 0 and 1, then -(i-1): i = 2 gives -1 and i = 14 gives -13. The
        // red channel of TileColor, i*16, reaches 224 at most, so it fits in a byte.
        controller.AddComponent<TileStyleHolder>().TileStyles = Enumerable.Range(0, 15).Select(i => new TileStyle {
            Number = i < 2 ? i + 1 : -(i - 1),
            Mark = "style" + i,
            TileImageSprite = new Sprite { name = "Tile" + i },
            TileColor = new Color32((byte)(i * 16), 100, 200, 255),
            MarkedCellImageSprite = new Sprite { name = "Mark" + i },
            MarkedCellColor = new Color32(200, (byte)(i * 16), 100, 255),
        }).ToArray();
        // The prefab has the same MarkedCell/StateMark shape as a board tile, with an Animator
        // added.
        GameObject prefab = Make("TileObject", null, typeof(Image), typeof(Animator));
        Transform marked = Make("MarkedCell", prefab.transform, typeof(Image)).transform;
        Make("StateMark", marked, typeof(Image));
        Runtime.MakeAsset(prefab);
        // The pool sits at the scene root and is handed the prefab that Runtime.MakeAsset has just
        // received.
        Make("TileObjectPool", null).AddComponent<TileObjectPool>().prefab = prefab;
    }

    /// <summary>MainField (the touch area) with the Board of 36 tiles and the tile object layers.</summary>
    static void MakeBoard(Transform panel)
    {
        // With the pivot at (0,0) and a size of 1080 by 1080, the centre of the area is (540,
        // 540), which is SwipeStart.
        GameObject mainField = Make("MainField", panel, typeof(Animator));
        var area = (RectTransform)mainField.transform;
        area.pivot = new Vector2(0, 0);
        area.sizeDelta = new Vector2(1080, 1080);
        GameObject board = Make("Board", mainField.transform, typeof(CanvasGroup));
        // Builds 6 by 6 = 36 tiles named Tile_row_col, so the bottom-right one is Tile_5_5 at
        // (500, -500).
        for (int row = 0; row < 6; row++)
            for (int col = 0; col < 6; col++)
                MakeTile(string.Format("Tile_{0}_{1}", row, col), board.transform, row, col);
        // Both layers are created after the tiles, so they come last among Board's children.
        Make("FixedTileObjects", board.transform);
        Make("MovableTileObjects", board.transform);
    }

    /// <summary>
    /// The blur camera is named MainCamera. Tutorial is the only builder that does not make one.
    /// </summary>
    static void MakeBlurCamera() { Make("MainCamera", null, typeof(BlurOptimized)); }

    // ---------------------------------------------------------------- Cover

    static void Cover()
    {
        // The objects that last across scenes; the game destroys the copies made by later visits.
        AudioManager audio = Make("AudioManager", null).AddComponent<AudioManager>();
        // Every sound uses pitch 1 and volume 1.
        audio.sounds = soundNames.Select(n => new Sound { name = n, clip = new AudioClip { name = n }, pitch = 1f, volume = 1f, loop = n == "Theme" }).ToArray();
        // ReceivePanel and its text are built before HintManager is attached, so they already
        // exist under it.
        GameObject hints = Make("HintManager", null);
        Transform receivePanel = Make("ReceivePanel", hints.transform, typeof(Animator)).transform;
        MakeText("ReceiveMessageText", receivePanel);
        hints.AddComponent<HintManager>();
        // The countdown is set to 60 seconds.
        Make("AutoGenerateHintManager", null).AddComponent<AutoGenerateHintManager>().countdownSeconds = 60f;

        MakeBlurCamera();
        // The panel buttons below bind to this one object's CoverManager and LoadOnClick
        // instances.
        GameObject controller = Make("GameController", null);
        CoverManager cover = controller.AddComponent<CoverManager>();
        cover.waitBeforeSwipeTitleIn = 0.5f;
        cover.waitBeforeGenerateTile = 0.3f;
        cover.waitBetweenGenerateTile = 0.1f;
        cover.waitAfterGenerateTile = 0.3f;
        cover.moveFraction = 0.2f;
        cover.distBetweenStartAndTarget = 1f;
        cover.intervalTimeInAutoPlay = 0.3f;
        cover.waitAfterElimination = 0.5f;
        cover.waitForUpdateHintPoint = 0.5f;
        LoadOnClick load = controller.AddComponent<LoadOnClick>();
        SoundButtonSprite soundSprites = controller.AddComponent<SoundButtonSprite>();
        soundSprites.unmuteSprite = new Sprite { name = "Unmute" };
        soundSprites.muteSprite = new Sprite { name = "Mute" };
        MakeTileStylesAndPool(controller);

        Transform canvas = MakeCanvas("Canvas");
        Transform panel = Make("Panel", canvas, typeof(Animator)).transform;
        // These texts each carry their own Animator on the same object.
        MakeText("TitleText", panel).gameObject.AddComponent<Animator>();
        MakeText("HealthAdviceText", panel).gameObject.AddComponent<Animator>();
        MakeText("ClearChallengeTotalRatioText", panel).gameObject.AddComponent<Animator>();
        MakeText("ClearChallengeTotalRatioOfExtraLevel_01_Text", panel).gameObject.AddComponent<Animator>();
        MakeText("CurrentProgressLevelText", panel);
        // A one-row demo board: Tile_0 to Tile_5, all in row 0 at x = 0 to 500, with the same two
        // object layers as MakeBoard's Board.
        Transform row = Make("DemoRow", panel).transform;
        for (int col = 0; col < 6; col++) MakeTile("Tile_" + col, row, 0, col);
        Make("FixedTileObjects", row);
        Make("MovableTileObjects", row);

        Transform main = Make("MainPanel", panel, typeof(Animator)).transform;
        MakeButton("PlayButton", main, load.LoadCurrentLevelScene);
        MakeButton("LevelListButton", main, load.LoadLevelListScene);
        MakeButton("TutorialButton", main, load.LoadTutorialScene);
        MakeButton("LanguageButton", main, cover.SwicthToLanguagePanelButtonHandler);
        MakeButton("WallColorButton", main, cover.SwitchToWallColorPanelButtonHandler);
        MakeButton("CreditsButton", main, cover.SwitchToCreditsPanelButtonHandler);
        MakeButton("ExtraLevelsButton", main, cover.SwitchToExtraLevelsPanelButtonHandler);
        MakeButton("SoundButton", main, cover.SwitchAudioListenerButtonHandler);
        MakeButton("StoreButton", main, cover.PopUpStorePanelButtonHandler);
        MakeButton("FacebookButton", main, cover.OpenFacebookPageButtonHandler);
        MakeButton("RateButton", main, cover.RateButtonHandler);
        MakeButton("GiftHintsButton", main, cover.GetGiftHintsButtonHandler);

        Transform language = Make("LanguagePanel", panel, typeof(Animator)).transform;
        LanguageManager languages = language.gameObject.AddComponent<LanguageManager>();
        ToggleGroup languageGroup = language.gameObject.AddComponent<ToggleGroup>();
        // Both toggles share one ToggleGroup, so only one stays on. Program.Tap sets isOn to true,
        // and the listener calls SelectLanguage with the toggle's own object name only on a change
        // to on. Each Select call captures its own name.
        languages.languageToggle = new[] { "English", "Simplified Chinese" }.Select(name => {
            Toggle toggle = Make(name, language).AddComponent<Toggle>();
            toggle.group = languageGroup;
            toggle.onValueChanged.AddListener(on => { if (on) languages.SelectLanguage(name); });
            return toggle;
        }).ToArray();
        MakeButton("LanguageBackButton", language, cover.SwitchLanguageToMainPanelButtonHandler);

        Transform wallColor = Make("WallColorPanel", panel, typeof(Animator)).transform;
        wallColor.gameObject.AddComponent<ColorToggleManager>();
        ToggleGroup colorGroup = wallColor.gameObject.AddComponent<ToggleGroup>();
        // Nine toggles, Color0 to Color8. colorId equals the index, and the red channel i*25 runs
        // from 0 to 200. Turning a toggle on calls OnToggle on its selector.
        for (int i = 0; i < 9; i++) {
            GameObject go = Make("Color" + i, wallColor, typeof(Image));
            go.GetComponent<Image>().color = new Color32((byte)(i * 25), 80, 160, 255);
            Make("SecondColor", go.transform, typeof(Image)).GetComponent<Image>().color = new Color32((byte)(i * 25), 120, 200, 255);
            ColorSelector selector = go.AddComponent<ColorSelector>();
            selector.colorId = i;
            Toggle toggle = go.AddComponent<Toggle>();
            toggle.group = colorGroup;
            toggle.onValueChanged.AddListener(on => { if (on) selector.OnToggle(); });
        }
        MakeButton("WallColorBackButton", wallColor, cover.SwitchWallColorToMainPanelButtonHandler);

        Transform credits = Make("CreditsPanel", panel, typeof(Animator)).transform;
        MakeButton("CreditsBackButton", credits, cover.SwitchCreditsToMainPanelButtonHandler);

        Transform extra = Make("ExtraLevelsPanel", panel, typeof(Animator)).transform;
        MakeButton("ExtraLevel01Button", extra, cover.CheckExtraLevel01License, load.LoadExtraLevel_01_ListScene);
        MakeButton("ExtraLevelsBackButton", extra, cover.SwitchExtraLevelsToMainPanelButtonHandler);

        // The wall is built last under Canvas. While it is active, Program.Reachable refuses every
        // control on this canvas except those under the wall itself. PopCanvas controls are
        // unaffected.
        Make("AirWallPanel", canvas, typeof(Image));

        // Pop-ups sit on their own canvas, so Canvas's AirWallPanel does not block their close
        // buttons.
        Transform pop = MakeCanvas("PopCanvas");
        Transform store = MakeHiddenPanel("StorePanel", pop).transform;
        MakeText("PlayerHintPointsText", store);
        MakeText("PriceOf20HintPointsText", store);
        MakeText("PriceOf50HintPointsText", store);
        MakeText("PriceOf100HintPointsText", store);
        MakeButton("StoreCloseButton", store, cover.CloseStorePanelButtonHandler);
        Transform purchase = MakeHiddenPanel("PurchaseExtraLevel_01_Panel", pop).transform;
        MakeButton("PurchaseCloseButton", purchase, cover.ClosePurchaseExtraLevel_01_PanelButtonHandler);
        Transform unlocked = MakeHiddenPanel("ExtraLevel01UnlockedPanel", pop).transform;
        MakeButton("UnlockedCloseButton", unlocked, cover.CloseExtraLevel_01_UnlockedPanelButtonHandler);
    }

    // ---------------------------------------------------------------- level lists

    /// <summary>The list screen that LevelList and ExtraLevel_01_List share: count buttons labelled 1..count.</summary>
    static LoadOnClick MakeList(string buttonPrefix, int count, Func<LoadOnClick, Action<Button>> loadLevel, out Transform pop)
    {
        MakeBlurCamera();
        GameObject controller = Make("GameController", null);
        LoadOnClick load = controller.AddComponent<LoadOnClick>();
        Transform canvas = MakeCanvas("Canvas");
        Transform panel = Make("Panel", canvas, typeof(Animator)).transform;
        Transform scroll = Make("LevelScroll", panel, typeof(ScrollRect)).transform;
        for (int i = 1; i <= count; i++) {
            Button button = MakeButton(buttonPrefix + i, scroll);
            // button is declared inside the loop, so each listener captures its own button.
            button.onClick.AddListener(() => loadLevel(load)(button));
            Make("ClearMark", button.transform, typeof(Image));
            Make("GoalMark", button.transform, typeof(Image));
            MakeText("Text", button.transform).text = i.ToString();
            // LevelButton is added last, after its ClearMark, GoalMark and Text children exist.
            button.gameObject.AddComponent<LevelButton>();
        }
        // BackButton starts under Panel. The list managers can reparent it to
        // RegularButtonPosition, depending on the previous scene.
        MakeButton("BackButton", panel, load.LoadCoverScene);
        Make("RegularButtonPosition", canvas);
        pop = MakeCanvas("PopCanvas");
        return load;
    }

    static void LevelList()
    {
        // 100 buttons, Level1 to Level100.
        MakeList("Level", 100, load => load.LoadLevelScene, out Transform pop);
        // Only this list raises an air wall over its canvas, under its rate pop-up.
        Make("AirWallPanel", GameObject.Find("Canvas").transform, typeof(Image));
        GameObject controller = GameObject.Find("GameController");
        LevelListManager list = controller.AddComponent<LevelListManager>();
        RateGame rate = controller.AddComponent<RateGame>();
        Transform ratePanel = MakeHiddenPanel("RateGamePanel", pop).transform;
        MakeText("Like1121Text", ratePanel);
        MakeText("RateGameText", ratePanel);
        // Each of these buttons runs its RateGame handler first, then closes the panel.
        MakeButton("RateButton", ratePanel, rate.RateButtonHandler, list.CloseRateGamePanelButtonHandler);
        MakeButton("NoButton", ratePanel, rate.NoButtonHandler, list.CloseRateGamePanelButtonHandler);
        MakeButton("RateCloseButton", ratePanel, list.CloseRateGamePanelButtonHandler);
    }

    static void ExtraLevelList()
    {
        // 50 buttons, ExtraLevel1 to ExtraLevel50, which match the 50 slots of
        // ExtraLevelListManager.sortLevelButtonArray. The pop canvas is built but left empty.
        MakeList("ExtraLevel", 50, load => load.LoadExtraLevelScene, out _);
        // Added only after MakeList has built everything, because its Awake finds BackButton,
        // Panel, RegularButtonPosition, LevelScroll and every LevelButton.
        GameObject.Find("GameController").AddComponent<ExtraLevelListManager>();
    }

    // ---------------------------------------------------------------- Main

    static void MainScene()
    {
        MakeBlurCamera();
        GameObject controller = Make("GameController", null);
        GameManager game = controller.AddComponent<GameManager>();
        game.waitBeforeGenerate = 0.3f;
        game.waitBetweenGenerateTile = 0.02f;
        game.waitAfterGenerate = 0.1f;
        game.moveFraction = 0.2f;
        game.distBetweenStartAndTarget = 1f;
        game.waitBeforePopUpClearPanel = 0.3f;
        game.waitBeforeShowUI = 0.2f;
        game.intervalTimeInAutoPlay = 0.3f;
        game.waitForUpdateHintPoint = 0.5f;
        controller.AddComponent<InputManager>();
        LoadOnClick load = controller.AddComponent<LoadOnClick>();
        RateGameManager rate = controller.AddComponent<RateGameManager>();
        controller.AddComponent<ShowFPS>();
        MakeTileStylesAndPool(controller);

        Transform canvas = MakeCanvas("Canvas");
        Transform panel = Make("Panel", canvas, typeof(Animator)).transform;
        MakeBoard(panel);
        // The level number text and the title text are both handed to LevelTitle.
        controller.AddComponent<LevelTitle>().LevelTitleText = new[] { MakeText("LevelNumberText", panel), MakeText("LevelTitleText", panel) };
        MakeButton("PreviousLevelButton", panel, game.PreviousLevelButtonHandler);
        MakeButton("NextLevelButton", panel, game.NextLevelButtonHandler);
        MakeButton("UndoButton", panel, game.UndoButtonHandler);
        // The hint and run buttons each hold a counter Text as a child.
        Button hint = MakeButton("HintNextStepButton", panel, game.HintNextStepButtonHandler);
        MakeText("HintPointsNumberText", hint.transform);
        Button run = MakeButton("RunButton", panel, game.RunUnlockedStepsButtonHandler);
        MakeText("UnlockHintStepCountText", run.transform);
        MakeButton("RestartButton", panel, game.RestartButtonHandler);
        MakeButton("BackButton", panel, load.BackToLevelListScene);
        Make("RegularButtonPosition", canvas);
        // This wall lies over the main board canvas only.
        Make("AirWallPanel", canvas, typeof(Image));

        Transform pop = MakeCanvas("PopCanvas");
        Transform clear = MakeHiddenPanel("ClearPanel", pop).transform;
        Text unlockedSteps = MakeText("UnlockedStepsText", clear);
        unlockedSteps.gameObject.AddComponent<Animator>();
        // run has no Text of its own, so GetComponentInChildren returns its
        // UnlockHintStepCountText child.
        controller.AddComponent<UnlockHintStep>().UnlockHintStepCountText = new[] { run.GetComponentInChildren<Text>(), unlockedSteps };
        // Each counter gets one text on the board panel and one on the clear pop-up.
        controller.AddComponent<StepCounter>().StepCountText = new[] { MakeText("StepCountText", panel), MakeText("ThisTurnStepsText", clear) };
        controller.AddComponent<BestStepCounter>().BestStepCountText = new[] { MakeText("BestStepCountText", panel), MakeText("BestStepsText", clear) };
        controller.AddComponent<ChallengeStepCounter>().ChallengeStepCountText = new[] { MakeText("ChallengeStepCountText", panel), MakeText("ChallengeStepsText", clear) };
        // These four images each carry an Animator.
        foreach (string name in new[] { "ClearFrameImage", "AchieveClearImage", "GoalFrameImage", "AchieveGoalImage" })
            Make(name, clear, typeof(Image), typeof(Animator));
        MakeButton("RunButtonOnPopUI", clear, game.RunUnlockedStepsButtonOnPopUI);
        MakeButton("RestartButtonOnPopUI", clear, game.RestartButtonOnPopUI);
        MakeButton("NextButtonOnPopUI", clear, game.NextLevelButtonOnPopUI);
        Transform allLevels = MakeHiddenPanel("AllLevelsClearPanel", pop).transform;
        // The LeanLocalizedText is added directly here, with no phrase name set by the builder.
        MakeText("AllLevelsClearDescriptionText", allLevels).gameObject.AddComponent<LeanLocalizedText>();
        MakeButton("AllLevelsClearCloseButton", allLevels, game.CloseAllLevelsClearPanel);
        Transform allGoals = MakeHiddenPanel("AllGoalsAchievePanel", pop).transform;
        MakeText("AllGoalsAchieveDescriptionText", allGoals).gameObject.AddComponent<LeanLocalizedText>();
        MakeButton("AllGoalsAchieveCloseButton", allGoals, game.CloseAllGoalsAchievePanel);
        Transform store = MakeHiddenPanel("StorePanel", pop).transform;
        MakeText("PlayerHintPointsText", store);
        MakeButton("WatchAdButton", store, game.WatchRewardedAdButtonHandler);
        MakeButton("StoreCloseButton", store, game.CloseStorePanelButtonHandler);
        // Main's rate pop-up has different buttons and handlers from the LevelList one.
        Transform ratePanel = MakeHiddenPanel("RateGamePanel", pop).transform;
        MakeButton("EvaluationButton", ratePanel, rate.OnEvaluationClick);
        MakeButton("RateCloseButton", ratePanel, rate.CloseRateGamePanelButtonHandler);
    }

    // ---------------------------------------------------------------- Tutorial

    static void Tutorial()
    {
        // Tutorial builds no blur camera, no AirWallPanel and no PopCanvas, so Program.Reachable
        // finds no wall here.
        GameObject controller = Make("GameController", null);
        TutorialManager tutorial = controller.AddComponent<TutorialManager>();
        tutorial.waitBetweenGenerateTile = 0.02f;
        tutorial.waitBeforeReset = 1f;
        tutorial.moveFraction = 0.2f;
        tutorial.distBetweenStartAndTarget = 1f;
        tutorial.waitBeforePopUpClearPanel = 0.3f;
        tutorial.intervalTimeInAutoPlay = 0.3f;
        // The input component is named ToturialInputManager, and the name is used as it stands.
        controller.AddComponent<ToturialInputManager>();
        LoadOnClick load = controller.AddComponent<LoadOnClick>();
        MakeTileStylesAndPool(controller);

        Transform canvas = MakeCanvas("Canvas");
        Transform panel = Make("Panel", canvas, typeof(Animator)).transform;
        MakeText("TutorialTitleText", panel).gameObject.AddComponent<LeanLocalizedText>();
        MakeText("TutorialDescriptionText", panel).gameObject.AddComponent<LeanLocalizedText>();
        // Uses the same MakeBoard layout as Main, so Scenes.SwipeStart is the centre of this board
        // too.
        MakeBoard(panel);
        Transform goal = Make("GoalTutorial", panel, typeof(Animator)).transform;
        // These description texts use their own object names as phrase names.
        MakeText("GoalDescriptionText", goal, "GoalDescriptionText");
        Transform tools = Make("ToolsTutorial", panel, typeof(Animator)).transform;
        MakeText("HintDescriptionText", tools, "HintDescriptionText");
        MakeText("RunDescriptionText", tools, "RunDescriptionText");
        MakeButton("PreviousPageButton", panel, tutorial.PreviousPageButtonHandler);
        MakeButton("NextPageButton", panel, tutorial.NextPageButtonHandler);
        // Returns to Cover the same way the list screens' BackButton does, through LoadCoverScene.
        MakeButton("BackButton", panel, load.LoadCoverScene);
    }
}
