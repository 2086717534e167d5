/*
 * Runs the cover scene of a one-row, six-cell tile game. On the first load it plays a short
 * self-running demo on the board and then shows the main menu; on later loads it only slides the
 * menu panel in. Menu buttons call public handlers, which play a click sound and start coroutines
 * that swap panels, blur the canvas behind pop-ups, toggle sound or open external pages. The demo
 * fills cells from a blueprint row and moves them with the same slide, merge and elimination steps
 * as a move. Each step of the demo signals the next through the shared State field and running
 * counters, which waiting loops poll every frame. Player progress, licences and settings are read
 * from and written to PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExtensionMethods;
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;
using UnityStandardAssets.ImageEffects;


public class CoverManager : MonoBehaviour
{
	/// <summary>
	/// Delay in seconds after the intro panels are reset and before the tiles are initialised and
	/// the title fades in.
	/// </summary>
	[Range(0F, 1F)]
	public float waitBeforeSwipeTitleIn;

	/// <summary>
	/// Pause after the title reaches its Center state and before the first blueprint row is
	/// generated.
	/// </summary>
	[Range(0F, 1F)]
	public float waitBeforeGenerateTile;

	/// <summary>
	/// Pause after each tile object's Appear animation starts, which staggers the tiles one by one.
	/// </summary>
	[Range(0F, 1F)]
	public float waitBetweenGenerateTile;

	/// <summary>
	/// Pause before the last column of a generation pass is counted down, and again in Start before
	/// the second demo move.
	/// </summary>
	[Range(0F, 1F)]
	public float waitAfterGenerateTile;

	/// <summary>
	/// Base interpolation fraction per frame for a moving tile; TileMoveAnimationCoroutine adds
	/// 0.01 to it each frame, so the tile closes a growing share of the remaining gap.
	/// </summary>
	[Range(0F, 1F)]
	public float moveFraction;

	/// <summary>
	/// Distance threshold used both to decide when a moving tile has arrived and to detect two tile
	/// objects sitting on the same cell for a merge.
	/// </summary>
	[Range(0F, 5F)]
	public float distBetweenStartAndTarget;

	/// <summary>
	/// Delay before each demo move that RunCoroutine makes.
	/// </summary>
	[Range(0F, 1F)]
	public float intervalTimeInAutoPlay;

	/// <summary>
	/// Pause after the demo's objects return to the pool and before the title moves up.
	/// </summary>
	[Range(0F, 1F)]
	public float waitAfterElimination;

	[Range(0F, 1F)]
	public float waitForUpdateHintPoint;

	/// <summary>
	/// Phase of the board, written by the generate, move and eliminate coroutines and polled by
	/// Start and RunCoroutine to keep the demo steps in order; Clear is set when no movable number
	/// remains.
	/// </summary>
	public GameState State;
    private Canvas mainCanvas;
    private Canvas popCanvas;
    private BlurOptimized blurOptimized;
    private GameObject airWallPanel;
    private GameObject movableTileObjects;
    private GameObject fixedTileObjects;
	/// <summary>
	/// All Tile components in the scene in find order; InitializeAllTiles sorts them into allTiles
	/// by indCol.
	/// </summary>
	private Tile[] allTilesOneDim;
    /// <summary>
    /// Movable tile objects keyed by cell, parented under MovableTileObjects; during a move the key
    /// is the starting cell until the cache is copied back.
    /// </summary>
    private GameObject[] allMovableTileObjects = new GameObject[6];
    /// <summary>
    /// Objects for the values -5 to -10, parented under FixedTileObjects and never moved.
    /// </summary>
    private GameObject[] allFixedTileObjects = new GameObject[6];
    /// <summary>
    /// Built by MakeRowMoveLeft/Right: the object that will sit in each cell once the move ends,
    /// keyed by landing cell, while allMovableTileObjects stays keyed by starting cell for the
    /// animations.
    /// </summary>
    private GameObject[] cacheAllMovableTileObjects = new GameObject[6];
	/// <summary>
	/// Board cells indexed by column, 0 leftmost; every move and check reads and writes Tile.Number
	/// here.
	/// </summary>
	private Tile[] allTiles = new Tile[6];
	/// <summary>
	/// The same tiles as allTiles in column order; the generation coroutine indexes it by the
	/// shuffled column numbers.
	/// </summary>
	private List<Tile> tileListInBoard = new List<Tile>();
	/// <summary>
	/// Scratch list that CheckRowTileRelevance fills with each matched triple and Eliminate
	/// empties.
	/// </summary>
	private List<Tile> matchedTiles = new List<Tile>();
	private List<int> numberListInBluePrint = new List<int>();
	private List<int> numberList = new List<int>();
    /// <summary>
    /// Byte alpha of the dimming panel; BlurCanvasCoroutine raises it by 10 per frame and stops at
    /// 80.
    /// </summary>
    private byte airWallPanelImageAlpha;
	/// <summary>
	/// Two rows of six cell values; row 0 is laid out before the first demo move and row 1 before
	/// the second, each entry going to the column of the same index.
	/// </summary>
	private int[][] bluePrint = new int[][] {
		new int[] { 1, 0, 1, 0, 0, 0 },
		new int[] { 2, 0, 0, -4, 0, 1 }
	};
	/// <summary>
	/// Cells still to be handled by a generation pass; callers set it to 6 and wait for it to reach
	/// 0.
	/// </summary>
	private int notGenerateTileCount;
	/// <summary>
	/// Counts of running move, merge and elimination coroutines. Each coroutine increments its
	/// count before its first yield, so the count is already raised when MoveCoroutine starts
	/// polling for zero.
	/// </summary>
	private int tileMoveAnimationCoroutineRunningCount;
	private int tileMergeAnimationCoroutineRunningCount;
	private int eliminateAndDestroyObjectCoroutineCount;
	private int totalSteps;
	private int totalClearCount;
	private int totalChallengeAchieveCount;
	private int totalStepsOfExtraLevel_01;
	private int totalClearCountOfExtraLevel_01;
	private int totalChallengeAchieveCountOfExtraLevel_01;
    /// <summary>
    /// Per starting cell, the transform a moving object begins at and the cell it must reach; a
    /// null end means the object in that cell does not move.
    /// </summary>
    private Transform[] startPosition;
    private Transform[] endPosition;
    /// <summary>
    /// Set false when RunCoroutine starts and true once its move has finished.
    /// </summary>
    private bool RunIsOver;
    private bool MoveComplete;
    /// <summary>
    /// Set by CheckRowTileRelevance and must be false before each Eliminate call.
    /// </summary>
    private bool WereTilesMatch;
    /// <summary>
    /// Set by OnApplicationPause and read by OpenFacebookPageCoroutine to tell whether the app link
    /// opened.
    /// </summary>
    private bool LeftApp;
    /// <summary>
    /// Moves for the demo, one character per RunCoroutine call: index 0 gives a left move and index
    /// 1 a right move.
    /// </summary>
    private string path = "LR";
    private string facebookPageID = "YOUR_FACEBOOK_PAGE_ID";
    /// <summary>
    /// Scratch references reused by GenerateTileObject and UpdateTileObject for the three images of
    /// the object being styled.
    /// </summary>
    private Image prefabTileImage;
    private Image prefabMarkedCellImage;
    private Image prefabStateMark;
    private Image airPanelImage;
    private Image soundButtonImage;
    private Text clearChallengeTotalRatio;
    private Text clearChallengeTotalRatioOfExtraLevel_01;
    private Text currentProgressLevel;
    private Text playerHintPointsText;
	private Text priceOf20HintPointsText;
	private Text priceOf50HintPointsText;
	private Text priceOf100HintPointsText;
	private Text priceOfExtraLevel_01_Text;
    private Animator animPanel;
    private Animator animTitleText;
    private Animator animHealthAdviceText;
    private Animator animClearChallengeTotalRatioText;
    private Animator animClearChallengeTotalRatioOfExtraLevel_01_Text;
    private Animator animMainPanel;
    private Animator animStorePanel;
    private Animator animCreditsPanel;
    private Animator animWallColorPanel;
    private Animator animLanguagePanel;
    private Animator animExtraLevelsPanel;
    private Animator animPurchaseExtraLevel_01_Panel;
    private Animator animExtraLevel01UnlockedPanel;
    private string facebookAddress;
    private string facebookApp;

	/// <summary>
	/// Caches scene references by object name. GameObject.Find returns null for a missing name, so
	/// each line assumes the named object exists and has the component.
	/// </summary>
	private void Awake()
	{
        Application.targetFrameRate = PublicInfo.AllFrameRate;
        mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		popCanvas = GameObject.Find("PopCanvas").GetComponent<Canvas>();
        blurOptimized = GameObject.Find("MainCamera").GetComponent<BlurOptimized>();
		// FindObjectsOfType gives no set order, which is why InitializeAllTiles places tiles by
		// indCol rather than by their position in this array.
		allTilesOneDim = FindObjectsOfType<Tile> ();
        fixedTileObjects = GameObject.Find("FixedTileObjects");
        movableTileObjects = GameObject.Find("MovableTileObjects");
        airWallPanel = GameObject.Find("AirWallPanel");
        clearChallengeTotalRatio = GameObject.Find("ClearChallengeTotalRatioText").GetComponent<Text>();
        clearChallengeTotalRatioOfExtraLevel_01 = GameObject.Find("ClearChallengeTotalRatioOfExtraLevel_01_Text").GetComponent<Text>();
        currentProgressLevel = GameObject.Find("CurrentProgressLevelText").GetComponent<Text>();
        playerHintPointsText = GameObject.Find("PlayerHintPointsText").GetComponent<Text>();
        priceOf20HintPointsText = GameObject.Find("PriceOf20HintPointsText").GetComponent<Text>();
        priceOf50HintPointsText = GameObject.Find("PriceOf50HintPointsText").GetComponent<Text>();
        priceOf100HintPointsText = GameObject.Find("PriceOf100HintPointsText").GetComponent<Text>();
        animPanel = GameObject.Find("Panel").GetComponent<Animator>();
        animTitleText = GameObject.Find("TitleText").GetComponent<Animator>();
        animHealthAdviceText = GameObject.Find("HealthAdviceText").GetComponent<Animator>();
        animClearChallengeTotalRatioText = GameObject.Find("ClearChallengeTotalRatioText").GetComponent<Animator>();
        animClearChallengeTotalRatioOfExtraLevel_01_Text = GameObject.Find("ClearChallengeTotalRatioOfExtraLevel_01_Text").GetComponent<Animator>();
        animMainPanel = GameObject.Find("MainPanel").GetComponent<Animator>();
        animStorePanel = GameObject.Find("StorePanel").GetComponent<Animator>();
        animCreditsPanel = GameObject.Find("CreditsPanel").GetComponent<Animator>();
        animWallColorPanel = GameObject.Find("WallColorPanel").GetComponent<Animator>();
        animLanguagePanel = GameObject.Find("LanguagePanel").GetComponent<Animator>();
        animExtraLevelsPanel = GameObject.Find("ExtraLevelsPanel").GetComponent<Animator>();
        animPurchaseExtraLevel_01_Panel = GameObject.Find("PurchaseExtraLevel_01_Panel").GetComponent<Animator>();
        animExtraLevel01UnlockedPanel = GameObject.Find("ExtraLevel01UnlockedPanel").GetComponent<Animator>();
        soundButtonImage = GameObject.Find("SoundButton").GetComponent<Image>();
        airPanelImage = airWallPanel.GetComponent<Image>();
        // Builds the app link and web address that OpenFacebookPageCoroutine tries in turn.
        facebookAddress = "https://facebook.com/" + facebookPageID;
        facebookApp = "fb://page/" + facebookPageID;
	}

	public void GetGiftHintsButtonHandler()
	{
		EventManager.TriggerEvent(ASCString.GetGiftHintsButtonClick);
	}

	/// <summary>
	/// Unity runs this as a coroutine. The first-load branch waits on State, RunIsOver and
	/// notGenerateTileCount, which are set by the coroutines it starts, so the demo steps run
	/// strictly one after another.
	/// </summary>
	private IEnumerator Start()
	{
		if (PublicInfo.FirstLoadCover)
		{
		}
		// A missing key reads as 1, so sound starts on and the 1 is then stored;
		// SwitchAudioListenerButtonHandler reads the key without a default and relies on this.
		if (PlayerPrefs.GetInt("AudioListenerVolume", 1) == 1)
		{
			PlayerPrefs.SetInt("AudioListenerVolume", 1);
			soundButtonImage.sprite = SoundButtonSprite.instance.unmuteSprite;
			AudioListener.volume = 1f;
		}
		else
		{
			soundButtonImage.sprite = SoundButtonSprite.instance.muteSprite;
			AudioListener.volume = 0f;
		}
		UpdateClearChallengeTotalRatioText();
		currentProgressLevel.text = PlayerPrefs.GetInt("CurrentProgressLevel", 1).ToString();
		// Writing the value back makes sure the key exists for the later read without a default
		// below.
		PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints", 0);
		PlayerPrefs.SetInt("PlayerHintPoints", PlayerHintPoints.PlayerHintPointsNumber);
		// Starts unblurred with the pop-up canvas off; BlurCanvasCoroutine and UndoBlurCanvas
		// switch these back and forth later.
		mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		blurOptimized.enabled = false;
		airWallPanel.SetActive(false);
		popCanvas.enabled = false;
		// The side panels start off screen, so only the main panel is visible until a switch.
		animCreditsPanel.Play("OutIdle");
		animWallColorPanel.Play("OutIdle");
		animLanguagePanel.Play("OutIdle");
		animExtraLevelsPanel.Play("OutIdle");
		if (PublicInfo.FirstLoadCover)
		{
			// Hides the title, ratio texts and main panel so the board demo plays on its own
			// first.
			animTitleText.Play("OutIdle");
			animHealthAdviceText.Play("OutIdle");
			animPanel.Play("Idle");
			animClearChallengeTotalRatioText.Play("Disappeared");
			animClearChallengeTotalRatioOfExtraLevel_01_Text.Play("Disappeared");
			animMainPanel.Play("OutIdle");
			yield return new WaitForSeconds(waitBeforeSwipeTitleIn);
			// Must run before the first generation pass, which indexes tileListInBoard.
			InitializeAllTiles();
			animTitleText.Play("CenterFadeIn");
			animHealthAdviceText.Play("FadeIn");
			while (!animTitleText.GetCurrentAnimatorStateInfo(0).IsName("Center"))
			{
				yield return null;
			}
			yield return new WaitForSeconds(waitBeforeGenerateTile);
			// GenerateAndRunCoroutine sets State to Playing once row 0 is laid out; the loop below
			// and RunCoroutine both wait for that.
			StartCoroutine(GenerateAndRunCoroutine());
			while (State != GameState.Playing)
			{
				yield return null;
			}
			StartCoroutine(RunCoroutine(0));
			while (!RunIsOver)
			{
				yield return null;
			}
			// Resets the counter that the row 1 pass counts down. GenerateAndRunCoroutine is not
			// used here, so State stays as the first move left it.
			notGenerateTileCount = allTiles.Length;
			StartCoroutine(GenerateTilesAndTileObjectsCoroutine(1));
			while (notGenerateTileCount > 0)
			{
				yield return null;
			}
			yield return new WaitForSeconds(waitAfterGenerateTile);
			StartCoroutine(RunCoroutine(1));
			// Waits until MoveCoroutine sets Clear, which happens only when no movable number
			// remains on the board.
			while (State != GameState.Clear)
			{
				yield return null;
			}
			// Any tile objects still on screen, fixed ones included, go back to the pool before
			// the title moves up.
			BackAllTileObjectsToPool();
			yield return new WaitForSeconds(waitAfterElimination);
			animTitleText.Play("CenterToTop");
			animHealthAdviceText.Play("FadeOut");
			while (!animTitleText.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				yield return null;
			}
			animClearChallengeTotalRatioText.Play("FadeIn");
			animClearChallengeTotalRatioOfExtraLevel_01_Text.Play("FadeIn");
			animMainPanel.Play("SwipeInFromBottom");
			// The theme starts only once the main panel and both ratio texts have all settled in
			// Idle.
			while (!animMainPanel.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
			!animClearChallengeTotalRatioText.GetCurrentAnimatorStateInfo(0).IsName("Idle") ||
			!animClearChallengeTotalRatioOfExtraLevel_01_Text.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			{
				yield return null;
			}
			AudioManager.Instance.PlaySound("Theme");
		}
		else
		{
			// On later loads the demo is skipped and only the panel slides in.
			animPanel.Play("SwipeInFromLeft");
		}
		// One frame passes so a just-started animation is current before polling. On the
		// first-load path the panel was set to Idle long before, so the loop ends at once.
		yield return null;
		while (!animPanel.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			yield return null;
		}
		// This relies on the totals summed by UpdateClearChallengeTotalRatioText: all 100 levels
		// cleared and all 100 goals met.
		if (PlayerPrefs.GetInt("LicenseOfExtraLevel01", 0) == 0 &&
		totalClearCount == 100 && totalChallengeAchieveCount == 100)
		{
			PlayerPrefs.SetInt("LicenseOfExtraLevel01",1);
		}
		// The unlock panel shows once: its flag is stored before the coroutines start, so later
		// loads skip it.
		if (PlayerPrefs.GetInt("AlreadyShowUnlockExtraLevel01", 0) == 0 &&
				PlayerPrefs.GetInt("LicenseOfExtraLevel01", 0) == 1)
		{
			PlayerPrefs.SetInt("AlreadyShowUnlockExtraLevel01", 1);
			StartCoroutine(BlurCanvasCoroutine());
			StartCoroutine(ShowExtraLevel_01_UnlockedPanelCoroutine());
		}
		if (PlayerPrefs.GetInt("FirstLaunchGame", 1) == 1)
		{
			PlayerPrefs.SetInt("FirstLaunchGame", 0);
			EventManager.TriggerEvent(GameEventString.GetFirst10Hints);
		}
		// This hand-off runs once per session: FirstLoadCover is cleared at the end, so returning
		// to the cover skips both the demo and these events.
		if (PublicInfo.FirstLoadCover)
		{
			PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");
			PublicInfo.CurrentLevel = 0;
			// Once licensed, the level number is offset by 100; for example, extra progress 7
			// gives 107.
			if (PlayerPrefs.GetInt("LicenseOfExtraLevel01") == 0)
				PublicInfo.CurrentLevel = PlayerPrefs.GetInt("CurrentProgressLevel");
			else
				PublicInfo.CurrentLevel = 100 + PlayerPrefs.GetInt("CurrentProgressExtraLevel_01");
			EventManager.TriggerEvent(ASCString.UploadUserInfo);
			EventManager.TriggerEvent(ASCString.StartInitialize);
			PublicInfo.ReadyToCheckAppState = true;
			EventManager.TriggerEvent(GameEventString.StartCountdown);
			PublicInfo.FirstLoadCover = false;
		}
	}

	/// <summary>
	/// Sums the stored Clear and Goal values for levels 1–100 and for the first 50 extra levels,
	/// then shows them as cleared/goals/total, for example 37/20/100. The fields are added to
	/// rather than assigned, so the sums build on whatever they held before; Start calls this once.
	/// </summary>
	private void UpdateClearChallengeTotalRatioText()
	{
		for (int i = 1; i <= 100; i++)
		{
			totalClearCount += PlayerPrefs.GetInt(string.Format("Level_{0}_Clear", i), 0);
			totalChallengeAchieveCount += PlayerPrefs.GetInt(string.Format("Level_{0}_Goal", i), 0);
			// The extra set has 50 levels, so only the first half of the loop reads its keys.
			if (i <= 50)
			{
				totalClearCountOfExtraLevel_01 += PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Clear", i), 0);
				totalChallengeAchieveCountOfExtraLevel_01 += PlayerPrefs.GetInt(string.Format("Extra_Level_01_{0}_Goal", i), 0);
			}
		}
		clearChallengeTotalRatio.text = string.Format("{0}/{1}/{2}", 
			totalClearCount, totalChallengeAchieveCount, 100);
		clearChallengeTotalRatioOfExtraLevel_01.text = string.Format("{0}/{1}/{2}",
			totalClearCountOfExtraLevel_01, totalChallengeAchieveCountOfExtraLevel_01, 50);
	}

	public void PopUpStorePanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(BlurCanvasCoroutine());
		StartCoroutine(ShowStorePanelCoroutine());
	}

	/// <summary>
	/// The blur stays until the panel's Disappear animation reaches OutIdle; the close coroutine
	/// then restores the overlay canvas.
	/// </summary>
	public void CloseStorePanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(CloseStorePanelAndUndoBlurCanvasCoroutine());
	}

	public void CloseExtraLevel_01_UnlockedPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(CloseExtraLevel_01_UnlockedPanelAndUndoBlurCanvasCoroutine());
	}

	public void ClosePurchaseExtraLevel_01_PanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(ClosePurchaseExtraLevel_01_PanelAndUndoBlurCanvasCoroutine());
	}

	/// <summary>
	/// Does nothing when already licensed; otherwise it blurs the canvas and shows the purchase
	/// panel.
	/// </summary>
	public void CheckExtraLevel01License()
	{
		if (PlayerPrefs.GetInt("LicenseOfExtraLevel01", 0) == 0)
		{
			StartCoroutine(BlurCanvasCoroutine());
			StartCoroutine(ShowPurchaseExtraLevel_01_PanelCoroutine());
		}
	}

	/// <summary>
	/// Flips the stored value between 1 and 0 and updates the sprite and the global
	/// AudioListener.volume together; any stored value other than 1 counts as muted.
	/// </summary>
	public void SwitchAudioListenerButtonHandler()
	{
		if (PlayerPrefs.GetInt("AudioListenerVolume") == 1)
		{
			soundButtonImage.sprite = SoundButtonSprite.instance.muteSprite;
			PlayerPrefs.SetInt("AudioListenerVolume", 0);
			AudioListener.volume = 0;
		}
		else
		{
			soundButtonImage.sprite = SoundButtonSprite.instance.unmuteSprite;
			PlayerPrefs.SetInt("AudioListenerVolume", 1);
			AudioListener.volume = 1;
		}
	}

	/// <summary>
	/// Swipes the outgoing panel off to the right and waits for its OutIdle state, then adjusts the
	/// title and ratio texts and swipes the incoming panel in. Only whether the main panel is
	/// leaving matters: if it leaves, the ratio texts hide and the title moves down, and if any
	/// other panel leaves, they come back. This assumes every switch goes between the main panel
	/// and one side panel.
	/// </summary>
	private IEnumerator SwitchPanelCoroutine(Animator outAnim, Animator InAnim)
	{
		outAnim.Play("SwipeOutToRight");
		while (!outAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle"))
		{
			yield return null;
		}
		if (outAnim == animMainPanel)
		{
			animClearChallengeTotalRatioText.Play("FadeOut");
			animClearChallengeTotalRatioOfExtraLevel_01_Text.Play("FadeOut");
			animTitleText.Play("MoveDown");
		}
		else
		{
			animClearChallengeTotalRatioText.Play("FadeIn");
			animClearChallengeTotalRatioOfExtraLevel_01_Text.Play("FadeIn");
			animTitleText.Play("MoveUp");
		}
		InAnim.Play("SwipeInFromRight");
	}

	public void SwicthToLanguagePanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animMainPanel, animLanguagePanel));
	}

	public void SwitchLanguageToMainPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animLanguagePanel, animMainPanel));
	}

	public void SwitchToWallColorPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animMainPanel, animWallColorPanel));
	}

	public void SwitchWallColorToMainPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animWallColorPanel, animMainPanel));
	}

	public void SwitchToCreditsPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animMainPanel, animCreditsPanel));
	}

	public void SwitchCreditsToMainPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animCreditsPanel, animMainPanel));
	}

	public void SwitchToExtraLevelsPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animMainPanel, animExtraLevelsPanel));
	}

	public void SwitchExtraLevelsToMainPanelButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(SwitchPanelCoroutine(animExtraLevelsPanel, animMainPanel));
	}

	public void OpenFacebookPageButtonHandler()
	{
		AudioManager.Instance.PlaySound("Click");
		StartCoroutine(OpenFacebookPageCoroutine());
	}

	/// <summary>
	/// Tries the app link first. If OnApplicationPause has not set LeftApp within one second, the
	/// web address opens instead.
	/// </summary>
	private IEnumerator OpenFacebookPageCoroutine()
	{
		LeftApp = false;
		Application.OpenURL(facebookApp);
		yield return new WaitForSeconds(1f);
		if (!LeftApp)
		{
			Application.OpenURL(facebookAddress);
		}
	}

	/// <summary>
	/// Marks that the app lost focus, which OpenFacebookPageCoroutine takes to mean the app link
	/// opened.
	/// </summary>
	private void OnApplicationPause()
	{
		LeftApp = true;
	}

	/// <summary>
	/// Opens this game's page through the market: URI scheme.
	/// </summary>
	public void RateButtonHandler()
	{
		Application.OpenURL("market://details?id=com.RenreRex.Game1121");
	}

	/// <summary>
	/// Switches the main canvas to ScreenSpaceCamera so the camera's blur effect reaches the UI,
	/// and shows the dimming panel. Each frame it then raises the blur by 0.5 and the alpha by 10
	/// until the blur reaches 4, which takes eight frames and ends at alpha 80.
	/// </summary>
	private IEnumerator BlurCanvasCoroutine()
	{
		airWallPanel.SetActive(true);
		airWallPanelImageAlpha = 0;
		mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		blurOptimized.enabled = true;
		blurOptimized.downsample = 2;
		blurOptimized.blurSize = 0;
		while (blurOptimized.blurSize < 4)
		{
			airWallPanelImageAlpha += 10;
			blurOptimized.blurSize += 0.5f;
			airPanelImage.color = new Color32(0, 0, 0, airWallPanelImageAlpha);
			yield return null;
		}
	}

	/// <summary>
	/// Reverses BlurCanvasCoroutine in a single step, with no fade.
	/// </summary>
	private void UndoBlurCanvas()
	{
		blurOptimized.enabled = false;
		mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
		airWallPanel.SetActive(false);
	}

	/// <summary>
	/// Fills the hint count into the localized format string, enables the pop-up canvas and forces
	/// the other two pop-ups to OutIdle so only the store shows. The single yield lets Play take
	/// effect before the state is polled; otherwise the previous state would still be read.
	/// </summary>
	private IEnumerator ShowStorePanelCoroutine()
	{
		playerHintPointsText.text = string.Format(LeanLocalization.GetTranslationText("PlayerHintPointsText"), PlayerHintPoints.PlayerHintPointsNumber);
		popCanvas.enabled = true;
		animPurchaseExtraLevel_01_Panel.Play("OutIdle");
		animExtraLevel01UnlockedPanel.Play("OutIdle");
		animStorePanel.Play("Appear");
		yield return null;
		while (!animStorePanel.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits for Disappear to reach OutIdle before hiding the pop-up canvas and removing the blur,
	/// so the panel is seen leaving.
	/// </summary>
	private IEnumerator CloseStorePanelAndUndoBlurCanvasCoroutine()
	{
		animStorePanel.Play("Disappear");
		while (!animStorePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle"))
		{
			yield return null;
		}
		popCanvas.enabled = false;
		UndoBlurCanvas();
	}

	/// <summary>
	/// Follows the same pattern as ShowStorePanelCoroutine for the purchase panel, with the store
	/// and unlock panels forced off screen.
	/// </summary>
	private IEnumerator ShowPurchaseExtraLevel_01_PanelCoroutine()
	{
		popCanvas.enabled = true;
		animStorePanel.Play("OutIdle");
		animExtraLevel01UnlockedPanel.Play("OutIdle");
		animPurchaseExtraLevel_01_Panel.Play("Appear");
		yield return null;
		while (!animPurchaseExtraLevel_01_Panel.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			yield return null;
		}
	}

	private IEnumerator ClosePurchaseExtraLevel_01_PanelAndUndoBlurCanvasCoroutine()
	{
		animPurchaseExtraLevel_01_Panel.Play("Disappear");
		while (!animPurchaseExtraLevel_01_Panel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle"))
		{
			yield return null;
		}
		popCanvas.enabled = false;
		UndoBlurCanvas();
	}

	/// <summary>
	/// Follows the same pattern for the unlock notice, which Start shows once after the licence is
	/// granted.
	/// </summary>
	private IEnumerator ShowExtraLevel_01_UnlockedPanelCoroutine()
	{
		popCanvas.enabled = true;
		animStorePanel.Play("OutIdle");
		animPurchaseExtraLevel_01_Panel.Play("OutIdle");
		animExtraLevel01UnlockedPanel.Play("Appear");
		yield return null;
		while (!animExtraLevel01UnlockedPanel.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			yield return null;
		}
	}

	private IEnumerator CloseExtraLevel_01_UnlockedPanelAndUndoBlurCanvasCoroutine()
	{
		animExtraLevel01UnlockedPanel.Play("Disappear");
		while (!animExtraLevel01UnlockedPanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle"))
		{
			yield return null;
		}
		popCanvas.enabled = false;
		UndoBlurCanvas();
	}

	/// <summary>
	/// Zeroes every tile and places it into allTiles at its indCol, so indices follow columns
	/// whatever the find order; this assumes six tiles with indCol 0–5, each used once.
	/// tileListInBoard is appended to, so this runs once, before the first generation.
	/// </summary>
	private void InitializeAllTiles()
	{
		for (int i = 0; i < allTilesOneDim.Length; i++)
		{
			allTilesOneDim[i].Number = 0;
			allTiles[allTilesOneDim[i].indCol] = allTilesOneDim[i];
		}
		for (int i = 0; i < 6; i++)
		{
			tileListInBoard.Add(allTiles[i]);
		}
	}

	/// <summary>
	/// Refills numberList with 0 up to length-start-1; the call GenerateNumberList(0, 6) gives 0–5.
	/// </summary>
	private void GenerateNumberList(int start, int length)
	{
		numberList.Clear();
		for (int i = 0; i < (length - start); i++)
		{
			numberList.Add(i);
		}
	}

	/// <summary>
	/// Takes an object from the pool under the given parent, places and sizes it over the tile's
	/// cell, and copies the sprite and colour of the tile's three images so the object looks like
	/// the cell.
	/// </summary>
	private GameObject GenerateTileObject(Tile tile, GameObject parent)
	{
		GameObject tileObject = TileObjectPool.instance.TakeFromPool(parent.transform);
		tileObject.transform.position = tile.transform.position;
		(tileObject.transform as RectTransform).sizeDelta = (tile.transform as RectTransform).sizeDelta;
		prefabTileImage = tileObject.GetComponent<Image>();
		prefabMarkedCellImage = tileObject.transform.Find("MarkedCell").GetComponent<Image>();
		prefabStateMark = tileObject.transform.Find("MarkedCell/StateMark").GetComponent<Image>();
		prefabTileImage.sprite = tile.TileImage.sprite;
		prefabTileImage.color = tile.TileImage.color;
		prefabMarkedCellImage.sprite = tile.MarkedCellImage.sprite;
		prefabMarkedCellImage.color = tile.MarkedCellImage.color;
		prefabStateMark.sprite = tile.StateMark.sprite;
		prefabStateMark.color = tile.StateMark.color;
		return tileObject;
	}

	/// <summary>
	/// Restyles an existing object to match cell i's current images, after a move or merge has
	/// changed that cell.
	/// </summary>
	private GameObject UpdateTileObject(GameObject go, Tile[] tile, int i)
	{
		prefabTileImage = go.GetComponent<Image>();
		prefabMarkedCellImage = go.transform.Find("MarkedCell").GetComponent<Image>();
		prefabStateMark = go.transform.Find("MarkedCell/StateMark").GetComponent<Image>();
		prefabTileImage.sprite = tile[i].TileImage.sprite;
		prefabTileImage.color = tile[i].TileImage.color;
		prefabMarkedCellImage.sprite = tile[i].MarkedCellImage.sprite;
		prefabMarkedCellImage.color = tile[i].MarkedCellImage.color;
		prefabStateMark.sprite = tile[i].StateMark.sprite;
		prefabStateMark.color = tile[i].StateMark.color;
		return go;
	}

	/// <summary>
	/// Returns every movable and fixed object to the pool and clears its slot; empty slots are
	/// skipped.
	/// </summary>
	private void BackAllTileObjectsToPool()
	{
		for (int i = 0; i < 6; i++)
		{
			if (allMovableTileObjects[i] != null)
			{
				TileObjectPool.instance.BackToPool(allMovableTileObjects[i]);
				allMovableTileObjects[i] = null;
			}
			if (allFixedTileObjects[i] != null)
			{
				TileObjectPool.instance.BackToPool(allFixedTileObjects[i]);
				allFixedTileObjects[i] = null;
			}
		}
	}

	/// <summary>
	/// Runs the row 0 pass and sets State to Playing once all six columns are counted down, which
	/// releases Start and RunCoroutine.
	/// </summary>
	private IEnumerator GenerateAndRunCoroutine()
	{
		State = GameState.Generating;
		notGenerateTileCount = allTiles.Length;
		StartCoroutine(GenerateTilesAndTileObjectsCoroutine(0));
		while (notGenerateTileCount > 0)
		{
			yield return null;
		}
		State = GameState.Playing;
	}

	/// <summary>
	/// Copies blueprint row index into numberListInBluePrint, then visits the columns in shuffled
	/// order. A column whose number already matches is only counted down; otherwise its number is
	/// set and, if non-zero, a pooled object appears for it. For example, on a zeroed board row 0
	/// skips its four zero columns and creates movable objects at the two columns holding 1.
	/// </summary>
	private IEnumerator GenerateTilesAndTileObjectsCoroutine(int index)
	{
		AudioManager.Instance.PlaySound("Click");
		for (int i = 0; i < 6; i++)
		{
			numberListInBluePrint.Add(bluePrint[index][i]);
		}
		GenerateNumberList(0, 6);
		// Shuffle comes from ExtensionMethods; it randomises only the visiting order, not which
		// value goes to which column.
		numberList.Shuffle<int>();
		foreach (int randIndex in numberList)
		{
			if (tileListInBoard[randIndex].Number == numberListInBluePrint[randIndex])
			{
				// The last column waits waitAfterGenerateTile before its count-down, so callers
				// see zero only after that pause.
				if (notGenerateTileCount == 1)
				{
					yield return new WaitForSeconds(waitAfterGenerateTile);
				}
				notGenerateTileCount--;
				continue;
			}
			tileListInBoard[randIndex].Number = numberListInBluePrint[randIndex];
			if (tileListInBoard[randIndex].Number != 0)
			{
				// Values -5 to -10 go to the fixed layer. Non-zero values from -4 upward, plus -11
				// and -12, go to the movable layer, the same set that TileNumberIsMovable accepts.
				// Any other value sets the number but creates no object.
				if ((tileListInBoard[randIndex].Number <= -5 && tileListInBoard[randIndex].Number >= -9) ||
					tileListInBoard[randIndex].Number == -10)
				{
					allFixedTileObjects[tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], fixedTileObjects);
					allFixedTileObjects[tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
					yield return new WaitForSeconds(waitBetweenGenerateTile);
				}
				else if ((tileListInBoard[randIndex].Number >= -4 && tileListInBoard[randIndex].Number != 0) ||
						 (tileListInBoard[randIndex].Number == -11 || tileListInBoard[randIndex].Number == -12))
				{
					allMovableTileObjects[tileListInBoard[randIndex].indCol] = GenerateTileObject(tileListInBoard[randIndex], movableTileObjects);
					allMovableTileObjects[tileListInBoard[randIndex].indCol].GetComponent<Animator>().Play("Appear");
					yield return new WaitForSeconds(waitBetweenGenerateTile);
				}
			}
			if (notGenerateTileCount == 1)
			{
				yield return new WaitForSeconds(waitAfterGenerateTile);
			}
			notGenerateTileCount--;
		}
		// Emptied here because the next pass appends six new values and reads them by index 0–5.
		numberListInBluePrint.Clear();
	}

	/// <summary>
	/// MoveCoroutine sets State to Moving before its first yield, so callers see the change as soon
	/// as this returns.
	/// </summary>
	public void Move(MoveDriection md)
	{
		StartCoroutine(MoveCoroutine(md));
	}

	/// <summary>
	/// Runs one move in phases, each waiting on its counter: update the numbers and plan paths,
	/// animate the objects, merge overlapping objects, swap in the landing-cell cache, eliminate
	/// matches, then restyle the movable objects and set Clear or Playing.
	/// </summary>
	private IEnumerator MoveCoroutine(MoveDriection md)
	{
		State = GameState.Moving;
		PublicInfo.WillResetTutorialTiles = false;
		// Fresh arrays for each move, so a cell that does not move keeps a null end position and
		// its animation coroutine does nothing.
		startPosition = new Transform[6];
		endPosition = new Transform[6];
		// Cleared so that any cell nobody lands in ends up null after the copy below.
		for (int i = 0; i < 6; i++)
		{
			cacheAllMovableTileObjects[i] = null;
		}
		switch (md)
		{
			case MoveDriection.Left:
				AudioManager.Instance.PlaySound("Move");
				MoveComplete = false;
				MakeRowMoveLeft();
				tileMoveAnimationCoroutineRunningCount = 0;
				for (int i = 0; i < 6; i++)
				{
					// One coroutine per starting cell; only cells with an end position animate and
					// raise the counter.
					StartCoroutine(TileMoveAnimationCoroutine(i));
				}
				while (tileMoveAnimationCoroutineRunningCount != 0)
				{
					yield return null;
				}
				tileMergeAnimationCoroutineRunningCount = 0;
				StartCoroutine(MergeAndDestroyObjectAfterMoveLeftCoroutine());
				while (tileMergeAnimationCoroutineRunningCount != 0)
				{
					yield return null;
				}
				MoveComplete = true;
				break;
			case MoveDriection.Right:
				AudioManager.Instance.PlaySound("Move");
				MoveComplete = false;
				MakeRowMoveRight();
				tileMoveAnimationCoroutineRunningCount = 0;
				for (int j = 0; j < 6; j++)
				{
					StartCoroutine(TileMoveAnimationCoroutine(j));
				}
				while (tileMoveAnimationCoroutineRunningCount != 0)
				{
					yield return null;
				}
				tileMergeAnimationCoroutineRunningCount = 0;
				StartCoroutine(MergeAndDestroyObjectAfterMoveRightCoroutine());
				while (tileMergeAnimationCoroutineRunningCount != 0)
				{
					yield return null;
				}
				MoveComplete = true;
				break;
			default:
				break;
		}
		while (!MoveComplete)
		{
			yield return null;
		}
		// Objects now take their landing-cell slots from the cache built by MakeRowMoveLeft/Right;
		// a cell holding 10 keeps its current entry.
		for (int i = 0; i < 6; i++)
		{
			if (allTiles[i].Number != 10)
			{
				allMovableTileObjects[i] = cacheAllMovableTileObjects[i];
				cacheAllMovableTileObjects[i] = null;
			}
		}
		// Eliminate zeroes the matched numbers; the coroutines below then remove the objects whose
		// cell is now 0 or -5 to -9.
		Eliminate();
		// Reset after Eliminate has read it, so the next move's check starts from false.
		WereTilesMatch = false;
		eliminateAndDestroyObjectCoroutineCount = 0;
		for (int i = 0; i < 6; i++)
		{
			StartCoroutine(EliminateAndDestroyObjectCoroutine(i));
		}
		while (eliminateAndDestroyObjectCoroutineCount != 0)
		{
			yield return null;
		}
		// Brings each remaining movable object in line with its cell's final number.
		for (int i = 0; i < 6; i++)
		{
			if (TileNumberIsMovable(allTiles, i))
			{
				UpdateTileObject(allMovableTileObjects[i], allTiles, i);
			}
		}
		if (MovableTileIsZero())
		{
			State = GameState.Clear;
		}
		else
		{
			State = GameState.Playing;
		}
	}

	private bool TileNumberIsMovable(Tile[,] tile, int i)
	{
		return (allTiles[i].Number >= -4 && allTiles[i].Number != 0) ||
			   (allTiles[i].Number == -11 || allTiles[i].Number == -12) ? true : false;
	}

	/// <summary>
	/// Movable numbers are the non-zero values from -4 upward, plus -11 and -12; for example 2 and
	/// -3 are movable, while 0 and -5 are not.
	/// </summary>
	private bool TileNumberIsMovable(Tile[] LineOfTiles, int i)
	{
		return (LineOfTiles[i].Number >= -4 && LineOfTiles[i].Number != 0) ||
			   (LineOfTiles[i].Number == -11 || LineOfTiles[i].Number == -12) ? true : false;
	}

	/// <summary>
	/// False for -5 to -10, the values placed on the fixed layer; true for every other value, 0
	/// included.
	/// </summary>
	private bool TileNumberIsNotStaticType(Tile[] LineOfTiles, int i)
	{
		return (LineOfTiles[i].Number != -5 && LineOfTiles[i].Number != -6 && LineOfTiles[i].Number != -7 &&
				LineOfTiles[i].Number != -8 && LineOfTiles[i].Number != -9 && LineOfTiles[i].Number != -10)
				? true : false;
	}

	/// <summary>
	/// Whether cell i holds a piece that may slide in the oneWay direction: non-zero, not a fixed
	/// value, not tagged "Static Tile", and without an arrow tag pointing another way.
	/// </summary>
	private bool TileIsMovableAndTagIsItSelfOrOneWay(Tile[] LineOfTiles, int i, string oneWay)
	{
		return LineOfTiles[i].Number != 0 && TileNumberIsNotStaticType(LineOfTiles, i) &&
			TileTagIsNotStaticTypeExceptOneWay(LineOfTiles, i, oneWay) ? true : false;
	}

	/// <summary>
	/// False for a "Static Tile" tag, for an arrow tag other than oneWay, or when oneWay is not one
	/// of the four arrows; true for the matching arrow or for any other tag.
	/// </summary>
	private bool TileTagIsNotStaticTypeExceptOneWay(Tile[] LineOfTiles, int i, string oneWay)
	{
		if (LineOfTiles[i].tag != "Static Tile")
		{
			switch (oneWay)
			{
				case "▲":
					return (LineOfTiles[i].tag != "▼" && LineOfTiles[i].tag != "◄" &&
							LineOfTiles[i].tag != "►") ? true : false;
				case "▼":
					return (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "◄" &&
							LineOfTiles[i].tag != "►") ? true : false;
				case "◄":
					return (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "▼" &&
							LineOfTiles[i].tag != "►") ? true : false;
				case "►":
					return (LineOfTiles[i].tag != "▲" && LineOfTiles[i].tag != "▼" &&
							LineOfTiles[i].tag != "◄") ? true : false;
				default:
					return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Like the check above but without the static test: true unless the tile's tag is an arrow
	/// other than oneWay, and an unknown oneWay always gives true.
	/// </summary>
	private bool TileTagIfHaveOneWayIsThat(Tile[] LineOfTiles, int i, string oneWay)
	{
		switch (oneWay)
		{
			case "▲":
				return (LineOfTiles[i].tag == "▼" || LineOfTiles[i].tag == "◄" ||
						LineOfTiles[i].tag == "►") ? false : true;
			case "▼":
				return (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "◄" ||
						LineOfTiles[i].tag == "►") ? false : true;
			case "◄":
				return (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "▼" ||
						LineOfTiles[i].tag == "►") ? false : true;
			case "►":
				return (LineOfTiles[i].tag == "▲" || LineOfTiles[i].tag == "▼" ||
						LineOfTiles[i].tag == "◄") ? false : true;
			default:
				return true;
		}
	}

	/// <summary>
	/// True when no cell holds a movable number; zeros and fixed values do not count.
	/// </summary>
	private bool MovableTileIsZero()
	{
		int count = 0;
		for (int i = 0; i < 6; i++)
		{
			if (TileNumberIsMovable(allTiles, i))
			{
				count++;
			}
		}
		if (count == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies the number and empties the source cell; the objects are moved separately by the
	/// animation coroutines.
	/// </summary>
	private void MoveTileFromTo(Tile[] LineOfTiles, int from, int to)
	{
		LineOfTiles[to].Number = LineOfTiles[from].Number;
		LineOfTiles[from].Number = 0;
	}

	/// <summary>
	/// Doubles the target and empties the source, so two 1s become a 2 in the target cell.
	/// </summary>
	private void MergeTileFromTo(Tile[] LineOfTiles, int from, int to)
	{
		LineOfTiles[to].Number *= 2;
		LineOfTiles[from].Number = 0;
	}

	/// <summary>
	/// Records that the object starting at cell i+j+1 ends at cell i, where j is how far the piece
	/// has already slid.
	/// </summary>
	private void UpdateStartEndPositionOfLeftMoveRow(Tile[] LineOfTiles, int i, int j)
	{
		startPosition[i + j + 1] = LineOfTiles[i + j + 1].transform;
		endPosition[i + j + 1] = LineOfTiles[i].transform;
	}

	/// <summary>
	/// Mirror of the left version: the object starting at cell i-j-1 ends at cell i.
	/// </summary>
	private void UpdateStartEndPositionOfRightMoveRow(Tile[] LineOfTiles, int i, int j)
	{
		startPosition[i - j - 1] = LineOfTiles[i - j - 1].transform;
		endPosition[i - j - 1] = LineOfTiles[i].transform;
	}

	/// <summary>
	/// A cell can receive a piece if it is empty, holds -9, or holds the given value; left moves
	/// pass -7 and right moves pass -8.
	/// </summary>
	private bool TileOrOneWayTileIsReplaceable(Tile[] LineOfTiles, int i, int oneWayNmuber)
	{
		if (LineOfTiles[i].Number == 0 || LineOfTiles[i].Number == -9 ||
			LineOfTiles[i].Number == oneWayNmuber)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scans left to right. step counts how far the current object has travelled, so its live slot
	/// is i+step, and it is cached under its landing cell.
	/// </summary>
	private void MakeRowMoveLeft()
	{
		// Trace with row 1,0,1,0,0,0 and no blocking tags: at i=0 cell 0 keeps its own object. At
		// i=1 the 1 from cell 2 slides to cell 1 (step 1), and since cells 0 and 1 now both hold
		// 1, i is set back to revisit i=0. There the merge branch turns cell 0 into a 2, records
		// object 2 as ending at cell 0, and caches it under cell 0.
		int step = 0;
		for (int i = 0; i < (allTiles.Length - 1); i++)
		{
			if (TileOrOneWayTileIsReplaceable(allTiles, i, -7) &&
				TileIsMovableAndTagIsItSelfOrOneWay(allTiles, i + 1, "◄"))
			{
				MoveTileFromTo(allTiles, i + 1, i);
				UpdateStartEndPositionOfLeftMoveRow(allTiles, i, step);
				step++;
				if (i == 0)
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i + step];
					step = 0;
				}
				else if (TileOrOneWayTileIsReplaceable(allTiles, (i - 1), -7) ||
						 allTiles[i - 1].Number == 1 && allTiles[i].Number == 1)
				{
					if (allTiles[i].tag != "Static Tile" &&
						TileTagIfHaveOneWayIsThat(allTiles, (i - 1), "◄"))
					{
						// i-2 plus the loop's i++ revisits cell i-1, so the same piece keeps
						// sliding or merges, with step still counting its distance.
						i = i - 2;
					}
					else
					{
						cacheAllMovableTileObjects[i] = allMovableTileObjects[i + step];
						step = 0;
					}
				}
				else
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i + step];
					step = 0;
				}
			}
			else if (allTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(allTiles, i, "◄") &&
					 allTiles[i + 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(allTiles, i + 1, "◄"))
			{
				MergeTileFromTo(allTiles, i + 1, i);
				UpdateStartEndPositionOfLeftMoveRow(allTiles, i, step);
				step++;
				if (step == 1)
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i];
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i + step];
				}
				else
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i + step];
				}
				step = 0;
			}
			else
			{
				// Nothing moves into cell i, so a movable object there stays put. On the last
				// pair, cell i+1 is also kept, because the loop stops before visiting it.
				if (TileNumberIsMovable(allTiles, i))
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i];
				}
				if (i == (allTiles.Length - 2) && TileNumberIsMovable(allTiles, i + 1))
				{
					cacheAllMovableTileObjects[i + 1] = allMovableTileObjects[i + 1];
				}
			}
		}
	}

	/// <summary>
	/// Mirror of MakeRowMoveLeft, scanning from the right with -8 and the ► tag; step counts the
	/// distance leftward, so the live slot is i-step.
	/// </summary>
	private void MakeRowMoveRight()
	{
		int step = 0;
		for (int i = (allTiles.Length - 1); i > 0; i--)
		{
			if (TileOrOneWayTileIsReplaceable(allTiles, i, -8) && TileIsMovableAndTagIsItSelfOrOneWay(allTiles, i - 1, "►"))
			{
				MoveTileFromTo(allTiles, i - 1, i);
				UpdateStartEndPositionOfRightMoveRow(allTiles, i, step);
				step++;
				if (i == (allTiles.Length - 1))
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i - step];
					step = 0;
				}
				else if (TileOrOneWayTileIsReplaceable(allTiles, (i + 1), -8) ||
						 allTiles[i + 1].Number == 1 && allTiles[i].Number == 1)
				{
					if (allTiles[i].tag != "Static Tile" && TileTagIfHaveOneWayIsThat(allTiles, (i + 1), "►"))
					{
						// i+2 plus the loop's i-- revisits cell i+1.
						i = i + 2;
					}
					else
					{
						cacheAllMovableTileObjects[i] = allMovableTileObjects[i - step];
						step = 0;
					}
				}
				else
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i - step];
					step = 0;
				}
			}
			else if (allTiles[i].Number == 1 && TileTagIfHaveOneWayIsThat(allTiles, i, "►") &&
					 allTiles[i - 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay(allTiles, i - 1, "►"))
			{
				MergeTileFromTo(allTiles, i - 1, i);
				UpdateStartEndPositionOfRightMoveRow(allTiles, i, step);
				step++;
				if (step == 1)
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i];
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i - step];
				}
				else
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i - step];
				}
				step = 0;
			}
			else
			{
				if (TileNumberIsMovable(allTiles, i))
				{
					cacheAllMovableTileObjects[i] = allMovableTileObjects[i];
				}
				if (i == 1 && TileNumberIsMovable(allTiles, i - 1))
				{
					cacheAllMovableTileObjects[i - 1] = allMovableTileObjects[i - 1];
				}
			}
		}
	}

	/// <summary>
	/// After the slide, finds pairs of movable objects that ended closer than
	/// distBetweenStartAndTarget, pools the one with the lower index and plays Merge on the other.
	/// In the 1,0,1 trace both objects 0 and 2 sit on cell 0, so object 0 is pooled and object 2
	/// merges and takes the look of the cell now holding 2.
	/// </summary>
	private IEnumerator MergeAndDestroyObjectAfterMoveLeftCoroutine()
	{
		for (int i = 0; i < 6; i++)
		{
			if (allMovableTileObjects[i] != null)
			{
				for (int j = (i + 1); j < 6; j++)
				{
					if (allMovableTileObjects[i] != null && allMovableTileObjects[j] != null)
					{
						Vector3 currentDistance = (allMovableTileObjects[i].transform.position - allMovableTileObjects[j].transform.position);
						if (currentDistance.magnitude < distBetweenStartAndTarget)
						{
							TileObjectPool.instance.BackToPool(allMovableTileObjects[i]);
							allMovableTileObjects[i] = null;
							// Raised before the first yield, so MoveCoroutine's wait already sees
							// it.
							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects[j].GetComponent<Animator>();
							anim.Play("Merge");
							AudioManager.Instance.PlaySound("Merge");
							// One frame passes so the Merge state is current before it is polled
							// below.
							yield return null;
							// Looks for a cell holding 2 under the merged object, because a merge
							// of two 1s always produces 2.
							for (int m = 0; m < 6; m++)
							{
								if (allTiles[m].Number == 2)
								{
									if ((allTiles[m].transform.position - allMovableTileObjects[j].transform.position).magnitude < distBetweenStartAndTarget)
									{
										UpdateTileObject(allMovableTileObjects[j], allTiles, m);
									}
								}
							}
							while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge"))
							{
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
	/// Mirror of the left version, scanning from the right and pooling the object with the higher
	/// index, the one already in the target cell.
	/// </summary>
	private IEnumerator MergeAndDestroyObjectAfterMoveRightCoroutine()
	{
		for (int i = 5; i >= 0; i--)
		{
			if (allMovableTileObjects[i] != null)
			{
				for (int j = (i - 1); j >= 0; j--)
				{
					if (allMovableTileObjects[i] != null && allMovableTileObjects[j] != null)
					{
						Vector3 currentDistance = (allMovableTileObjects[i].transform.position - allMovableTileObjects[j].transform.position);
						if (currentDistance.magnitude < distBetweenStartAndTarget)
						{
							TileObjectPool.instance.BackToPool(allMovableTileObjects[i]);
							allMovableTileObjects[i] = null;
							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects[j].GetComponent<Animator>();
							anim.Play("Merge");
							AudioManager.Instance.PlaySound("Merge");
							yield return null;
							for (int m = 0; m < 6; m++)
							{
								if (allTiles[m].Number == 2)
								{
									if ((allTiles[m].transform.position - allMovableTileObjects[j].transform.position).magnitude
										< distBetweenStartAndTarget)
									{
										UpdateTileObject(allMovableTileObjects[j], allTiles, m);
									}
								}
							}
							while (anim.GetCurrentAnimatorStateInfo(0).IsName("Merge"))
							{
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
	/// For the cell between i-1 and i+1, true when the left holds 2 and the right holds 1; requires
	/// 1 ≤ i ≤ Length-2.
	/// </summary>
	private bool LeftHandIsGreaterThanRightHand(Tile[] LineOfTiles, int i)
	{
		return (LineOfTiles[i - 1].Number == 2 && LineOfTiles[i + 1].Number == 1) ? true : false;
	}

	private bool LeftHandIsLessThanRightHand(Tile[] LineOfTiles, int i)
	{
		return (LineOfTiles[i - 1].Number == 1 && LineOfTiles[i + 1].Number == 2) ? true : false;
	}

	/// <summary>
	/// True when both neighbours hold 1 or both hold 2.
	/// </summary>
	private bool LeftHandIsEqualToRightHand(Tile[] LineOfTiles, int i)
	{
		return (LineOfTiles[i - 1].Number == 1 && LineOfTiles[i + 1].Number == 1) ||
			   (LineOfTiles[i - 1].Number == 2 && LineOfTiles[i + 1].Number == 2) ? true : false;
	}

	private void AddMatchedTileToList(Tile[] LineOfTiles, int i)
	{
		matchedTiles.Add(LineOfTiles[i - 1]);
		matchedTiles.Add(LineOfTiles[i]);
		matchedTiles.Add(LineOfTiles[i + 1]);
	}

	/// <summary>
	/// Tests each inner cell 1–4, since the end cells lack a neighbour pair. A -3 needs 1 on the
	/// left and 2 on the right, a -4 needs 2 then 1, and a -12 needs equal neighbours. Each match
	/// adds the triple and sets WereTilesMatch.
	/// </summary>
	private void CheckRowTileRelevance(Tile[] LineOfTiles)
	{
		for (int i = 1; i < (LineOfTiles.Length - 1); i++)
		{
			if (LineOfTiles[i].Number == -3 && LeftHandIsLessThanRightHand(LineOfTiles, i))
			{
				AddMatchedTileToList(LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles[i].Number == -4 && LeftHandIsGreaterThanRightHand(LineOfTiles, i))
			{
				AddMatchedTileToList(LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles[i].Number == -12 && LeftHandIsEqualToRightHand(LineOfTiles, i))
			{
				AddMatchedTileToList(LineOfTiles, i);
				WereTilesMatch = true;
			}
		}
	}

	/// <summary>
	/// Duplicates are removed first because triples can overlap: row 1,-3,2,-4,1 matches cells 0–2
	/// and 2–4, so cell 2 appears twice, and five cells are zeroed. The list ends empty.
	/// </summary>
	private void Eliminate()
	{
		CheckRowTileRelevance(allTiles);
		if (WereTilesMatch)
		{
			State = GameState.Eliminating;
			AudioManager.Instance.PlaySound("Eliminate");
			for (int i = 0; i < matchedTiles.Count; i++)
			{
				for (int j = (matchedTiles.Count - 1); j > i; j--)
				{
					if (matchedTiles[i] == matchedTiles[j])
					{
						matchedTiles.RemoveAt(j);
					}
				}
			}
			// Runs backwards so that RemoveAt does not shift the indices still to be visited.
			for (int i = (matchedTiles.Count - 1); i >= 0; i--)
			{
				matchedTiles[i].Number = 0;
				matchedTiles.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Moves the object starting at cell i toward endPosition[i], using moveFraction plus 0.01 more
	/// each frame; with moveFraction 0.2 the frames use 0.2, 0.21, 0.22. Once within the threshold
	/// it snaps onto the cell and takes the look of the cell within 0.1 units.
	/// </summary>
	private IEnumerator TileMoveAnimationCoroutine(int i)
	{
		if (endPosition[i] != null)
		{
			float speedCorrectionFactor = 0;
			// Raised before the first yield, so MoveCoroutine's wait already sees it.
			tileMoveAnimationCoroutineRunningCount++;
			while ((allMovableTileObjects[i].transform.position - endPosition[i].position).magnitude > distBetweenStartAndTarget)
			{
				float deltaDistance = (allMovableTileObjects[i].transform.position - endPosition[i].position).magnitude;
				allMovableTileObjects[i].transform.position = Vector2.Lerp(allMovableTileObjects[i].transform.position,
													   endPosition[i].position, (moveFraction + speedCorrectionFactor));
				speedCorrectionFactor += 0.01f;
				if (deltaDistance < distBetweenStartAndTarget)
				{
					allMovableTileObjects[i].transform.position = endPosition[i].position;
				}
				else
				{
					yield return null;
				}
			}
			allMovableTileObjects[i].transform.position = endPosition[i].position;
			for (int j = 0; j < 6; j++)
			{
				if ((allTiles[j].transform.position - allMovableTileObjects[i].transform.position).magnitude < 0.1f)
				{
					UpdateTileObject(allMovableTileObjects[i], allTiles, j);
				}
			}
			tileMoveAnimationCoroutineRunningCount--;
		}
	}

	/// <summary>
	/// Plays Eliminate on the object in cell i when that cell is now 0 or -5 to -9, staggered by
	/// i/20 seconds so cell 3 waits 0.15 s. It then waits for the Empty state and resets to Idle,
	/// so a reused pooled object starts from Idle, before pooling the object.
	/// </summary>
	private IEnumerator EliminateAndDestroyObjectCoroutine(int i)
	{
		if (allMovableTileObjects[i] != null)
		{
			if (allTiles[i].Number == 0 || (allTiles[i].Number <= -5 && allTiles[i].Number >= -9))
			{
				eliminateAndDestroyObjectCoroutineCount++;
				Animator anim = allMovableTileObjects[i].GetComponent<Animator>();
				yield return new WaitForSeconds(i / 20f);
				anim.Play("Eliminate");
				while (!anim.GetCurrentAnimatorStateInfo(0).IsName("Empty"))
				{
					yield return null;
				}
				anim.Play("Idle");
				TileObjectPool.instance.BackToPool(allMovableTileObjects[i]);
				allMovableTileObjects[i] = null;
				eliminateAndDestroyObjectCoroutineCount--;
			}
		}
	}

	/// <summary>
	/// Runs one demo move: waits for Playing, pauses, sends path[i], then waits until the move ends
	/// in Playing or Clear. Move sets State to Moving before returning, so the last loop does not
	/// exit on the old Playing value.
	/// </summary>
	private IEnumerator RunCoroutine(int i)
	{
		RunIsOver = false;
		while (State != GameState.Playing)
		{
			yield return null;
		}
		yield return new WaitForSeconds(intervalTimeInAutoPlay);
		GoMoveDriection(path[i]);
		while (State != GameState.Playing && State != GameState.Clear)
		{
			yield return null;
		}
		RunIsOver = true;
	}

	/// <summary>
	/// Maps U, D, L and R to directions; any other character does nothing.
	/// </summary>
	private void GoMoveDriection(char moveDirection)
	{
		switch (moveDirection)
		{
			case 'U':
				Move(MoveDriection.Up);
				break;
			case 'D':
				Move(MoveDriection.Down);
				break;
			case 'L':
				Move(MoveDriection.Left);
				break;
			case 'R':
				Move(MoveDriection.Right);
				break;
			default:
				break;
		}
	}
}
