/*
 * Draws a frame rate near the top-right corner, recomputed every updateInterval seconds of real
 * time, unaffected by timeScale.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    double lastInterval;
    int frames = 0;
    float fps;

    void Start() {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void OnGUI() {
        GUIStyle fontStyle = new GUIStyle();
        fontStyle.fontSize = 40;
        fontStyle.normal.textColor = new Color32(100, 100, 100, 255);
        GUI.Label(new Rect(Screen.width - 120, 20, 100, 100), fps.ToString("f2"), fontStyle);
    }

    void Update() {
        ++frames;

        float timeNow = Time.realtimeSinceStartup;
        // Averages over the elapsed window, so 30 frames in 0.5 s gives 60, then the count
        // restarts.
        if(timeNow > lastInterval + updateInterval) {
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
