using System.Collections;
using UnityEngine;

/// <summary>
/// The hint countdown; it survives scene loads like HintManager. StartCountdown starts it unless it
/// is already running, StopCountdown stops it, and after countdownSeconds it grants one hint point
/// through Get1Hints. The grant sets the count, which starts it again while under 5.
/// </summary>
public class AutoGenerateHintManager:MonoBehaviour {
	public static AutoGenerateHintManager Instance;

	public float countdownSeconds;

	private bool isCountingDown;

	private void Awake() {
		if (Instance == null)
			Instance = this;
		else {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	private void OnEnable() {
		EventManager.StartListening(GameEventString.StartCountdown, StartCountdown);
		EventManager.StartListening(GameEventString.StopCountdown, StopCountdown);
	}

	private void OnDisable() {
		EventManager.StopListening(GameEventString.StartCountdown, StartCountdown);
		EventManager.StopListening(GameEventString.StopCountdown, StopCountdown);
	}

	private void StartCountdown() {
		if (!isCountingDown) {
			isCountingDown = true;
			StartCoroutine(CountdownCoroutine());
		}
	}

	private void StopCountdown() {
		StopAllCoroutines();
		isCountingDown = false;
	}

	private IEnumerator CountdownCoroutine() {
		yield return new WaitForSeconds(countdownSeconds);
		isCountingDown = false;
		EventManager.TriggerEvent(GameEventString.Get1Hints);
	}
}
