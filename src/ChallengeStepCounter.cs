/*
 * Reports the current level's step count, read from Level or ExtraLevel depending on
 * PublicInfo.IsNormalLevel, and shows it once in the first text at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeStepCounter:MonoBehaviour {
	public static ChallengeStepCounter Instance;

	private int challengeStepCount;

	public Text[] ChallengeStepCountText = new Text[2];

	public int ChallengeStepCount {
		// Each read overwrites the stored field, so a value passed to the setter is never
		// returned.
		get {
			if (PublicInfo.IsNormalLevel)
				challengeStepCount = Level.level.stepCounts;
			else
				challengeStepCount = ExtraLevel.level.stepCounts;
			return challengeStepCount;
		}
		set { challengeStepCount = value; }
	}

	private void Awake() {
		Instance = this;
	}

	private void Start() {
		if (PublicInfo.IsNormalLevel)
			ChallengeStepCountText[0].text = Level.level.stepCounts.ToString();
		else
			ChallengeStepCountText[0].text = ExtraLevel.level.stepCounts.ToString();
	}
}
