/*
 * Static fields shared across scenes, which keep their values through scene loads.
 * previousSceneName is null until the first transition, and both scroll positions default to 1,
 * the top of a vertical ScrollRect.
 */
using UnityEngine;

public class PublicInfo
{
    public static string previousSceneName;
    public static int AllFrameRate = 60;
    public static bool DisableSwipeTiles = false;
    public static bool WillResetTutorialTiles = false;
    public static bool FirstLoadCover = true;
    public static bool AdIsOnPlaying;
    public static bool AdWasFinished;
    public static bool IsOnBuying;
    public static bool SuccessPurchase = false;
    public static bool IsRestoring;
    public static int CurrentLevel;
    public static float LevelListScrollRectPosition = 1.0f;
    public static float ExtraLevelListScrollRectPosition = 1.0f;
    public static Vector2 zeroSizeDelta = new Vector2(0, 0);
    public static bool IsNormalLevel = true;
    public static int GiftHints = 0;
    public static bool ReadyToCheckAppState = false;
    public static bool GetRateFlag = false;
}
