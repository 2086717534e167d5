/*
 * Grants hint points to the player in response to game events and shows a localized "received"
 * message on an animated panel. A single persistent instance subscribes in OnEnable, and each
 * event starts a coroutine. The coroutine updates the total stored in PlayerPrefs under
 * "PlayerHintPoints", copies it into PlayerHintPoints.PlayerHintPointsNumber, writes the count
 * into the message text and replays the panel. HideMessage dismisses the panel unless it is
 * already in OutIdle.
 */
using System.Collections;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class HintManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later copy destroys itself.
    /// </summary>
    public static HintManager Instance;

    private Text receiveMessageText;

    private Animator animReceivePanel;

    private void Awake()
    {
        //Makes sure that there's only one instance in the game
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // The return skips the scene lookups below for the duplicate.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        // Both objects must be active in the scene when this runs; GameObject.Find returns null
        // otherwise, and GetComponent then throws.
        receiveMessageText = GameObject.Find("ReceiveMessageText").GetComponent<Text>();
        animReceivePanel = GameObject.Find("ReceivePanel").GetComponent<Animator>();
    }

    private void OnEnable()
    {
        EventManager.StartListening(GameEventString.HideMessage, delegate { HideMessage(); });
        // Coroutines are started by name, so these strings must match the method names below
        // exactly.
        EventManager.StartListening(GameEventString.GetFirst10Hints, delegate { StartCoroutine("Get10HintsAtFirstTimeCoroutine"); });
        EventManager.StartListening(GameEventString.GetRewardedAdHint, delegate { StartCoroutine("Get3HintsCoroutine"); });
        EventManager.StartListening(GameEventString.Get1Hints, delegate { StartCoroutine("Get1HintsCoroutine"); });
        EventManager.StartListening(GameEventString.GetGiftHints, delegate { StartCoroutine("GetGiftHintsCoroutine"); });
        EventManager.StartListening(GameEventString.Get5Hints, delegate { StartCoroutine("Get5HintsCoroutine"); });
    }

    private void Start()
    {
        animReceivePanel.Play("OutIdle");
    }

    private IEnumerator GetGiftHintsCoroutine()
    {
        receiveMessageText.text = string.Format(LeanLocalization.GetTranslationText("ReceiveMessageText"), PublicInfo.GiftHints);

        // GetInt returns 0 when the key is absent, so the first grant simply stores the gift
        // count.
        var playerHintPoints = PlayerPrefs.GetInt("PlayerHintPoints");
        playerHintPoints += PublicInfo.GiftHints;
        PlayerPrefs.SetInt("PlayerHintPoints", playerHintPoints);

        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");

        // Clearing the pending gift means a repeated event credits nothing more; for example, 4
        // stored plus 3 gifted gives 7, and then GiftHints is 0.
        PublicInfo.GiftHints = 0;

        // Jumping to OutIdle and waiting one frame before ShowMessage restarts the show animation,
        // even if the panel is still displaying an earlier message.
        animReceivePanel.Play("OutIdle");

        yield return null;

        animReceivePanel.Play("ShowMessage");
    }

    private IEnumerator Get1HintsCoroutine()
    {
        receiveMessageText.text = string.Format(LeanLocalization.GetTranslationText("ReceiveMessageText"), 1);

        var playerHintPoints = PlayerPrefs.GetInt("PlayerHintPoints");
        playerHintPoints += 1;
        PlayerPrefs.SetInt("PlayerHintPoints", playerHintPoints);

        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");

        animReceivePanel.Play("OutIdle");

        yield return null;

        animReceivePanel.Play("ShowMessage");

        // Tells other listeners that the stored count changed.
        EventManager.TriggerEvent(GameEventString.UpdatePlayerHintNumber);
    }

    private IEnumerator Get3HintsCoroutine()
    {
        receiveMessageText.text = string.Format(LeanLocalization.GetTranslationText("ReceiveMessageText"), 3);

        var playerHintPoints = PlayerPrefs.GetInt("PlayerHintPoints");
        playerHintPoints += 3;
        PlayerPrefs.SetInt("PlayerHintPoints", playerHintPoints);

        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");

        animReceivePanel.Play("OutIdle");

        yield return null;

        animReceivePanel.Play("ShowMessage");

        EventManager.TriggerEvent(GameEventString.UpdatePlayerHintNumber);
    }

    private IEnumerator Get5HintsCoroutine()
    {
        receiveMessageText.text = string.Format(LeanLocalization.GetTranslationText("ReceiveMessageText"), 5);

        var playerHintPoints = PlayerPrefs.GetInt("PlayerHintPoints");
        playerHintPoints += 5;
        PlayerPrefs.SetInt("PlayerHintPoints", playerHintPoints);

        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");

        animReceivePanel.Play("OutIdle");

        yield return null;

        animReceivePanel.Play("ShowMessage");

        EventManager.TriggerEvent(GameEventString.UpdatePlayerHintNumber);
    }

    private IEnumerator Get10HintsAtFirstTimeCoroutine()
    {
        receiveMessageText.text = string.Format(LeanLocalization.GetTranslationText("ReceiveMessageText"), 10);

        // Overwrites rather than adds, so any previous total is replaced by 10.
        PlayerPrefs.SetInt("PlayerHintPoints", 10);

        PlayerHintPoints.PlayerHintPointsNumber = PlayerPrefs.GetInt("PlayerHintPoints");

        animReceivePanel.Play("OutIdle");

        yield return null;

        animReceivePanel.Play("ShowMessage");
    }

    private void HideMessage()
    {
        // Checks base layer 0 so that an already hidden panel does not play the hide animation
        // again.
        if (!animReceivePanel.GetCurrentAnimatorStateInfo(0).IsName("OutIdle"))
        {
            animReceivePanel.Play("HideMessage");
        }
    }
}
