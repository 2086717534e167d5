// Stand-in for the ads, rating and analytics services that listen to ASCString's events. The player
// starts it once. The ad always counts as watched; nothing is ever bought, and no licence is granted.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AdServices : MonoBehaviour
{
    /// <summary>The hint points that the gift button hands out.</summary>
    public int giftHints = 5;

    Dictionary<string, UnityAction> handlers = new Dictionary<string, UnityAction>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        handlers[ASCString.ShowRewardedAd] = ShowRewardedAd;
        handlers[ASCString.GetRateFlag] = GetRateFlag;
        handlers[ASCString.GetGiftHintsButtonClick] = GetGiftHints;
        foreach (string name in new[] { ASCString.UploadUserInfo, ASCString.StartInitialize, ASCString.StartLevel,
                ASCString.FinishLevel, ASCString.StartExtraLevel, ASCString.FinishExtraLevel, ASCString.Evaluation })
            handlers[name] = () => print("service: " + name);
    }

    void OnEnable()
    {
        foreach (KeyValuePair<string, UnityAction> handler in handlers)
            EventManager.StartListening(handler.Key, handler.Value);
    }

    void OnDisable()
    {
        foreach (KeyValuePair<string, UnityAction> handler in handlers)
            EventManager.StopListening(handler.Key, handler.Value);
    }

    void ShowRewardedAd()
    {
        PublicInfo.AdWasFinished = true;
        EventManager.TriggerEvent(GameEventString.GetRewardedAdHint);
    }

    void GetRateFlag()
    {
        PublicInfo.GetRateFlag = true;
    }

    void GetGiftHints()
    {
        PublicInfo.GiftHints = giftHints;
        EventManager.TriggerEvent(GameEventString.GetGiftHints);
    }
}
