/*
 * Ticks the toggle that matches the current Lean Localization language at start, and changes the
 * language when SelectLanguage is called.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class LanguageManager : MonoBehaviour
{
    public Toggle[] languageToggle;
    
    private void Start()
    {
        // Languages other than these two leave every toggle unchanged.
        switch (LeanLocalization.CurrentLanguage)
        {
            case "English":
                languageToggle[0].isOn = true;
                break;
            case "Simplified Chinese":
                languageToggle[1].isOn = true;
                break;
        }
    }

    public void SelectLanguage(string language)
    {
        // Selections made during the first second after the scene loads change the language
        // without a click sound.
        if (Time.timeSinceLevelLoad > 1)
        {
            FindObjectOfType<AudioManager>().PlaySound("Click");
        }
        LeanLocalization.CurrentLanguage = language;
    }
}
