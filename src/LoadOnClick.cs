/*
 * Handles the menu buttons that move between scenes. Each public handler plays a click sound, sets
 * shared state in PublicInfo, and starts a coroutine. That coroutine records the current scene as
 * the previous one, begins an async load with activation held back, and plays a swipe-out
 * animation on the scene's Panel. The new scene activates only when the panel reaches OutIdle, and
 * it reads previousSceneName to pick its entry animation. A per-instance flag lets only the first
 * click start a transition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadOnClick : MonoBehaviour
{
    int buttonLevel;
    /// <summary>
    /// Shared by every coroutine below: LoadSceneAsyncCoroutine assigns it, and the caller releases
    /// activation once the exit animation ends.
    /// </summary>
    AsyncOperation async;
    /// <summary>
    /// Cleared when a transition starts so later clicks on this component are ignored; nothing here
    /// sets it back.
    /// </summary>
    bool buttonIsCanClick = true;

    /// <summary>
    /// Reads the level number from the button's child Text and saves the scroll position of the
    /// list chosen by IsNormalLevel. Callers must therefore set that flag first, as LoadLevelScene
    /// and LoadExtraLevelScene do.
    /// </summary>
    void OnClicked(Button button) {
        buttonLevel = int.Parse(button.GetComponentInChildren<Text>().text);
        if(PublicInfo.IsNormalLevel) {
            PublicInfo.LevelListScrollRectPosition = LevelListManager.levelScrollRect.verticalNormalizedPosition;
        }
        else {
            PublicInfo.ExtraLevelListScrollRectPosition = ExtraLevelListManager.levelScrollRect.verticalNormalizedPosition;
        }
    }
    public void LoadCurrentLevelScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            PublicInfo.DisableSwipeTiles = false;
            buttonIsCanClick = false;
            StartCoroutine(LoadCurrentLevelSceneCoroutine());
        }
    }
    public void LoadLevelScene(Button button) {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            PublicInfo.DisableSwipeTiles = false;
            PublicInfo.IsNormalLevel = true;
            buttonIsCanClick = false;
            OnClicked(button);
            StartCoroutine(LoadLevelSceneCoroutine(buttonLevel));
        }
    }
    public void LoadExtraLevelScene(Button button) {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            PublicInfo.DisableSwipeTiles = false;
            PublicInfo.IsNormalLevel = false;
            buttonIsCanClick = false;
            OnClicked(button);
            StartCoroutine(LoadLevelSceneCoroutine(buttonLevel));
        }
    }
    public void LoadTutorialScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            PublicInfo.DisableSwipeTiles = false;
            buttonIsCanClick = false;
            Tutorial.tutorial.Id = 1;
            StartCoroutine(LoadTutorialSceneCoroutine());
        }
    }
    public void LoadLevelListScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            buttonIsCanClick = false;
            StartCoroutine(LoadLevelListSceneCoroutine());
        }
    }
    /// <summary>
    /// Loads the extra list only when LicenseOfExtraLevel01 is 1; otherwise just the click sound
    /// plays and the button stays usable.
    /// </summary>
    public void LoadExtraLevel_01_ListScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            if(PlayerPrefs.GetInt("LicenseOfExtraLevel01", 0) == 1) {
                buttonIsCanClick = false;
                StartCoroutine(LoadExtraLevel_01_ListSceneCoroutine());
            }
        }
    }
    /// <summary>
    /// Returns to whichever list the last level came from, judged by IsNormalLevel.
    /// </summary>
    public void BackToLevelListScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            buttonIsCanClick = false;
            if(PublicInfo.IsNormalLevel) {
                StartCoroutine(LoadLevelListSceneCoroutine());
            } else {
                StartCoroutine(LoadExtraLevel_01_ListSceneCoroutine());
            }
        }
    }
    public void LoadCoverScene() {
        if(buttonIsCanClick) {
            FindObjectOfType<AudioManager>().PlaySound("Click");
            PublicInfo.DisableSwipeTiles = false;
            buttonIsCanClick = false;
            StartCoroutine(LoadCoverSceneCoroutine());
        }
    }
    /// <summary>
    /// With allowSceneActivation false, isDone stays false, so this loop waits until the caller
    /// sets activation to true. StartCoroutine runs this up to its first yield at once, so async is
    /// assigned before the caller reads it.
    /// </summary>
    IEnumerator LoadSceneAsyncCoroutine(string sceneName) {
        async = SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = false;

        EventManager.TriggerEvent(GameEventString.HideMessage);

        while(!async.isDone) {
            yield return null;
        }
    }
    IEnumerator LoadCoverSceneCoroutine() {
        // Recorded before loading so the next scene's Start can read it.
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        StartCoroutine(LoadSceneAsyncCoroutine("Cover"));

        // Leaving a list, the back button is moved under the panel so it slides out with it.
        if(PublicInfo.previousSceneName == "LevelList" || PublicInfo.previousSceneName == "ExtraLevel_01_List") {
            GameObject.Find("BackButton").transform.SetParent(GameObject.Find("Panel").transform, false);
        }

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();
        if(PublicInfo.previousSceneName == "LevelList" || PublicInfo.previousSceneName == "ExtraLevel_01_List" || PublicInfo.previousSceneName == "Main" || PublicInfo.previousSceneName == "Tutorial") {
            panelAnim.Play("SwipeOutToRight");
        }
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    IEnumerator LoadTutorialSceneCoroutine() {
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();

        StartCoroutine(LoadSceneAsyncCoroutine("Tutorial"));
        panelAnim.Play("SwipeOutToLeft");

        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    IEnumerator LoadCurrentLevelSceneCoroutine() {
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        PublicInfo.IsNormalLevel = true;
        // Resumes at the saved progress level, or 1 when none is stored.
        Level.level.Id = PlayerPrefs.GetInt("CurrentProgressLevel", 1);

        StartCoroutine(LoadSceneAsyncCoroutine("Main"));

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();
        panelAnim.Play("SwipeOutToLeft");
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    IEnumerator LoadLevelListSceneCoroutine() {
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();

        StartCoroutine(LoadSceneAsyncCoroutine("LevelList"));

        // From the cover the panel leaves to the left. From a level, the back button is moved to
        // its regular spot and disabled, and the panel leaves to the right.
        if(PublicInfo.previousSceneName == "Cover") {
            panelAnim.Play("SwipeOutToLeft");
        } else if(PublicInfo.previousSceneName == "Main") {
            GameObject backButton = GameObject.Find("BackButton");
            backButton.transform.SetParent(GameObject.Find("RegularButtonPosition").transform, false);
            backButton.GetComponent<Button>().enabled = false;
            panelAnim.Play("SwipeOutToRight");
        }
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    IEnumerator LoadExtraLevel_01_ListSceneCoroutine() {
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();

        StartCoroutine(LoadSceneAsyncCoroutine("ExtraLevel_01_List"));

        if(PublicInfo.previousSceneName == "Cover") {
            panelAnim.Play("SwipeOutToLeft");
        } else if(PublicInfo.previousSceneName == "Main") {
            GameObject backButton = GameObject.Find("BackButton");
            backButton.transform.SetParent(GameObject.Find("RegularButtonPosition").transform, false);
            backButton.GetComponent<Button>().enabled = false;
            panelAnim.Play("SwipeOutToRight");
        }
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
    /// <summary>
    /// Stores the chosen number on Level or ExtraLevel; LevelTitle later shows this Id in the Main
    /// scene.
    /// </summary>
    IEnumerator LoadLevelSceneCoroutine(int level) {
        PublicInfo.previousSceneName = SceneManager.GetActiveScene().name;

        if(PublicInfo.IsNormalLevel) {
            Level.level.Id = level;
        } else {
            ExtraLevel.level.Id = level;
        }

        StartCoroutine(LoadSceneAsyncCoroutine("Main"));

        // From a list, the back button is moved to its regular position and disabled before the
        // panel swipes out.
        if(PublicInfo.previousSceneName == "LevelList" || PublicInfo.previousSceneName == "ExtraLevel_01_List") {
            GameObject backButton = GameObject.Find("BackButton");
            backButton.transform.SetParent(GameObject.Find("RegularButtonPosition").transform, false);
            backButton.GetComponent<Button>().enabled = false;
        }

        Animator panelAnim = GameObject.Find("Panel").GetComponent<Animator>();
        panelAnim.Play("SwipeOutToLeft");
        while(!panelAnim.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
}
