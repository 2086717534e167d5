/*
 * Shows a rate panel whenever the ShowRateGamePanel event fires, listening only while this
 * component is enabled. Appear and Disappear play on the RateGamePanel animator.
 */
using System.Collections;
using UnityEngine;
using Lean.Localization;

public class RateGameManager : MonoBehaviour
{
    Animator animRateGamePanel;

    void Awake() {
        animRateGamePanel = GameObject.Find("RateGamePanel").GetComponent<Animator>();
    }

    void OnEnable() {
        EventManager.StartListening(GameEventString.ShowRateGamePanel, PopUpRateGamePanel);
    }

    void OnDisable() {
        EventManager.StopListening(GameEventString.ShowRateGamePanel, PopUpRateGamePanel);
    }

    void PopUpRateGamePanel() {
        StartCoroutine(ShowRateGamePanelCoroutine());
    }

    IEnumerator ShowRateGamePanelCoroutine() {
        AudioManager.Instance.PlaySound("AllComplete");
        animRateGamePanel.Play("Appear");
        yield return null;
        while(!animRateGamePanel.GetCurrentAnimatorStateInfo(0).IsName("Idle")) {
            yield return null;
        }
    }

    /// <summary>
    /// The close animation is started first, then AlreadyRated is saved and the Evaluation and
    /// Get5Hints events are raised in the same frame, without waiting for the animation.
    /// </summary>
    public void OnEvaluationClick() {
        CloseRateGamePanelButtonHandler();
        PlayerPrefs.SetInt("AlreadyRated", 1);
        EventManager.TriggerEvent(ASCString.Evaluation);
        EventManager.TriggerEvent(GameEventString.Get5Hints);
    }

    IEnumerator CloseRateGamePanelAndUndoBlurCanvasCoroutine() {
        animRateGamePanel.Play("Disappear");
        while(!animRateGamePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle")) {
            yield return null;
        }
    }

    public void CloseRateGamePanelButtonHandler() {
        AudioManager.Instance.PlaySound("Click");
        StartCoroutine(CloseRateGamePanelAndUndoBlurCanvasCoroutine());
    }
}
