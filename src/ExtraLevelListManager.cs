using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the extra level list screen: orders the 50 level buttons, locks and marks them from saved
/// extra-level progress and plays the entry slide.
/// </summary>
public class ExtraLevelListManager : MonoBehaviour {
    GameObject backButton, panel, regularButtonPosition;
    Animator panelAnim;

    public static ScrollRect levelScrollRect;
    LevelButton[] levelButtonArray;
    /// <summary>
    /// Indexed by extra level number minus one.
    /// </summary>
    LevelButton[] sortLevelButtonArray = new LevelButton[50];

    Color32 disableColor = new Color32(200, 200, 200, 255);

    int currentLevel;

    void Awake() {
        Application.targetFrameRate = PublicInfo.AllFrameRate;

        backButton = GameObject.Find("BackButton");
        panel = GameObject.Find("Panel");
        regularButtonPosition = GameObject.Find("RegularButtonPosition");
        panelAnim = panel.GetComponent<Animator>();

        levelButtonArray = FindObjectsOfType<LevelButton>();
        levelScrollRect = GameObject.Find("LevelScroll").GetComponent<ScrollRect>();
    }

    IEnumerator Start() {
        if(PlayerPrefs.GetInt("AudioListenerVolume") == 1) {
            AudioListener.volume = 1;
        } else {
            AudioListener.volume = 0;
        }

        levelScrollRect.verticalNormalizedPosition = PublicInfo.ExtraLevelListScrollRectPosition;

        for(int i = 0; i < levelButtonArray.Length; i++) {
            sortLevelButtonArray[int.Parse(levelButtonArray[i].Text.text) - 1] = levelButtonArray[i];
        }

        currentLevel = PlayerPrefs.GetInt("CurrentProgressExtraLevel_01", 1);

        for(int i = currentLevel; i < sortLevelButtonArray.Length; i++) {
            sortLevelButtonArray[i].ButtonImage.color = disableColor;
            sortLevelButtonArray[i].Button.enabled = false;
        }

        for(int i = 0; i < sortLevelButtonArray.Length; i++) {
            sortLevelButtonArray[i].ClearMark.enabled = PlayerPrefs.GetInt("Extra_Level_01_" + (i + 1) + "_Clear", 0) != 0;
            sortLevelButtonArray[i].GoalMark.enabled = PlayerPrefs.GetInt("Extra_Level_01_" + (i + 1) + "_Goal", 0) != 0;
        }

        // Kept disabled until the panel has slid in, as on the level list.
        backButton.GetComponent<Button>().enabled = false;
        if(PublicInfo.previousSceneName == "Cover") {
            backButton.transform.SetParent(panel.transform, false);
            panelAnim.Play("SwipeInFromRight");
        } else if(PublicInfo.previousSceneName == "Main") {
            backButton.transform.SetParent(regularButtonPosition.transform, false);
            panelAnim.Play("SwipeInFromLeft");
        } else {
            panelAnim.Play("Idle");
        }

        // A state set by Play is only reported from the next frame.
        yield return null;
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }
        backButton.GetComponent<Button>().enabled = true;
    }
}
