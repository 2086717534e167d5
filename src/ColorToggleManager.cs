/*
 * Finds the toggles Color0 to Color8 by name in Awake, then at Start turns on the one whose index
 * is saved in PlayerPrefs, or 0 if none is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorToggleManager:MonoBehaviour {
	private Toggle[] colorToggle = new Toggle[9];

	private void Awake() {
		for (var i = 0; i < colorToggle.Length; ++i)
			colorToggle[i] = GameObject.Find(string.Format("Color{0}", i)).GetComponent<Toggle>();
	}

	private void Start() {
		colorToggle[PlayerPrefs.GetInt("PlayerSelectColor", 0)].isOn = true;
	}
}
