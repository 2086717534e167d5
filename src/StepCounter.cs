/*
 * Shows the step count in two texts: the first as the plain number, the second inserted into the
 * localized ThisTurnSteps format string read in Start. Other code reaches it through Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Lean.Localization;

public class StepCounter : MonoBehaviour
{
    public static StepCounter Instance;
    private int stepCount;
    public int StepCount {
        get {
            return stepCount;
        }
        set {
            stepCount = value;
            StepCountText[0].text = stepCount.ToString();
            StepCountText[1].text = string.Format(translationText, stepCount.ToString());
        }
    }
    public Text[] StepCountText = new Text[2];
    string translationText;

    void Awake() {
        Instance = this;
    }

    void Start() {
        translationText = LeanLocalization.GetTranslationText("ThisTurnSteps");
    }
}
