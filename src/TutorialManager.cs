/*
 * Runs a 6x6 sliding-tile tutorial board in Unity. On start it finds its scene objects, fades the
 * board in and lays out the current page's blueprint as pooled tile objects. A swipe goes through
 * Move: the Make* methods shift or merge tile numbers line by line, then the pooled objects are
 * animated to the cells recorded in endPosition, overlapping objects are merged, matched triples
 * are eliminated and the visuals are resynced. Logical numbers live in allTiles, rows and columns,
 * which share the same Tile instances; visuals live in allMovableTileObjects and
 * allFixedTileObjects, with cacheAllMovableTileObjects holding re-indexed objects during a swipe.
 * Coroutines coordinate through running counters and the State field, and page buttons stop all
 * coroutines and rebuild the board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Lean.Localization;
using ExtensionMethods;

/// <summary>
/// The Range fields below are inspector tuning values; the rest of the state is private and built
/// in Awake and Start.
/// </summary>
public class TutorialManager : MonoBehaviour {
	/// <summary>
	/// Pause in seconds after creating a tile object whenever notGenerateTileCount is even, so a
	/// pause happens at most once every two cells.
	/// </summary>
	[Range(0f, 1f)]
	public float waitBetweenGenerateTile;

	/// <summary>
	/// Seconds to wait after a merge or elimination before MoveCoroutine calls RestartButtonHandler
	/// to rebuild the page.
	/// </summary>
	[Range(0f, 2f)]
	public float waitBeforeReset;

	/// <summary>
	/// Base Lerp factor for TileMoveAnimationCoroutine. Each frame adds 0.01, so a value of 0.3
	/// closes 30%, then 31%, then 32% of the remaining gap.
	/// </summary>
	[Range(0f, 1f)]
	public float moveFraction;

	/// <summary>
	/// World-space distance with two roles: a sliding object counts as arrived once it is closer
	/// than this to its target, and two objects in one line that are closer than this are treated
	/// as merged.
	/// </summary>
	[Range(0f, 5f)]
	public float distBetweenStartAndTarget;

	[Range(0f, 2f)]
	public float waitBeforePopUpClearPanel;

	[Range(0f, 1f)]
	public float intervalTimeInAutoPlay;

	/// <summary>
	/// Gates input. Page buttons and the restart act only in Playing; generation sets Generating
	/// and swipes set Moving until they finish.
	/// </summary>
	public GameState State;

	CanvasGroup board;
	Tile[] allTilesOneDim;
	GameObject previousPageButton;
	GameObject nextPageButton;
	GameObject movableTileObjects;
	GameObject fixedTileObjects;

	/// <summary>
	/// Pooled visuals for movable tiles, indexed [row, col] like allTiles; null means no movable
	/// object at that cell.
	/// </summary>
	GameObject[,] allMovableTileObjects = new GameObject[6, 6];
	/// <summary>
	/// Per-swipe scratch grid. The Make* methods store the object that should end up at each cell,
	/// and MoveCoroutine copies the whole grid back into allMovableTileObjects once a move commits.
	/// </summary>
	GameObject[,] cacheAllMovableTileObjects = new GameObject[6, 6];
	/// <summary>
	/// Visuals for fixed tiles. They are created only on a full reset and kept across restarts of
	/// the same page.
	/// </summary>
	GameObject[,] allFixedTileObjects = new GameObject[6, 6];

	/// <summary>
	/// Filled by indRow/indCol in InitializeAllTiles; the authoritative numbers and tags for every
	/// cell.
	/// </summary>
	Tile[,] allTiles = new Tile[6, 6];

	List<Tile[]> columns = new List<Tile[]> ();
	List<Tile[]> rows = new List<Tile[]> ();
	List<Tile> matchedTiles = new List<Tile> ();
	/// <summary>
	/// Row-major list, so tileListInBoard[r * 6 + c] is allTiles[r, c].
	/// </summary>
	List<Tile> tileListInBoard = new List<Tile> ();
	/// <summary>
	/// Cell indices 0..35, shuffled to set the order in which generation reveals cells.
	/// </summary>
	List<int> numberList = new List<int> ();
	/// <summary>
	/// Flattened blueprint of the current page. Generation appends to it, and page buttons clear it
	/// first.
	/// </summary>
	List<int> numberListInBluePrint = new List<int> ();

	/// <summary>
	/// Set by any Make* step that moves or merges a tile. It gates the move sound, the commit of
	/// the cache and the new snapshot.
	/// </summary>
	bool moveMade;
	bool MoveComplete;
	bool WereTilesMatch;

	/// <summary>
	/// Counts down from 36 as generation handles each cell; GenerateAndRunCoroutineWithDestroy
	/// waits for zero.
	/// </summary>
	int notGenerateTileCount;
	int[,] tilesNumberRecord;

	/// <summary>
	/// Each animation coroutine increments its counter when it starts real work and decrements it
	/// when done; MoveCoroutine polls for zero before the next phase.
	/// </summary>
	int tileMoveAnimationCoroutineRunningCount;
	int tileMergeAnimationCoroutineRunningCount;
	int eliminateAndDestroyObjectCoroutineCount;

	/// <summary>
	/// History of number snapshots. It restarts with one entry per generated page and gains one per
	/// committed swipe.
	/// </summary>
	List<int[,]> TilesNumberRecordList = new List<int[,]> ();

	Color32 transparent = new Color32 (0, 0, 0, 0);

	/// <summary>
	/// Captured once in Awake; ResizeText uses height / width to pick font sizes.
	/// </summary>
	float screenHeight;
	float screenWidth;

	LeanLocalizedText tutorialTitleLocalizedText;
	LeanLocalizedText tutorialDescriptionLocalizedText;
	Text goalDescriptionText;
	Text tutorialDescriptionText;
	Text hintDescriptionText;
	Text runDescriptionText;
	Image prefabTileImage;
	Image prefabMarkedCellImage;
	Image prefabStateMark;

	Transform[,] startPosition;
	/// <summary>
	/// Indexed by an object's starting cell. A non-null entry means that object slides to this
	/// transform on the current swipe.
	/// </summary>
	Transform[,] endPosition;

	Animator panelAnim;
	Animator animMainField;
	Animator animGoalTutorial;
	Animator animToolsTutorial;

	/// <summary>
	/// Caches scene references by object name. GameObject.Find returns null for a missing name, so
	/// the chained GetComponent calls throw if any of these objects is absent.
	/// </summary>
	void Awake () {
		Application.targetFrameRate = PublicInfo.AllFrameRate;

		screenHeight = Screen.height;
		screenWidth = Screen.width;
		// Collects every Tile in the scene. InitializeAllTiles places each by indRow/indCol, so
		// the scene is expected to hold one Tile per cell of the 6x6 grid.
		allTilesOneDim = FindObjectsOfType<Tile> ();

		board = GameObject.Find ("Board").GetComponent<CanvasGroup> ();
		previousPageButton = GameObject.Find ("PreviousPageButton");
		nextPageButton = GameObject.Find ("NextPageButton");
		fixedTileObjects = GameObject.Find ("FixedTileObjects");
		movableTileObjects = GameObject.Find ("MovableTileObjects");

		panelAnim = GameObject.Find ("Panel").GetComponent<Animator> ();
		animMainField = GameObject.Find ("MainField").GetComponent<Animator> ();
		animGoalTutorial = GameObject.Find ("GoalTutorial").GetComponent<Animator> ();
		animToolsTutorial = GameObject.Find ("ToolsTutorial").GetComponent<Animator> ();

		goalDescriptionText = GameObject.Find ("GoalDescriptionText").GetComponent<Text> ();
		tutorialDescriptionText = GameObject.Find ("TutorialDescriptionText").GetComponent<Text> ();
		hintDescriptionText = GameObject.Find ("HintDescriptionText").GetComponent<Text> ();
		runDescriptionText = GameObject.Find ("RunDescriptionText").GetComponent<Text> ();
		tutorialTitleLocalizedText = GameObject.Find ("TutorialTitleText").GetComponent<LeanLocalizedText> ();
		// The same TutorialDescriptionText object supplies both the Text that ResizeText sizes and
		// the LeanLocalizedText whose phrase name picks its content.
		tutorialDescriptionLocalizedText = GameObject.Find ("TutorialDescriptionText").GetComponent<LeanLocalizedText> ();
	}

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so setup can wait across frames: initialise,
	/// wait for the Panel intro, fade the board in, then build the first page.
	/// </summary>
	IEnumerator Start () {
		State = GameState.Initializing;

		// Records the first tutorial visit; this flag is only ever raised to 1.
		if (PlayerPrefs.GetInt (string.Format ("FirstLoadTutorial")) == 0) {
			PlayerPrefs.SetInt (string.Format ("FirstLoadTutorial"), 1);
		}

		// Only a stored 1 unmutes. A missing key reads as 0 and leaves audio muted.
		if (PlayerPrefs.GetInt ("AudioListenerVolume") == 1) {
			AudioListener.volume = 1;
		} else {
			AudioListener.volume = 0;
		}

		// There is no page before 1, so the back button is hidden there.
		if (Tutorial.tutorial.Id > 1) {
			previousPageButton.SetActive (true);
		} else {
			previousPageButton.SetActive (false);
		}

		// Both side panels start in OutIdle; page handlers later swipe them in and out.
		animGoalTutorial.Play ("OutIdle");
		animToolsTutorial.Play ("OutIdle");

		board.alpha = 0;
		// Phrase names are keyed by page number; for example, page 3 uses TutorialTitle_3 and
		// TutorialDescription_3.
		tutorialTitleLocalizedText.PhraseName = string.Format ("TutorialTitle_{0}", Tutorial.tutorial.Id);
		tutorialDescriptionLocalizedText.PhraseName = string.Format ("TutorialDescription_{0}", Tutorial.tutorial.Id);
		ResizeText ();

		// Must run before any generation, since it builds rows, columns and tileListInBoard, which
		// every later step indexes. It appends to those lists, so it runs once here.
		InitializeAllTiles ();

		while (!panelAnim.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
			yield return null;
		}
		StartCoroutine (FadeBoardFromTo (0, 1));

		// The exact comparison works because FadeBoardFromTo ends by assigning curve.Evaluate(1),
		// the last key value.
		while (board.alpha != 1) {
			yield return null;
		}
		// The first build passes IsResetAll true, so fixed-tile objects are created as well as
		// movable ones.
		StartCoroutine (GenerateAndRunCoroutineWithDestroy (Tutorial.tutorial, true));
	}

	#region Setup
	/// <summary>
	/// Builds lookups over the same Tile instances: allTiles by [row, col], columns[c] listing
	/// column c from row 0 to 5, and rows[r] listing row r from column 0 to 5. Because the arrays
	/// share references, a Number written through a line array is also seen in allTiles.
	/// </summary>
	void InitializeAllTiles () {
		for (int i = 0; i < allTilesOneDim.Length; i++) {
			allTilesOneDim [i].Number = 0;
			allTiles [allTilesOneDim [i].indRow, allTilesOneDim [i].indCol] = allTilesOneDim [i];
		}

		// Index 0 of each column is row 0, so Up moves toward index 0 and Down toward index 5.
		columns.Add (new Tile[] { allTiles [0, 0], allTiles [1, 0], allTiles [2, 0], allTiles [3, 0], allTiles [4, 0], allTiles [5, 0] });
		columns.Add (new Tile[] { allTiles [0, 1], allTiles [1, 1], allTiles [2, 1], allTiles [3, 1], allTiles [4, 1], allTiles [5, 1] });
		columns.Add (new Tile[] { allTiles [0, 2], allTiles [1, 2], allTiles [2, 2], allTiles [3, 2], allTiles [4, 2], allTiles [5, 2] });
		columns.Add (new Tile[] { allTiles [0, 3], allTiles [1, 3], allTiles [2, 3], allTiles [3, 3], allTiles [4, 3], allTiles [5, 3] });
		columns.Add (new Tile[] { allTiles [0, 4], allTiles [1, 4], allTiles [2, 4], allTiles [3, 4], allTiles [4, 4], allTiles [5, 4] });
		columns.Add (new Tile[] { allTiles [0, 5], allTiles [1, 5], allTiles [2, 5], allTiles [3, 5], allTiles [4, 5], allTiles [5, 5] });

		// Index 0 of each row is column 0, so Left moves toward index 0 and Right toward index 5.
		rows.Add (new Tile[] { allTiles [0, 0], allTiles [0, 1], allTiles [0, 2], allTiles [0, 3], allTiles [0, 4], allTiles [0, 5] });
		rows.Add (new Tile[] { allTiles [1, 0], allTiles [1, 1], allTiles [1, 2], allTiles [1, 3], allTiles [1, 4], allTiles [1, 5] });
		rows.Add (new Tile[] { allTiles [2, 0], allTiles [2, 1], allTiles [2, 2], allTiles [2, 3], allTiles [2, 4], allTiles [2, 5] });
		rows.Add (new Tile[] { allTiles [3, 0], allTiles [3, 1], allTiles [3, 2], allTiles [3, 3], allTiles [3, 4], allTiles [3, 5] });
		rows.Add (new Tile[] { allTiles [4, 0], allTiles [4, 1], allTiles [4, 2], allTiles [4, 3], allTiles [4, 4], allTiles [4, 5] });
		rows.Add (new Tile[] { allTiles [5, 0], allTiles [5, 1], allTiles [5, 2], allTiles [5, 3], allTiles [5, 4], allTiles [5, 5] });

		// In row-major order, index 14 is row 2, column 2; this matches how generation flattens
		// the blueprint.
		for (int r = 0; r < 6; r++) {
			for (int c = 0; c < 6; c++) {
				tileListInBoard.Add (allTiles [r, c]);
			}
		}
	}

	/// <summary>
	/// Fills numberList with length - start consecutive values that always begin at 0;
	/// GenerateNumberList(0, 36) gives 0 through 35, one per cell.
	/// </summary>
	void GenerateNumberList (int start, int length) {
		numberList.Clear ();
		for (int i = 0; i < length - start; i++) {
			numberList.Add (i);
		}
	}

	/// <summary>
	/// Sets fontSize, resizeTextMinSize and resizeTextMaxSize together, so best fit cannot move a
	/// pinned size. Languages not listed keep the scene's sizes.
	/// </summary>
	void ResizeText () {
		if (LeanLocalization.CurrentLanguage == "English") {
			// Aspect is height over width. For example, 2048x1536 is about 1.33 and takes this
			// branch, 1920x1080 is about 1.78 and takes the final else, and 2436x1125 is about
			// 2.17 and takes the next branch.
			if (screenHeight / screenWidth < 1.51) {
				tutorialDescriptionText.fontSize = 32;
				tutorialDescriptionText.resizeTextMinSize = 32;
				tutorialDescriptionText.resizeTextMaxSize = 32;

				goalDescriptionText.fontSize = 32;
				goalDescriptionText.resizeTextMinSize = 32;
				goalDescriptionText.resizeTextMaxSize = 32;
			} else if (screenHeight / screenWidth > 1.99) {
				tutorialDescriptionText.fontSize = 35;
				tutorialDescriptionText.resizeTextMinSize = 35;
				tutorialDescriptionText.resizeTextMaxSize = 35;

				goalDescriptionText.fontSize = 30;
				goalDescriptionText.resizeTextMinSize = 30;
				goalDescriptionText.resizeTextMaxSize = 30;
			} else {
				tutorialDescriptionText.fontSize = 35;
				tutorialDescriptionText.resizeTextMinSize = 35;
				tutorialDescriptionText.resizeTextMaxSize = 35;

				goalDescriptionText.fontSize = 30;
				goalDescriptionText.resizeTextMinSize = 30;
				goalDescriptionText.resizeTextMaxSize = 30;
			}
			// English hint and run texts use 35 whatever the aspect ratio.
			hintDescriptionText.fontSize = 35;
			hintDescriptionText.resizeTextMinSize = 35;
			hintDescriptionText.resizeTextMaxSize = 35;

			runDescriptionText.fontSize = 35;
			runDescriptionText.resizeTextMinSize = 35;
			runDescriptionText.resizeTextMaxSize = 35;
		} else if (LeanLocalization.CurrentLanguage == "Traditional Chinese" || LeanLocalization.CurrentLanguage == "Simplified Chinese") {
			tutorialDescriptionText.fontSize = 40;
			tutorialDescriptionText.resizeTextMinSize = 40;
			tutorialDescriptionText.resizeTextMaxSize = 40;

			goalDescriptionText.fontSize = 36;
			goalDescriptionText.resizeTextMinSize = 36;
			goalDescriptionText.resizeTextMaxSize = 36;

			hintDescriptionText.fontSize = 40;
			hintDescriptionText.resizeTextMinSize = 40;
			hintDescriptionText.resizeTextMaxSize = 40;

			runDescriptionText.fontSize = 40;
			runDescriptionText.resizeTextMinSize = 40;
			runDescriptionText.resizeTextMaxSize = 40;
		} else if (LeanLocalization.CurrentLanguage == "Japanese") {
			goalDescriptionText.fontSize = 30;
			goalDescriptionText.resizeTextMinSize = 30;
			goalDescriptionText.resizeTextMaxSize = 30;

			hintDescriptionText.fontSize = 32;
			hintDescriptionText.resizeTextMinSize = 32;
			hintDescriptionText.resizeTextMaxSize = 40;

			runDescriptionText.fontSize = 32;
			runDescriptionText.resizeTextMinSize = 32;
			runDescriptionText.resizeTextMaxSize = 40;
		}
	}

	/// <summary>
	/// Fades the board's CanvasGroup along a straight two-key curve. Time grows by twice deltaTime,
	/// so the fade lasts about half a second.
	/// </summary>
	IEnumerator FadeBoardFromTo (float from, float to) {
		AnimationCurve curve = new AnimationCurve (new Keyframe (0, from), new Keyframe (1, to));
		float time = 0;
		while (time < 1) {
			board.alpha = curve.Evaluate (time);
			time += Time.deltaTime * 2;
			yield return null;
		}
		// The loop's last evaluation is at a time below 1, so this snaps alpha to the exact
		// target, which Start's wait relies on.
		board.alpha = curve.Evaluate (1);
	}
	#endregion

	#region Button
	/// <summary>
	/// Steps back one page. Playing means no generation or slide is running, and StopAllCoroutines
	/// also cancels any automatic reset that MoveCoroutine is still waiting on.
	/// </summary>
	public void PreviousPageButtonHandler () {
		if (Tutorial.tutorial.Id > 1 && State == GameState.Playing) {
			StopAllCoroutines ();
			FindObjectOfType<AudioManager> ().PlaySound ("Click");
			Tutorial.tutorial.Id--;

			// Cleared because generation appends the next page's 36 values and reads them from
			// index 0.
			numberListInBluePrint.Clear ();

			if (Tutorial.tutorial.Id < 11) {
				nextPageButton.SetActive (true);
			} else {
				nextPageButton.SetActive (false);
			}
			tutorialTitleLocalizedText.PhraseName = string.Format ("TutorialTitle_{0}", Tutorial.tutorial.Id);
			tutorialDescriptionLocalizedText.PhraseName = string.Format ("TutorialDescription_{0}", Tutorial.tutorial.Id);

			// Pages 10 and 11 are panels rather than boards. Going back to 10 swaps the tools
			// panel for the goal panel and builds no tiles.
			if (Tutorial.tutorial.Id == 10) {
				animToolsTutorial.Play ("SwipeOutToRight");
				animGoalTutorial.Play ("SwipeInFromLeft");
			} else if (Tutorial.tutorial.Id == 9) {
				PublicInfo.DisableSwipeTiles = false;
				animGoalTutorial.Play ("SwipeOutToRight");
				animMainField.Play ("SwipeInFromLeft");

				StartCoroutine (GenerateAndRunCoroutineWithDestroy (Tutorial.tutorial, true));
			} else {
				StartCoroutine (GenerateAndRunCoroutineWithDestroy (Tutorial.tutorial, true));
			}
		}
	}

	/// <summary>
	/// Steps forward one page under the same Playing guard; page 11 is the last.
	/// </summary>
	public void NextPageButtonHandler () {
		if (Tutorial.tutorial.Id < 11 && State == GameState.Playing) {
			StopAllCoroutines ();
			FindObjectOfType<AudioManager> ().PlaySound ("Click");
			Tutorial.tutorial.Id++;

			numberListInBluePrint.Clear ();

			if (Tutorial.tutorial.Id < 11) {
				nextPageButton.SetActive (true);
			} else {
				nextPageButton.SetActive (false);
			}
			tutorialTitleLocalizedText.PhraseName = string.Format ("TutorialTitle_{0}", Tutorial.tutorial.Id);
			tutorialDescriptionLocalizedText.PhraseName = string.Format ("TutorialDescription_{0}", Tutorial.tutorial.Id);

			// Entering page 10 hides the board and blocks swipes through
			// PublicInfo.DisableSwipeTiles; pages up to 9 rebuild the board instead.
			if (Tutorial.tutorial.Id == 10) {
				PublicInfo.DisableSwipeTiles = true;
				animMainField.Play ("SwipeOutToLeft");
				animGoalTutorial.Play ("SwipeInFromRight");
			} else if (Tutorial.tutorial.Id == 11) {
				animGoalTutorial.Play ("SwipeOutToLeft");
				animToolsTutorial.Play ("SwipeInFromRight");

				// Reaching page 11 records that the tutorial was finished.
				if (PlayerPrefs.GetInt (string.Format ("FirstFinishTutorial")) == 0) {
					PlayerPrefs.SetInt (string.Format ("FirstFinishTutorial"), 1);
				}
			} else {
				StartCoroutine (GenerateAndRunCoroutineWithDestroy (Tutorial.tutorial, true));
			}
		}
	}

	/// <summary>
	/// Rebuilds the current page after a merge or elimination and is called from MoveCoroutine.
	/// Passing IsResetAll false keeps the fixed-tile objects and recreates only the movable ones.
	/// </summary>
	void RestartButtonHandler () {
		if (State == GameState.Playing) {
			StopAllCoroutines ();
			PublicInfo.WillResetTutorialTiles = false;
			StartCoroutine (GenerateAndRunCoroutineWithDestroy (Tutorial.tutorial, false));
		}
	}
	#endregion

	void CopyAlltilesToRecord () {
		// A fresh array is allocated on every call, so each entry in TilesNumberRecordList stays
		// an independent snapshot of all 36 numbers.
		tilesNumberRecord = new int[6, 6];

		for (int j = 0; j < rows.Count; j++) {
			for (int k = 0; k < columns.Count; k++) {
				tilesNumberRecord [j, k] = allTiles [j, k].Number;
			}
		}
	}

	void PasteRecordToAlltiles () {
		// Restores numbers from the second-to-last snapshot, the board before the latest committed
		// swipe, and leaves cells holding -10 as they are. It needs at least two snapshots;
		// otherwise index Count - 2 is out of range and the list indexer throws.
		for (int j = 0; j < rows.Count; j++) {
			for (int k = 0; k < columns.Count; k++) {
				if (allTiles [j, k].Number != -10) {
					allTiles [j, k].Number = TilesNumberRecordList [TilesNumberRecordList.Count - 2] [j, k];
				}
			}
		}
	}

	/// <summary>
	/// Takes an object from the pool under parent, places and sizes it over the tile's cell, and
	/// copies the tile's three images (body, MarkedCell, MarkedCell/StateMark) so it looks like
	/// that cell. The prefab* fields serve only as scratch for these lookups.
	/// </summary>
	GameObject GenerateTileObject (Tile tile, GameObject parent) {
		GameObject go = TileObjectPool.instance.TakeFromPool (parent.transform);
		go.transform.position = tile.transform.position;
		(go.transform as RectTransform).sizeDelta = (tile.transform as RectTransform).sizeDelta;

		prefabTileImage = go.GetComponent <Image> ();
		prefabMarkedCellImage = go.transform.Find ("MarkedCell").GetComponent<Image> ();
		prefabStateMark = go.transform.Find ("MarkedCell/StateMark").GetComponent<Image> ();
		prefabTileImage.sprite = tile.TileImage.sprite;
		prefabTileImage.color = tile.TileImage.color;

		prefabMarkedCellImage.sprite = tile.MarkedCellImage.sprite;
		prefabMarkedCellImage.color = tile.MarkedCellImage.color;
		prefabStateMark.sprite = tile.StateMark.sprite;
		prefabStateMark.color = tile.StateMark.color;

		return go;
	}

	/// <summary>
	/// Re-copies the three images from tile[i, j] onto an existing object without moving it, so its
	/// look matches the cell's current state. It returns the object passed in.
	/// </summary>
	GameObject UpdateTileObject (GameObject go, Tile[,] tile, int i, int j) {
		prefabTileImage = go.GetComponent <Image> ();
		prefabMarkedCellImage = go.transform.Find ("MarkedCell").GetComponent<Image> ();
		prefabStateMark = go.transform.Find ("MarkedCell/StateMark").GetComponent<Image> ();
		prefabTileImage.sprite = tile [i, j].TileImage.sprite;
		prefabTileImage.color = tile [i, j].TileImage.color;

		prefabMarkedCellImage.sprite = tile [i, j].MarkedCellImage.sprite;
		prefabMarkedCellImage.color = tile [i, j].MarkedCellImage.color;
		prefabStateMark.sprite = tile [i, j].StateMark.sprite;
		prefabStateMark.color = tile [i, j].StateMark.color;

		return go;
	}

	/// <summary>
	/// Creates a movable object for every cell whose number counts as movable, in row-major order,
	/// with no Appear animation or delay.
	/// </summary>
	void GenerateMovableTileObejectFromAllTile () {
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 6; j++) {
				if (TileNumberIsMovable (allTiles, i, j)) {
					allMovableTileObjects [i, j] = GenerateTileObject (allTiles [i, j], movableTileObjects);
				}
			}
		}
	}

	/// <summary>
	/// Blanks every non-empty cell (number, tag back to "0", state mark cleared), returns all
	/// movable and fixed objects to the pool, and nulls their slots so later null checks see the
	/// cells as empty.
	/// </summary>
	void ResetTilesAndAllTileObjects () {
		for (int i = 0; i < tileListInBoard.Count; i++) {
			if (tileListInBoard [i].Number != 0) {
				// Resetting the tag drops the one-way arrows, Stop Point and similar markers left
				// by the previous page or swipe.
				tileListInBoard [i].tag = "0";
				tileListInBoard [i].Number = 0;
				tileListInBoard [i].StateMark.sprite = null;
				tileListInBoard [i].StateMark.color = transparent;
			}
		}
		for (int j = 0; j < 6; j++) {
			for (int k = 0; k < 6; k++) {
				if (allMovableTileObjects [j, k] != null) {
					TileObjectPool.instance.BackToPool (allMovableTileObjects [j, k]);
					allMovableTileObjects [j, k] = null;
				}
				if (allFixedTileObjects [j, k] != null) {
					TileObjectPool.instance.BackToPool (allFixedTileObjects [j, k]);
					allFixedTileObjects [j, k] = null;
				}
			}
		}
	}

	/// <summary>
	/// Does the same blanking as ResetTilesAndAllTileObjects but leaves fixed objects in place, for
	/// a restart of the same page.
	/// </summary>
	void ResetTilesAndMovableTileObjects () {
		for (int i = 0; i < tileListInBoard.Count; i++) {
			if (tileListInBoard [i].Number != 0) {
				tileListInBoard [i].tag = "0";
				tileListInBoard [i].Number = 0;
				tileListInBoard [i].StateMark.sprite = null;
				tileListInBoard [i].StateMark.color = transparent;
			}
		}
		for (int j = 0; j < 6; j++) {
			for (int k = 0; k < 6; k++) {
				if (allMovableTileObjects [j, k] != null) {
					TileObjectPool.instance.BackToPool (allMovableTileObjects [j, k]);
					allMovableTileObjects [j, k] = null;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the current page: syncs the page buttons, blanks the board, runs the staggered
	/// generator, waits for its countdown to reach zero, then stores the first snapshot and returns
	/// control with State Playing.
	/// </summary>
	IEnumerator GenerateAndRunCoroutineWithDestroy (Tutorial tutorial, bool IsResetAll) {
		if (Tutorial.tutorial.Id > 1) {
			previousPageButton.SetActive (true);
		} else {
			previousPageButton.SetActive (false);
		}
		if (Tutorial.tutorial.Id < 10) {
			nextPageButton.SetActive (true);
		} else {
			nextPageButton.SetActive (false);
		}

		PublicInfo.WillResetTutorialTiles = false;
		// Generating blocks the page and restart buttons until the build finishes.
		State = GameState.Generating;

		if (IsResetAll) {
			ResetTilesAndAllTileObjects ();
		} else {
			ResetTilesAndMovableTileObjects ();
		}

		// allTiles.Length is 36. The generator decrements this once per cell, empty ones included,
		// so zero means every cell has been handled.
		notGenerateTileCount = allTiles.Length;
		StartCoroutine (GenerateTilesAndTileObjectsCoroutine (allTiles, tutorial, IsResetAll));
		while (notGenerateTileCount > 0) {
			yield return null;
		}
		TilesNumberRecordList.Clear ();
		CopyAlltilesToRecord ();
		TilesNumberRecordList.Add (tilesNumberRecord);

		State = GameState.Playing;
	}

	/// <summary>
	/// Writes the page's blueprint into the cells in random order and creates an object with an
	/// Appear animation for each non-empty cell. The allTiles parameter shadows the field, and
	/// callers pass that same array.
	/// </summary>
	IEnumerator GenerateTilesAndTileObjectsCoroutine (Tile[,] allTiles, Tutorial tutorial, bool IsResetAll) {
		// Flattens the blueprint row-major, so position r * 6 + c lines up with tileListInBoard.
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 6; j++) {
				numberListInBluePrint.Add (tutorial.BluePrint [i, j]);
			}
		}

		// A shuffled list of the 36 cell indices sets the order in which cells appear.
		GenerateNumberList (0, 36);
		numberList.Shuffle ();

		for (int i = 0; i < numberList.Count; i++) {
			int randIndex = numberList [i];
			// randIndex indexes both lists in the same row-major order, so each cell receives its
			// own blueprint value.
			tileListInBoard [randIndex].Number = numberListInBluePrint [randIndex];

			if (tileListInBoard [randIndex].Number != 0) {
				if (IsResetAll) {
					// Numbers -5 to -10 and -13 get a fixed object, but only on a full reset. On a
					// restart their number is still written above, but no object is made, because
					// the existing one was kept.
					if ((tileListInBoard [randIndex].Number <= -5 && tileListInBoard [randIndex].Number >= -10) || tileListInBoard [randIndex].Number == -13) {
						allFixedTileObjects [tileListInBoard [randIndex].indRow, tileListInBoard [randIndex].indCol] = GenerateTileObject (tileListInBoard [randIndex], fixedTileObjects);
						allFixedTileObjects [tileListInBoard [randIndex].indRow, tileListInBoard [randIndex].indCol].GetComponent<Animator> ().Play ("Appear");

						// The counter starts at 36 and drops once per cell, so pauses can fall
						// only at even counts such as 36, 34 or 32, and only when that cell
						// creates an object.
						if (notGenerateTileCount % 2 == 0) {
							yield return new WaitForSeconds (waitBetweenGenerateTile);
						}
						notGenerateTileCount--;
						// Skips the shared decrement at the end, which this branch has already
						// made.
						continue;
					}
				}

				// Same test as TileNumberIsMovable: nonzero numbers of -4 or more, plus -11 and
				// -12.
				if ((tileListInBoard [randIndex].Number >= -4 && tileListInBoard [randIndex].Number != 0) || tileListInBoard [randIndex].Number == -11 || tileListInBoard [randIndex].Number == -12) {
					allMovableTileObjects [tileListInBoard [randIndex].indRow, tileListInBoard [randIndex].indCol] = GenerateTileObject (tileListInBoard [randIndex], movableTileObjects);
					allMovableTileObjects [tileListInBoard [randIndex].indRow, tileListInBoard [randIndex].indCol].GetComponent<Animator> ().Play ("Appear");

					if (notGenerateTileCount % 2 == 0) {
						yield return new WaitForSeconds (waitBetweenGenerateTile);
					}
				}
			}
			notGenerateTileCount--;
		}
	}

	/// <summary>
	/// Entry point for a swipe. moveMade is cleared first because the Make* methods only ever set
	/// it to true.
	/// </summary>
	public void Move (MoveDriection md) {
		moveMade = false;

		StartCoroutine (MoveCoroutine (md));
	}

	/// <summary>
	/// Runs one swipe in phases: update numbers line by line, slide each moved object to its
	/// recorded target, merge objects that landed on the same cell, copy the re-indexed objects
	/// back, then eliminate, resync and record. Each phase waits on a running counter.
	/// </summary>
	IEnumerator MoveCoroutine (MoveDriection md) {
		State = GameState.Moving;
		// Merges and eliminations later in this swipe set this to true; it decides whether the
		// page is rebuilt at the end.
		PublicInfo.WillResetTutorialTiles = false;
		// With fresh arrays, only cells whose tile moved on this swipe have an endPosition, which
		// is what TileMoveAnimationCoroutine checks.
		startPosition = new Transform[6, 6];
		endPosition = new Transform[6, 6];
		// The cache must start empty, because after a committed move it is copied back over
		// allMovableTileObjects cell by cell.
		for (int k = 0; k < 6; k++) {
			for (int i = 0; i < 6; i++) {
				cacheAllMovableTileObjects [k, i] = null;
			}
		}

		switch (md) {
		case MoveDriection.Up:
			MoveComplete = false;
			for (int j = 0; j < columns.Count; j++) {
				// Each column is resolved on its own; its list index j is also the column index
				// for the position and cache grids.
				MakeColumnMoveUp (columns [j], j);
			}
			if (moveMade) {
				FindObjectOfType<AudioManager> ().PlaySound ("Move");
			}

			// Counters are zeroed before the coroutines start. StartCoroutine runs each body up to
			// its first yield at once, so any coroutine with work increments the counter before
			// this loop first checks it.
			tileMoveAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					// Objects are still indexed by their start cell here, as is endPosition.
					StartCoroutine (TileMoveAnimationCoroutine (i, j));
				}
			}
			while (tileMoveAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			// After the slide, two objects can share a cell; the merge pass pools one object from
			// each such pair.
			tileMergeAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				StartCoroutine (MergeAndDestroyObjectAfterMoveUpCoroutine (i));
			}
			while (tileMergeAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			MoveComplete = true;
			break;
		case MoveDriection.Down:
			MoveComplete = false;
			for (int j = 0; j < columns.Count; j++) {
				MakeColumnMoveDown (columns [j], j);
			}
			if (moveMade) {
				FindObjectOfType<AudioManager> ().PlaySound ("Move");
			}

			tileMoveAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					StartCoroutine (TileMoveAnimationCoroutine (i, j));
				}
			}
			while (tileMoveAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			tileMergeAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				StartCoroutine (MergeAndDestroyObjectAfterMoveDownCoroutine (i));
			}
			while (tileMergeAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			MoveComplete = true;
			break;
		case MoveDriection.Left:
			MoveComplete = false;
			for (int j = 0; j < rows.Count; j++) {
				MakeRowMoveLeft (rows [j], j);
			}
			if (moveMade) {
				FindObjectOfType<AudioManager> ().PlaySound ("Move");
			}

			tileMoveAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					StartCoroutine (TileMoveAnimationCoroutine (i, j));
				}
			}
			while (tileMoveAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			tileMergeAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				StartCoroutine (MergeAndDestroyObjectAfterMoveLeftCoroutine (i));
			}
			while (tileMergeAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			MoveComplete = true;
			break;
		case MoveDriection.Right:
			MoveComplete = false;
			for (int j = 0; j < rows.Count; j++) {
				MakeRowMoveRight (rows [j], j);
			}
			if (moveMade) {
				FindObjectOfType<AudioManager> ().PlaySound ("Move");
			}

			tileMoveAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					StartCoroutine (TileMoveAnimationCoroutine (i, j));
				}
			}
			while (tileMoveAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			tileMergeAnimationCoroutineRunningCount = 0;
			for (int i = 0; i < 6; i++) {
				StartCoroutine (MergeAndDestroyObjectAfterMoveRightCoroutine (i));
			}
			while (tileMergeAnimationCoroutineRunningCount != 0) {
				yield return null;
			}

			MoveComplete = true;
			break;
		}

		while (!MoveComplete) {
			yield return null;
		}

		// Only a swipe that changed numbers commits. Otherwise the cache is discarded and the
		// objects stay where they were.
		if (moveMade) {
			// Stop Point
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					if (allTiles [i, j].Number != 10) {
						// After a committed swipe, every Stop Point tag on a cell not holding -13
						// becomes "end of stop", so TileTagIsNotStaticTypeExceptOneWay no longer
						// blocks that cell.
						if (allTiles [i, j].tag == "Stop Point" && allTiles [i, j].Number != -13) { // -13 is infinite item
							allTiles [i, j].tag = "end of stop";
						}

						// After this copy, allMovableTileObjects is indexed by destination cell,
						// and a cell with no cached object becomes null.
						allMovableTileObjects [i, j] = cacheAllMovableTileObjects [i, j];
						cacheAllMovableTileObjects [i, j] = null;
					}
				}
			}

			PlayStateMarkAnimationOnOneWayTile ();

			// Eliminate changes only numbers. The coroutines below read those numbers and remove
			// the matching objects.
			Eliminate ();
			// Cleared so the next swipe's Eliminate starts with no match.
			WereTilesMatch = false;

			eliminateAndDestroyObjectCoroutineCount = 0;
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					StartCoroutine (EliminateAndDestroyObjectCoroutine (i, j));
				}
			}
			while (eliminateAndDestroyObjectCoroutineCount != 0) {
				yield return null;
			}

			// Brings every remaining movable object's images in line with its cell's current
			// number.
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					if (TileNumberIsMovable (allTiles, i, j)) {
						UpdateTileObject (allMovableTileObjects [i, j], allTiles, i, j);
					}
				}
			}

			CopyAlltilesToRecord ();
			TilesNumberRecordList.Add (tilesNumberRecord);
		} else {
			for (int i = 0; i < 6; i++) {
				for (int j = 0; j < 6; j++) {
					cacheAllMovableTileObjects [i, j] = null;
				}
			}
		}

		// State returns to Playing before the reset delay, so page buttons work during it, and
		// their StopAllCoroutines cancels the pending reset.
		State = GameState.Playing;

		// is Tuorial Reset
		if (PublicInfo.WillResetTutorialTiles) {
			float timerStart = Time.time;
			// The WaitForSeconds and the Time.time loop together make sure strictly more than
			// waitBeforeReset seconds have passed.
			yield return new WaitForSeconds (waitBeforeReset);
			while (!(Time.time - timerStart > waitBeforeReset)) {
				yield return null;
			}
			// RestartButtonHandler stops every coroutine on this component, including this one,
			// and then starts the partial rebuild.
			RestartButtonHandler ();
		}
	}

	/// <summary>
	/// A cell is movable when its number is nonzero and at least -4, or is -11 or -12: 2 and -3
	/// qualify, while 0, -5 and -13 do not. This overload reads the allTiles field rather than its
	/// tile argument, and callers pass allTiles.
	/// </summary>
	bool TileNumberIsMovable (Tile[,] tile, int i, int j) {
		if ((allTiles [i, j].Number >= -4 && allTiles [i, j].Number != 0) || allTiles [i, j].Number == -11 || allTiles [i, j].Number == -12) { // 11 is love's lamp item; -12 is real love's lamp item
			return true;
		}
		return false;
	}

	bool TileNumberIsMovable (Tile[] LineOfTiles, int i) {
		// Same test on one cell of a row or column array.
		if ((LineOfTiles [i].Number >= -4 && LineOfTiles [i].Number != 0) || LineOfTiles [i].Number == -11 || LineOfTiles [i].Number == -12) { // 11 is love's lamp item; -12 is real love's lamp item
			return true;
		}
		return false;
	}

	// MARK: return true if TileNumber is not static type
	bool TileNumberIsNotStaticType (Tile[] LineOfTiles, int i) {
		// Returns false for -5 through -10 and true for everything else, including 0, -11, -12 and
		// -13.
		if (LineOfTiles [i].Number != -5 && LineOfTiles [i].Number != -6 && LineOfTiles [i].Number != -7 && LineOfTiles [i].Number != -8 && LineOfTiles [i].Number != -9) { // -9 is normal block
			if (LineOfTiles [i].Number != -10) { // -10 is time clock
				return true;
			}
		}
		return false;
	}

	// when you doing Up moving, you can't move over to else arrow, but you can move static tile
	bool TileIsMovableAndTagIsItSelfOrOneWay (Tile[] LineOfTiles, int i, string oneWay) {
		// A source cell may slide toward oneWay only if it holds a number, is not static by
		// number, and its tag neither blocks outright nor points another way. For "▲", tags "0"
		// and "▲" pass while "◄" fails.
		if (LineOfTiles [i].Number != 0 && TileNumberIsNotStaticType (LineOfTiles, i) && TileTagIsNotStaticTypeExceptOneWay (LineOfTiles, i, oneWay)) {
			return true;
		}
		return false;
	}

	// (oneWay : "▲") When you doing Up moving, you can't move over to else arrow, but you can move static tile
	bool TileTagIsNotStaticTypeExceptOneWay (Tile[] LineOfTiles, int i, string oneWay) {
		// Tags "Static Tile" and "Stop Point" always block. Otherwise any tag except the three
		// other arrows passes, and an unrecognised oneWay falls through to false.
		if (LineOfTiles [i].tag == "Static Tile" || LineOfTiles [i].tag == "Stop Point") {
			return false;
		}
		switch (oneWay) {
		case "▲":
			if (LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "◄" && LineOfTiles [i].tag != "►") {
				return true;
			}
			break;
		case "▼":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "◄" && LineOfTiles [i].tag != "►") {
				return true;
			}
			break;
		case "◄":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "►") {
				return true;
			}
			break;
		case "►":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "◄") {
				return true;
			}
			break;
		default:
			break;
		}

		return false;
	}

	/// <summary>
	/// Same arrow comparison without the Static Tile and Stop Point checks. An unrecognised oneWay
	/// returns true here, the opposite of TileTagIsNotStaticTypeExceptOneWay.
	/// </summary>
	bool TileTagIfHaveOneWayIsThat (Tile[] LineOfTiles, int i, string oneWay) {
		switch (oneWay) {
		case "▲":
			if (LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "◄" && LineOfTiles [i].tag != "►") {
				return true;
			} else {
				return false;
			}
		case "▼":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "◄" && LineOfTiles [i].tag != "►") {
				return true;
			} else {
				return false;
			}
		case "◄":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "►") {
				return true;
			} else {
				return false;
			}
		case "►":
			if (LineOfTiles [i].tag != "▲" && LineOfTiles [i].tag != "▼" && LineOfTiles [i].tag != "◄") {
				return true;
			} else {
				return false;
			}

		default:
			return true;
		}
	}

	// 移动tiles，把原tile给o，原tile值为0
	void MoveTileFromTo (Tile[] LineOfTiles, int from, int to) {
		LineOfTiles [to].Number = LineOfTiles [from].Number;
		LineOfTiles [from].Number = 0;
	}

	// 合成tiles，把原tile值为0
	void MergeTileFromTo (Tile[] LineOfTiles, int from, int to) {
		// Only called when both cells hold 1, so the target becomes 2, the value the merge
		// coroutines look for when refreshing a merged object.
		LineOfTiles [to].Number *= 2;
		LineOfTiles [from].Number = 0;
	}

	// MARK: Warning step is 1, 0 is cache start index and end index
	void UpdateStartEndPositionOfUpMoveColumn (Tile[] LineOfTiles, int index, int i, int j) {
		// j is how far the tile has already travelled on this swipe, so i + j + 1 is the cell its
		// object started in. With j at 0 the object at i + 1 targets i; with j at 1 the object
		// that started at i + 2 is retargeted to i.
		startPosition [i + j + 1, index] = LineOfTiles [i + j + 1].transform; // i+j+1 is start index
		endPosition [i + j + 1, index] = LineOfTiles [i].transform; // 这里把结束动画定位到i坐标处
	}

	// MARK: Warning step is 1, 0 is cache start index and end index
	void UpdateStartEndPositionOfLeftMoveRow (Tile[] LineOfTiles, int index, int i, int j) {
		// Row counterpart: the start cell i + j + 1 is a column within row index.
		startPosition [index, i + j + 1] = LineOfTiles [i + j + 1].transform;
		endPosition [index, i + j + 1] = LineOfTiles [i].transform; // 这里把结束动画定位到i坐标处
	}

	// MARK: Warning step is 1, 0 is cache start index and end index
	void UpdateStartEndPositionOfDownMoveColumn (Tile[] LineOfTiles, int index, int i, int j) {
		// Downward travel goes toward higher indices, so the object's start cell is i - j - 1.
		startPosition [i - j - 1, index] = LineOfTiles [i - j - 1].transform; // i-j-1 is start index
		endPosition [i - j - 1, index] = LineOfTiles [i].transform;
	}

	// MARK: Warning step is 1, 0 is cache start index and end index
	void UpdateStartEndPositionOfRightMoveRow (Tile[] LineOfTiles, int index, int i, int j) {
		// Rightward counterpart: the start column is i - j - 1 within row index.
		startPosition [index, i - j - 1] = LineOfTiles [i - j - 1].transform;
		endPosition [index, i - j - 1] = LineOfTiles [i].transform;
	}

	// if TileNumber is 0 or same as oneWayNmuber, you can move other tile to here
	bool TileOrOneWayTileIsReplaceable (Tile[] LineOfTiles, int i, int oneWayNmuber) {
		// A destination accepts a tile when it holds 0, -9, -13 or this direction's one-way number
		// (callers pass -5 for Up, -6 Down, -7 Left, -8 Right). Moving Up onto -5 is allowed; onto
		// -6 it is not.
		if (LineOfTiles [i].Number == 0 || LineOfTiles [i].Number == -9 || LineOfTiles [i].Number == oneWayNmuber || LineOfTiles [i].Number == -13) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slides tiles in one column toward row 0 one cell per step, merges a pair of 1s into a 2, and
	/// records each moved object's target in endPosition and its new slot in the cache. Trace for
	/// rows 0..2 = 0, 0, 1: at i = 1 the 1 moves to row 1 with step 1; row 0 is free, so i drops
	/// back to 0, the tile moves again, endPosition[2] becomes row 0 and cache[0] takes the object
	/// from row 2.
	/// </summary>
	void MakeColumnMoveUp (Tile[] LineOfTiles, int index) {
		int step = 0;
		for (int i = 0; i < LineOfTiles.Length - 1; i++) { // 遍历到第五个， LineOfTiles.Length-1
			// 移动方块
			if (TileOrOneWayTileIsReplaceable (LineOfTiles, i, -5) && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i + 1, "▲")) {
				MoveTileFromTo (LineOfTiles, i + 1, i);

				UpdateStartEndPositionOfUpMoveColumn (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;

				step++;

				// At row 0 the tile can go no further, so the object that started step cells below
				// is cached here.
				if (i == 0) {
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i + step, index];
					step = 0;
				} else {
					// if next tile is belong one way:up, don't cache tile object at this column index
					if (TileOrOneWayTileIsReplaceable (LineOfTiles, i - 1, -5) || (LineOfTiles [i - 1].Number == 1 && LineOfTiles [i].Number == 1)) { // try to find one way:up and special tile
						if (LineOfTiles [i].tag != "Static Tile" && LineOfTiles [i].tag != "Stop Point") {
							if (TileTagIfHaveOneWayIsThat (LineOfTiles, i - 1, "▲")) { // avoid destroy special tile
								i -= 2;
								continue;
							}
						}
					}
					// The tile stops here, so the object that started step cells further down
					// belongs in this slot.
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i + step, index];
					step = 0;
				}
			}
			// 合并方块
			else if ((LineOfTiles [i].Number == 1 && TileTagIfHaveOneWayIsThat (LineOfTiles, i, "▲")) && LineOfTiles [i + 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i + 1, "▲")) {
				MergeTileFromTo (LineOfTiles, i + 1, i);

				UpdateStartEndPositionOfUpMoveColumn (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;
				PublicInfo.WillResetTutorialTiles = true;

				step++; // cacheAllMovableTileObjects[i + step, index] will lose tile object, because not serial

				// With step at 1 the slot ends up holding the incoming object from i + 1. The
				// stationary object at i stays in allMovableTileObjects and is pooled by the merge
				// coroutine once the two overlap. A larger step follows a revisit: in 1, 0, 1 the
				// lower 1 moves up and then merges, so row 0 caches the object from row 2.
				if (step == 1) {
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i, index];
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i + step, index];
				} else { // e.g. 1, _, 1, 1
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i + step, index];
				}

				step = 0;
			} else {
				// Neither a move nor a merge at i, so a movable tile stays put and caches its own
				// object.
				if (TileNumberIsMovable (LineOfTiles, i)) { // if i == 0 && has one way:up tile, don't cache object
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i, index]; // make cache index equal to all movable index
				}
				// The loop stops before the last index, so the final cell's object is cached while
				// handling the last pair.
				if (i == LineOfTiles.Length - 2) {
					if (TileNumberIsMovable (LineOfTiles, i + 1)) {
						cacheAllMovableTileObjects [i + 1, index] = allMovableTileObjects [i + 1, index]; // if i is end index, end index+1 can't cache
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirror of MakeColumnMoveUp along a row, moving toward column 0 with one-way number -7 and
	/// arrow "◄"; the grids are addressed [index, column].
	/// </summary>
	void MakeRowMoveLeft (Tile[] LineOfTiles, int index) {
		int step = 0;
		for (int i = 0; i < LineOfTiles.Length - 1; i++) {
			// 移动方块
			if (TileOrOneWayTileIsReplaceable (LineOfTiles, i, -7) && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i + 1, "◄")) {
				MoveTileFromTo (LineOfTiles, i + 1, i);

				UpdateStartEndPositionOfLeftMoveRow (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;

				step++;

				if (i == 0) {
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i + step];
					step = 0;
				} else {
					// if next tile is belong one way:left, don't cache tile object at this row index
					if (TileOrOneWayTileIsReplaceable (LineOfTiles, i - 1, -7) || (LineOfTiles [i - 1].Number == 1 && LineOfTiles [i].Number == 1)) { // try to find one way:left and special tile
						if (LineOfTiles [i].tag != "Static Tile" && LineOfTiles [i].tag != "Stop Point") {
							if (TileTagIfHaveOneWayIsThat (LineOfTiles, i - 1, "◄")) { // avoid destroy special tile
								i -= 2;
								continue;
							}
						}
					}
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i + step];
					step = 0;
				}
			}
			// 合并方块
			else if ((LineOfTiles [i].Number == 1 && TileTagIfHaveOneWayIsThat (LineOfTiles, i, "◄")) && LineOfTiles [i + 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i + 1, "◄")) {
				MergeTileFromTo (LineOfTiles, i + 1, i);

				UpdateStartEndPositionOfLeftMoveRow (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;
				PublicInfo.WillResetTutorialTiles = true;

				step++; // cacheAllMovableTileObjects[i + step, index] will lose tile object, because not serial

				if (step == 1) {
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i];
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i + step];
				} else { // e.g. 1, _, 1, 1
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i + step];
				}

				step = 0;
			} else {
				if (TileNumberIsMovable (LineOfTiles, i)) { // if i == 0 && has one way:left tile, don't cache object
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i]; // make cache index equal to all movable index
				}
				if (i == LineOfTiles.Length - 2) {
					if (TileNumberIsMovable (LineOfTiles, i + 1)) {
						cacheAllMovableTileObjects [index, i + 1] = allMovableTileObjects [index, i + 1]; // if i is end index, end index+1 can't cache
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirror of MakeColumnMoveUp that scans from row 5 down to row 1 and moves toward row 5, using
	/// -6 and "▼". A revisit uses i += 2, so the next pass looks at i + 1 again.
	/// </summary>
	void MakeColumnMoveDown (Tile[] LineOfTiles, int index) {
		int step = 0;
		for (int i = LineOfTiles.Length - 1; i > 0; i--) {
			// 移动方块
			if (TileOrOneWayTileIsReplaceable (LineOfTiles, i, -6) && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i - 1, "▼")) {
				MoveTileFromTo (LineOfTiles, i - 1, i);

				// MARK: Warning step is 1, 0 is cache start index and end index
				UpdateStartEndPositionOfDownMoveColumn (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;

				step++;

				// At row 5 the tile can go no further, so the object that started step rows above
				// is cached here.
				if (i == LineOfTiles.Length - 1) {
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i - step, index];
					step = 0;
				} else {
					// if next tile is belong one way:down, don't cache tile object at this column index
					if (TileOrOneWayTileIsReplaceable (LineOfTiles, i + 1, -6) || (LineOfTiles [i + 1].Number == 1 && LineOfTiles [i].Number == 1)) { // try to find one way:down and special tile
						if (LineOfTiles [i].tag != "Static Tile" && LineOfTiles [i].tag != "Stop Point") {
							if (TileTagIfHaveOneWayIsThat (LineOfTiles, i + 1, "▼")) { // avoid destroy special tile
								i += 2;
								continue;
							}
						}
					}
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i - step, index];
					step = 0;
				}
			}
			// 合并方块
			else if ((LineOfTiles [i].Number == 1 && TileTagIfHaveOneWayIsThat (LineOfTiles, i, "▼")) && LineOfTiles [i - 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i - 1, "▼")) {
				MergeTileFromTo (LineOfTiles, i - 1, i);

				UpdateStartEndPositionOfDownMoveColumn (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;
				PublicInfo.WillResetTutorialTiles = true;

				step++; // cacheAllMovableTileObjects[i + step, index] will lose tile object, because not serial

				if (step == 1) {
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i, index];
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i - step, index];
				} else { // e.g. 1, _, 1, 1
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i - step, index];
				}

				step = 0;
			} else {
				if (TileNumberIsMovable (LineOfTiles, i)) { // if i == 0 && has one way:up tile, don't cache object
					cacheAllMovableTileObjects [i, index] = allMovableTileObjects [i, index]; // make cache index equal to all movable index
				}
				// The loop stops at 1, so row 0's stationary object is cached while handling the
				// last pair.
				if (i == 1) { // 遍历到第二个， i > 0
					if (TileNumberIsMovable (LineOfTiles, i - 1)) {
						cacheAllMovableTileObjects [i - 1, index] = allMovableTileObjects [i - 1, index]; // if i is end index, end index+1 can't cache
					}
				}
			}
		}
	}

	/// <summary>
	/// Mirror of MakeColumnMoveDown along a row, moving toward column 5 with -8 and "►".
	/// </summary>
	void MakeRowMoveRight (Tile[] LineOfTiles, int index) {
		int step = 0;
		for (int i = LineOfTiles.Length - 1; i > 0; i--) {
			// 移动方块
			if (TileOrOneWayTileIsReplaceable (LineOfTiles, i, -8) && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i - 1, "►")) {
				MoveTileFromTo (LineOfTiles, i - 1, i);

				// MARK: Warning step is 1, 0 is cache start index and end index
				UpdateStartEndPositionOfRightMoveRow (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;

				step++;

				if (i == LineOfTiles.Length - 1) {
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i - step];
					step = 0;
				} else {
					// if next tile is {special tile,static block, timer clock or some one way block}, don't cache tile object at this row index
					if (TileOrOneWayTileIsReplaceable (LineOfTiles, i + 1, -8) || (LineOfTiles [i + 1].Number == 1 && LineOfTiles [i].Number == 1)) { // try to find one way:right and special tile
						if (LineOfTiles [i].tag != "Static Tile" && LineOfTiles [i].tag != "Stop Point") {
							if (TileTagIfHaveOneWayIsThat (LineOfTiles, i + 1, "►")) { // avoid destroy special tile
								i += 2;
								continue;
							}
						}
					}
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i - step];
					step = 0;
				}
			}
			// 合并方块
			else if ((LineOfTiles [i].Number == 1 && TileTagIfHaveOneWayIsThat (LineOfTiles, i, "►")) && LineOfTiles [i - 1].Number == 1 && TileIsMovableAndTagIsItSelfOrOneWay (LineOfTiles, i - 1, "►")) {
				MergeTileFromTo (LineOfTiles, i - 1, i);

				UpdateStartEndPositionOfRightMoveRow (LineOfTiles, index, i, step);

				// 进行移动
				moveMade = true;
				PublicInfo.WillResetTutorialTiles = true;

				step++; // cacheAllMovableTileObjects[i + step, index] will lose tile object, because not serial

				if (step == 1) {
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i];
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i - step];
				} else { // e.g. 1, _, 1, 1
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i - step];
				}

				step = 0;
			} else {
				if (TileNumberIsMovable (LineOfTiles, i)) { // if i == 0 && has one way:right tile, don't cache object
					cacheAllMovableTileObjects [index, i] = allMovableTileObjects [index, i]; // make cache index equal to all movable index
				}
				if (i == 1) { // 遍历到第二个， i > 0
					if (TileNumberIsMovable (LineOfTiles, i - 1)) {
						cacheAllMovableTileObjects [index, i - 1] = allMovableTileObjects [index, i - 1]; // if i is end index, end index+1 can't cache
					}
				}
			}
		}
	}

	/// <summary>
	/// Looks in one column for pairs of movable objects that ended closer than
	/// distBetweenStartAndTarget. The lower-index, stationary object is pooled and the other plays
	/// Merge, which fits MakeColumnMoveUp caching the incoming object. After one frame the survivor
	/// takes the images of a nearby cell holding 2, then the loop waits for the Merge state to end.
	/// </summary>
	IEnumerator MergeAndDestroyObjectAfterMoveUpCoroutine (int index) {
		for (int i = 0; i < 6; i++) {
			if (allMovableTileObjects [i, index] != null) {
				for (int j = i + 1; j < 6; j++) {
					if (allMovableTileObjects [i, index] != null && allMovableTileObjects [j, index] != null) {
						Vector3 d1 = allMovableTileObjects [i, index].transform.position - allMovableTileObjects [j, index].transform.position;
						if (d1.magnitude < distBetweenStartAndTarget) {
							TileObjectPool.instance.BackToPool (allMovableTileObjects [i, index]);
							allMovableTileObjects [i, index] = null;

							// Incremented before the first yield, so MoveCoroutine's wait sees it.
							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects [j, index].GetComponent<Animator> ();
							anim.Play ("Merge");
							FindObjectOfType<AudioManager> ().PlaySound ("Merge");
							yield return null;

							for (int m = 0; m < 6; m++) {
								if (allTiles [m, index].Number == 2) {
									Vector3 d2 = allTiles [m, index].transform.position - allMovableTileObjects [j, index].transform.position;

									if (d2.magnitude < distBetweenStartAndTarget) {
										UpdateTileObject (allMovableTileObjects [j, index], allTiles, m, index);
									}
								}
							}

							while (anim.GetCurrentAnimatorStateInfo (0).IsName ("Merge")) {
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
	/// Downward version: it scans from row 5 and pools the higher-index object, which is the
	/// stationary one in a downward merge.
	/// </summary>
	IEnumerator MergeAndDestroyObjectAfterMoveDownCoroutine (int index) {
		for (int i = 5; i >= 0; i--) {
			if (allMovableTileObjects [i, index] != null) {
				for (int j = i - 1; j >= 0; j--) {
					if (allMovableTileObjects [i, index] != null && allMovableTileObjects [j, index] != null) {
						Vector3 d1 = allMovableTileObjects [i, index].transform.position - allMovableTileObjects [j, index].transform.position;
						if (d1.magnitude < distBetweenStartAndTarget) {
							TileObjectPool.instance.BackToPool (allMovableTileObjects [i, index]);
							allMovableTileObjects [i, index] = null;

							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects [j, index].GetComponent<Animator> ();
							anim.Play ("Merge");
							FindObjectOfType<AudioManager> ().PlaySound ("Merge");
							yield return null;

							for (int m = 0; m < 6; m++) {
								if (allTiles [m, index].Number == 2) {
									Vector3 d2 = allTiles [m, index].transform.position - allMovableTileObjects [j, index].transform.position;

									if (d2.magnitude < distBetweenStartAndTarget) {
										UpdateTileObject (allMovableTileObjects [j, index], allTiles, m, index);
									}
								}
							}

							while (anim.GetCurrentAnimatorStateInfo (0).IsName ("Merge")) {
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
	/// Leftward version on row index: it pools the lower-column object of each overlapping pair.
	/// </summary>
	IEnumerator MergeAndDestroyObjectAfterMoveLeftCoroutine (int index) {
		for (int i = 0; i < 6; i++) {
			if (allMovableTileObjects [index, i] != null) {
				for (int j = i + 1; j < 6; j++) {
					if (allMovableTileObjects [index, i] != null && allMovableTileObjects [index, j] != null) {
						Vector3 d1 = allMovableTileObjects [index, i].transform.position - allMovableTileObjects [index, j].transform.position;
						if (d1.magnitude < distBetweenStartAndTarget) {
							TileObjectPool.instance.BackToPool (allMovableTileObjects [index, i]);
							allMovableTileObjects [index, i] = null;

							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects [index, j].GetComponent<Animator> ();
							anim.Play ("Merge");
							FindObjectOfType<AudioManager> ().PlaySound ("Merge");
							yield return null;

							for (int m = 0; m < 6; m++) {
								if (allTiles [index, m].Number == 2) {
									Vector3 d2 = allTiles [index, m].transform.position - allMovableTileObjects [index, j].transform.position;

									if (d2.magnitude < distBetweenStartAndTarget) {
										UpdateTileObject (allMovableTileObjects [index, j], allTiles, index, m);
									}
								}
							}

							while (anim.GetCurrentAnimatorStateInfo (0).IsName ("Merge")) {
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
	/// Rightward version on row index: it scans from column 5 and pools the higher-column object of
	/// each pair.
	/// </summary>
	IEnumerator MergeAndDestroyObjectAfterMoveRightCoroutine (int index) {
		for (int i = 5; i >= 0; i--) {
			if (allMovableTileObjects [index, i] != null) {
				for (int j = i - 1; j >= 0; j--) {
					if (allMovableTileObjects [index, i] != null && allMovableTileObjects [index, j] != null) {
						Vector3 d1 = allMovableTileObjects [index, i].transform.position - allMovableTileObjects [index, j].transform.position;
						if (d1.magnitude < distBetweenStartAndTarget) {
							TileObjectPool.instance.BackToPool (allMovableTileObjects [index, i]);
							allMovableTileObjects [index, i] = null;

							tileMergeAnimationCoroutineRunningCount++;
							Animator anim = allMovableTileObjects [index, j].GetComponent<Animator> ();
							anim.Play ("Merge");
							FindObjectOfType<AudioManager> ().PlaySound ("Merge");
							yield return null;

							for (int m = 0; m < 6; m++) {
								if (allTiles [index, m].Number == 2) {
									Vector3 d2 = allTiles [index, m].transform.position - allMovableTileObjects [index, j].transform.position;

									if (d2.magnitude < distBetweenStartAndTarget) {
										UpdateTileObject (allMovableTileObjects [index, j], allTiles, index, m);
									}
								}
							}

							while (anim.GetCurrentAnimatorStateInfo (0).IsName ("Merge")) {
								yield return null;
							}
							tileMergeAnimationCoroutineRunningCount--;
						}
					}
				}
			}
		}
	}

	// 左手 > 右手 1 2 : 左 -1
	bool LeftHandIsGreaterThanRightHand (Tile[] LineOfTiles, int i) {
		// i - 1 and i + 1 are the neighbours before and after the centre, above and below in a
		// column or left and right in a row. This is true for 2 followed by 1.
		if (LineOfTiles [i - 1].Number == 2 && LineOfTiles [i + 1].Number == 1) {
			return true;
		}
		return false;
	}

	// 左手 < 右手 1 2 : 右 -3
	bool LeftHandIsLessThanRightHand (Tile[] LineOfTiles, int i) {
		// True for 1 followed by 2.
		if (LineOfTiles [i - 1].Number == 1 && LineOfTiles [i + 1].Number == 2) {
			return true;
		}
		return false;
	}

	// 左手 = 右手 1 1 或者 2 2: 相同 -11 -12
	bool LeftHandIsEqualToRightHand (Tile[] LineOfTiles, int i) {
		// True for 1, 1 or 2, 2; && binds tighter than ||, so each pair is tested as a unit.
		if (LineOfTiles [i - 1].Number == 1 && LineOfTiles [i + 1].Number == 1 || LineOfTiles [i - 1].Number == 2 && LineOfTiles [i + 1].Number == 2) {
			return true;
		}
		return false;
	}

	// 添加到matchedTiles列表里面
	void AddMatchedTileToList (Tile[] LineOfTiles, int i) {
		// Adds the centre and both neighbours. A Tile can be added twice when it neighbours two
		// matching centres, and Eliminate removes such repeats.
		matchedTiles.Add (LineOfTiles [i - 1]);
		matchedTiles.Add (LineOfTiles [i]);
		matchedTiles.Add (LineOfTiles [i + 1]);
	}

	// 方向一列的行值
	void CheckColTileRelevance (Tile[] LineOfTiles) {
		// Only indices 1 to 4 can be centres, since both neighbours are needed. In a column, -1
		// matches 1 above and 2 below, -2 matches 2 then 1, and -11 matches an equal pair.
		for (int i = 1; i < LineOfTiles.Length - 1; i++) {
			if (LineOfTiles [i].Number == -1 && LeftHandIsLessThanRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles [i].Number == -2 && LeftHandIsGreaterThanRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles [i].Number == -11 && LeftHandIsEqualToRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
		}
	}

	// 方向一行的列值
	void CheckRowTileRelevance (Tile[] LineOfTiles) {
		// Row counterpart: -3 matches 1 left and 2 right, -4 matches 2 then 1, and -12 an equal
		// pair. For example, a row 0, 1, -3, 2, 0, 0 matches at index 2 and queues those three
		// tiles.
		for (int i = 1; i < LineOfTiles.Length - 1; i++) {
			if (LineOfTiles [i].Number == -3 && LeftHandIsLessThanRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles [i].Number == -4 && LeftHandIsGreaterThanRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
			if (LineOfTiles [i].Number == -12 && LeftHandIsEqualToRightHand (LineOfTiles, i)) {
				AddMatchedTileToList (LineOfTiles, i);
				WereTilesMatch = true;
			}
		}
	}

	/// <summary>
	/// Checks every line, then zeroes each matched tile once. Only numbers change here;
	/// EliminateAndDestroyObjectCoroutine later removes the objects on zeroed cells.
	/// </summary>
	void Eliminate () {
		// rows.Count bounds both lists; the board has six rows and six columns.
		for (int i = 0; i < rows.Count; i++) {
			CheckColTileRelevance (columns [i]);
			CheckRowTileRelevance (rows [i]);
		}

		// 消除方块
		if (WereTilesMatch) {
			State = GameState.Eliminating;
			FindObjectOfType<AudioManager> ().PlaySound ("Eliminate");
			PublicInfo.WillResetTutorialTiles = true;

			// Repeats are removed from the back, so the first occurrence of each Tile stays and
			// indices below n are unaffected.
			for (int m = 0; m < matchedTiles.Count; m++) { // filter matchedTiles for 3 tiles
				for (int n = matchedTiles.Count - 1; n > m; n--) {
					if (matchedTiles [m] == matchedTiles [n]) {
						matchedTiles.RemoveAt (n);
					}
				}
			}
			
			// Each tile is zeroed and removed, leaving matchedTiles empty for the next swipe.
			for (int i = matchedTiles.Count - 1; i >= 0; i--) {
				matchedTiles [i].Number = 0;
				matchedTiles.RemoveAt (i);
			}
		}
	}

	/// <summary>
	/// Slides the object that started at (i, j) toward endPosition[i, j] if this swipe gave it one.
	/// The lerp factor grows by 0.01 per frame, so each frame closes a larger share of the gap;
	/// once within distBetweenStartAndTarget the object snaps onto the target.
	/// </summary>
	IEnumerator TileMoveAnimationCoroutine (int i, int j) {
		// start animation
		if (endPosition [i, j] != null) {
			float speedCorrectionFactor = 0;
			tileMoveAnimationCoroutineRunningCount++;

			while ((allMovableTileObjects [i, j].transform.position - endPosition [i, j].position).magnitude > distBetweenStartAndTarget) {
				float deltaDistance = (allMovableTileObjects [i, j].transform.position - endPosition [i, j].position).magnitude;
				allMovableTileObjects [i, j].transform.position = Vector2.Lerp (allMovableTileObjects [i, j].transform.position, endPosition [i, j].position, moveFraction + speedCorrectionFactor);
				speedCorrectionFactor += 0.01f;
				if (deltaDistance < distBetweenStartAndTarget) {
					allMovableTileObjects [i, j].transform.position = endPosition [i, j].position;
				} else {
					yield return null;
				}
			}

			allMovableTileObjects [i, j].transform.position = endPosition [i, j].position;

			// The snapped object takes the images of whichever cell lies within 0.1 units, so it
			// shows the number now stored there.
			for (int m = 0; m < 6; m++) { // update tile object is to enhance reliability, fix tile move to error position
				for (int n = 0; n < 6; n++) {
					Vector3 d1 = allTiles [m, n].transform.position - allMovableTileObjects [i, j].transform.position;

					if (d1.magnitude < 0.1f) {
						UpdateTileObject (allMovableTileObjects [i, j], allTiles, m, n);
					}
				}
			}
			tileMoveAnimationCoroutineRunningCount--;
		}
	}

	/// <summary>
	/// Removes the object at (i, j) when its cell now holds 0, as after an elimination, or holds -5
	/// to -9 or -13. The delay of (i + j) / 20 seconds makes a diagonal wave: cell (0, 0) goes at
	/// once and (5, 5) after half a second.
	/// </summary>
	IEnumerator EliminateAndDestroyObjectCoroutine (int i, int j) {
		if (allMovableTileObjects [i, j] != null) {
			if (allTiles [i, j].Number == 0 || (allTiles [i, j].Number <= -5 && allTiles [i, j].Number >= -9) || allTiles [i, j].Number == -13) { // move tiles: this expression's second last 'Tile[i, j].Number >= -9' is eliminate excepted on static tiles(5~9)  -13 is infinite item
				eliminateAndDestroyObjectCoroutineCount++;
				Animator anim = allMovableTileObjects [i, j].GetComponent<Animator> ();
				yield return new WaitForSeconds ((i + j) / 20.0f);
				anim.Play ("Eliminate");
				// Waits for the animator to reach its Empty state, then switches it to Idle before
				// the object returns to the pool.
				while (!anim.GetCurrentAnimatorStateInfo (0).IsName ("Empty")) {
					yield return null;
				}
				anim.Play ("Idle");
				TileObjectPool.instance.BackToPool (allMovableTileObjects [i, j]);
				allMovableTileObjects [i, j] = null;
				eliminateAndDestroyObjectCoroutineCount--;
			}
		}
	}

	/// <summary>
	/// For each arrow-tagged cell, plays the matching arrow animation on the movable object there,
	/// unless the cell's own number is that arrow's one-way block (-5 ▲, -6 ▼, -7 ◄, -8 ►). It
	/// expects a movable object on every such cell.
	/// </summary>
	void PlayStateMarkAnimationOnOneWayTile () {
		for (int i = 0; i < 6; i++) {
			for (int j = 0; j < 6; j++) {
				switch (allTiles [i, j].tag) {
				case "▲":
					if (allTiles [i, j].Number != -5) {
						allMovableTileObjects [i, j].GetComponent<Animator> ().Play ("OneWayUp");
					}
					break;
				case "▼":
					if (allTiles [i, j].Number != -6) {
						allMovableTileObjects [i, j].GetComponent<Animator> ().Play ("OneWayDown");
					}
					break;
				case "◄":
					if (allTiles [i, j].Number != -7) {
						allMovableTileObjects [i, j].GetComponent<Animator> ().Play ("OneWayLeft");
					}
					break;
				case "►":
					if (allTiles [i, j].Number != -8) {
						allMovableTileObjects [i, j].GetComponent<Animator> ().Play ("OneWayRight");
					}
					break;
				default:
					break;
				}
			}
		}
	}
}
