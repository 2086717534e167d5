/*
 * Holds the mute and unmute sprites, reachable through a static instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButtonSprite : MonoBehaviour
{
    public Sprite unmuteSprite, muteSprite;

    public static SoundButtonSprite instance;

    void Awake() {
        instance = this;
    }
}
