/*
 * Shows the current level's Id in the first title text, taken from Level or ExtraLevel depending
 * on IsNormalLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTitle : MonoBehaviour
{
    public static LevelTitle Instance;
    public Text[] LevelTitleText = new Text[2];

    void Start() {
        if(PublicInfo.IsNormalLevel) {
            LevelTitleText[0].text = Level.level.Id.ToString();
        } else {
            LevelTitleText[0].text = ExtraLevel.level.Id.ToString();
        }
    }

    void Awake() {
        Instance = this;
    }
}
