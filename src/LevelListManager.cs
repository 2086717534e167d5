/*
 * Builds the level list screen. Start restores the saved scroll position, orders the scene's
 * LevelButton objects by their printed number, locks levels beyond the saved progress, and shows
 * clear and goal marks from PlayerPrefs. It then plays an entry animation chosen from the previous
 * scene and keeps the back button off until the panel is idle. After that it may show a rate
 * popup, which blurs the main canvas through a camera image effect while a dark overlay fades in.
 * The close handler reverses the popup and the blur.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Lean.Localization;

public class LevelListManager : MonoBehaviour {
    Text like1121, rateGame;
    Canvas mainCanvas, popCanvas;
    BlurOptimized blurOptimized;

    GameObject airWallPanel, backButton, panel, regularButtonPosition;
    Animator panelAnim, animRateGamePanel;

    public static ScrollRect levelScrollRect;
    LevelButton[] levelButtonArray;
    LevelButton[] sortLevelButtonArray = new LevelButton[100];

    Color32 disableColor = new Color32(200, 200, 200, 255);
    byte airWallPanelImageAlpha;

    int currentLevel;
    int remindRateCount;

    Image airPanelImage;

    void Awake() {
        Application.targetFrameRate = PublicInfo.AllFrameRate;

        like1121 = GameObject.Find("Like1121Text").GetComponent<Text>();
        rateGame = GameObject.Find("RateGameText").GetComponent<Text>();

        mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        popCanvas = GameObject.Find("PopCanvas").GetComponent<Canvas>();
        blurOptimized = GameObject.Find("MainCamera").GetComponent<BlurOptimized>();

        airWallPanel = GameObject.Find("AirWallPanel");
        backButton = GameObject.Find("BackButton");
        panel = GameObject.Find("Panel");
        regularButtonPosition = GameObject.Find("RegularButtonPosition");
        panelAnim = panel.GetComponent<Animator>();

        animRateGamePanel = GameObject.Find("RateGamePanel").GetComponent<Animator>();

        levelButtonArray = FindObjectsOfType<LevelButton>();
        levelScrollRect = GameObject.Find("LevelScroll").GetComponent<ScrollRect>();

        airPanelImage = airWallPanel.GetComponent<Image>();
    }

    IEnumerator Start() {
        airWallPanel.SetActive(false);

        if(PlayerPrefs.GetInt("AudioListenerVolume") == 1) {
            AudioListener.volume = 1;
        } else {
            AudioListener.volume = 0;
        }

        // Restores the position LoadOnClick saved when a level button was pressed; 1 is the top of
        // the list.
        levelScrollRect.verticalNormalizedPosition = PublicInfo.LevelListScrollRectPosition;

        // Start runs after every Awake, so each LevelButton has already cached its Text. Each
        // label must parse as a 1-based level number, so label "7" lands at index 6.
        for(int i = 0; i < levelButtonArray.Length; i++) {
            sortLevelButtonArray[int.Parse(levelButtonArray[i].Text.text) - 1] = levelButtonArray[i];
        }

        currentLevel = PlayerPrefs.GetInt("CurrentProgressLevel", 1);

        // Index i holds level i + 1, so starting at currentLevel disables every later level. With
        // currentLevel 3, levels 1 to 3 stay usable and level 4 onward is greyed.
        for(int i = currentLevel; i < sortLevelButtonArray.Length; i++) {
            sortLevelButtonArray[i].ButtonImage.color = disableColor;
            sortLevelButtonArray[i].Button.enabled = false;
        }

        for(int i = 0; i < sortLevelButtonArray.Length; i++) {
            // A missing key such as Level_5_Clear reads as 0 and hides that mark.
            if(PlayerPrefs.GetInt("Level_" + (i + 1) + "_Clear", 0) == 0) {
                sortLevelButtonArray[i].ClearMark.enabled = false;
            } else {
                sortLevelButtonArray[i].ClearMark.enabled = true;
            }

            if(PlayerPrefs.GetInt("Level_" + (i + 1) + "_Goal", 0) == 0) {
                sortLevelButtonArray[i].GoalMark.enabled = false;
            } else {
                sortLevelButtonArray[i].GoalMark.enabled = true;
            }
        }

        backButton.GetComponent<Button>().enabled = false;
        // From the cover, the back button is parented to the panel so it slides in with it. From a
        // level, it sits at the regular position and the panel enters from the left.
        if(PublicInfo.previousSceneName == "Cover") {
            backButton.transform.SetParent(panel.transform, false);
            panelAnim.Play("SwipeInFromRight");
        } else if(PublicInfo.previousSceneName == "Main") {
            backButton.transform.SetParent(regularButtonPosition.transform, false);
            panelAnim.Play("SwipeInFromLeft");
        } else {
            panelAnim.Play("Idle");
        }

        // Waits until the animator reaches the "Idle" state, which each entry animation is
        // expected to end in. A state set by Play is only reported from the next frame, so the
        // loop starts one frame later.
        yield return null;
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }
        backButton.GetComponent<Button>().enabled = true;

        ResizeTextOfRateGamePanel();
        CheckAndShowRateGamePanel();
    }

    /// <summary>
    /// Only Japanese gets new sizes; other languages keep the sizes set in the scene.
    /// </summary>
    void ResizeTextOfRateGamePanel() {
        if(LeanLocalization.CurrentLanguage == "Japanese") {
            like1121.fontSize = 45;
            rateGame.fontSize = 40;
            rateGame.resizeTextForBestFit = true;
            rateGame.resizeTextMinSize = 30;
            rateGame.resizeTextMaxSize = 60;
        }
    }
    /// <summary>
    /// Runs only after returning from a level. RemindRateCount starts at 6 and each milestone band
    /// caps it lower, so a band fires only while the stored count is above its cap. Example:
    /// progress 15 gives 15 / 10 = 1; with count 6 the popup shows and 5 is saved, so later visits
    /// in levels 10–19 skip it, while band 3 (cap 4) shows it again. Count 6 at level 52 shows once
    /// and saves 3, and a stored 0 turns every band off.
    /// </summary>
    void CheckAndShowRateGamePanel() {
        remindRateCount = PlayerPrefs.GetInt("RemindRateCount", 6);
        if(remindRateCount > 0 && PublicInfo.previousSceneName == "Main") {
            switch(currentLevel / 10) {
                case 1:
                    if(remindRateCount > 5) {
                        PopUpRateGamePanel();
                        remindRateCount = 5;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                case 3:
                    if(remindRateCount > 4) {
                        PopUpRateGamePanel();
                        remindRateCount = 4;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                case 5:
                    if(remindRateCount > 3) {
                        PopUpRateGamePanel();
                        remindRateCount = 3;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                case 7:
                    if(remindRateCount > 2) {
                        PopUpRateGamePanel();
                        remindRateCount = 2;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                case 9:
                    if(remindRateCount > 1) {
                        PopUpRateGamePanel();
                        remindRateCount = 1;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                case 10:
                    if(remindRateCount > 0) {
                        PopUpRateGamePanel();
                        remindRateCount = 0;
                        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
                    }
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Camera-space mode lets the camera's blur effect reach the canvas. blurSize then rises from 0
    /// to 4 in 0.5 steps, taking eight frames, while the overlay darkens by 10 per frame to alpha
    /// 80.
    /// </summary>
    IEnumerator BlurCanvasCoroutine() {
        airWallPanel.SetActive(true);
        airWallPanelImageAlpha = 0;
        mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        blurOptimized.enabled = true;
        blurOptimized.downsample = 2;
        blurOptimized.blurSize = 0.0f;
        while(blurOptimized.blurSize < 4.0f) {
            airWallPanelImageAlpha += 10;
            blurOptimized.blurSize += 0.5f;
            airPanelImage.color = new Color32(0, 0, 0, airWallPanelImageAlpha);
            yield return null;
        }
    }
    void UndoBlurCanvas() {
        blurOptimized.enabled = false;
        mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        airWallPanel.SetActive(false);
    }

    /// <summary>
    /// Waits, from the next frame, until the Appear animation settles in Idle.
    /// </summary>
    IEnumerator ShowRateGamePanelCoroutine() {
        popCanvas.enabled = true;
        animRateGamePanel.Play("Appear");
        yield return null;
        while(!animRateGamePanel.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }
    }
    /// <summary>
    /// The popup canvas and blur are removed only once Disappear reaches OutIdle, so the panel is
    /// seen leaving.
    /// </summary>
    IEnumerator CloseRateGamePanelAndUndoBlurCanvasCoroutine() {
        animRateGamePanel.Play("Disappear");
        while(!animRateGamePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        popCanvas.enabled = false;
        UndoBlurCanvas();
    }

    /// <summary>
    /// Both coroutines run side by side, so the blur fades in while the panel appears. The back
    /// button stays off until the close handler runs.
    /// </summary>
    void PopUpRateGamePanel() {
        backButton.GetComponent<Button>().enabled = false;
        StartCoroutine(BlurCanvasCoroutine());
        StartCoroutine(ShowRateGamePanelCoroutine());
    }
    /// <summary>
    /// The back button is re-enabled at once, while the canvas and blur go only after the exit
    /// animation.
    /// </summary>
    public void CloseRateGamePanelButtonHandler() {
        FindObjectOfType<AudioManager>().PlaySound("Click");
        backButton.GetComponent<Button>().enabled = true;
        StartCoroutine(CloseRateGamePanelAndUndoBlurCanvasCoroutine());
    }
}
