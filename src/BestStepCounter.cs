/*
 * Shows a best step count through its setter. A value of 0 writes "-" to the first text and leaves
 * the second unchanged. Any other value writes the number and fills it into the localized
 * "BestSteps" text.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class BestStepCounter:MonoBehaviour {
	public static BestStepCounter Instance;

	private int bestStepCount;

	public Text[] BestStepCountText = new Text[2];

	public int BestStepCount {
		get { return bestStepCount; }
		set {
			bestStepCount = value;
			if (bestStepCount == 0)
				BestStepCountText[0].text = "-";
			else {
				BestStepCountText[0].text = bestStepCount.ToString();
				BestStepCountText[1].text = string.Format(LeanLocalization.GetTranslationText("BestSteps"), bestStepCount.ToString());
			}
		}
	}

	private void Awake() {
		Instance = this;
	}
}
