/*
 * Rate popup handlers. Both store 0 in RemindRateCount, which stops LevelListManager from showing
 * the popup again, and the rate button also opens the store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateGame : MonoBehaviour
{
    int remindRateCount;

    public void RateButtonHandler() {
        remindRateCount = 0;
        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
        Application.OpenURL("market://details?id=com.RenreRex.Game1121");
    }
    public void NoButtonHandler() {
        remindRateCount = 0;
        PlayerPrefs.SetInt("RemindRateCount", remindRateCount);
    }
}
