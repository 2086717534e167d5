/*
 * Caches a level button's own Button and Image plus its children named ClearMark, GoalMark and
 * Text, which must exist under exactly those names.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
    public Button Button { get; set; }
    public Image ButtonImage { get; set; }
    public Image ClearMark { get; set; }
    public Image GoalMark { get; set; }
    public Text Text { get; set; }

    void Awake() {
        Button = GetComponent<Button>();
        ButtonImage = GetComponent<Image>();
        ClearMark = transform.Find("ClearMark").GetComponent<Image>();
        GoalMark = transform.Find("GoalMark").GetComponent<Image>();
        Text = transform.Find("Text").GetComponent<Text>();
    }
}
