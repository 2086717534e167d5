/*
 * Singleton component that, on each assignment of its step count, rewrites two text labels with
 * the count and the current level's required steps. Other code reaching it through Instance needs
 * Awake to have run first.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class UnlockHintStep : MonoBehaviour
{
    public static UnlockHintStep Instance; // 单例

    private int unlockHintStepCount; // 解锁提示暂停的步数

    public Text[] UnlockHintStepCountText = new Text[2]; // 解锁提示暂停的步数(第一个用于解锁提示; 第二个用于提示文本显示)

    public int UnlockHintStepCount
    {
        get => unlockHintStepCount; set
        {
            // Both labels are refreshed on every assignment, even when the value is unchanged.
            unlockHintStepCount = value;

            // The total comes from Level.level when the normal-level flag is set, otherwise from
            // ExtraLevel.level; a count of 3 with 10 steps shows 3/10.
            if (PublicInfo.IsNormalLevel)
            {
                UnlockHintStepCountText[0].text = string.Format("{0}/{1}", unlockHintStepCount.ToString(), Level.level.stepCounts);
                // The translated format string receives the count and total as arguments 0 and 1.
                UnlockHintStepCountText[1].text = string.Format(LeanLocalization.GetTranslationText("UnlockedStepsText"), unlockHintStepCount.ToString(), Level.level.stepCounts);
            } 
            else
            {
                UnlockHintStepCountText[0].text = string.Format("{0}/{1}", unlockHintStepCount.ToString(), ExtraLevel.level.stepCounts);
                UnlockHintStepCountText[1].text = string.Format(LeanLocalization.GetTranslationText("UnlockedStepsText"), unlockHintStepCount.ToString(), ExtraLevel.level.stepCounts);
            }
        } 
    }
    // 初始化
    private void Awake() => Instance = this;
}
