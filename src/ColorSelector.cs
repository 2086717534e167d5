/*
 * Saves colorId to PlayerPrefs and copies this image's color and its SecondColor child's color
 * into the shared static array. The click sounds only after the level's first second.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSelector:MonoBehaviour {
	public int colorId;

	public static Color[] colorArray = new Color[2];

	public void OnToggle() {
		if (Time.timeSinceLevelLoad > 1f)
			FindObjectOfType<AudioManager>().PlaySound("Click");
		PlayerPrefs.SetInt("PlayerSelectColor", colorId);
		colorArray[0] = gameObject.GetComponent<Image>().color;
		colorArray[1] = transform.Find("SecondColor").GetComponent<Image>().color;
	}
}
