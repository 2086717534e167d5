/// <summary>
/// Names of the game's own events, raised and listened to through EventManager. Each value equals
/// its field name.
/// </summary>
public class GameEventString {
    public static readonly string HideMessage = "HideMessage";
    public static readonly string GetFirst10Hints = "GetFirst10Hints";
    public static readonly string GetRewardedAdHint = "GetRewardedAdHint";
    public static readonly string Get1Hints = "Get1Hints";
    public static readonly string GetGiftHints = "GetGiftHints";
    public static readonly string Get5Hints = "Get5Hints";
    public static readonly string LevelWasCleared = "LevelWasCleared";
    public static readonly string RestartWasPressed = "RestartWasPressed";
    public static readonly string ShowRateGamePanel = "ShowRateGamePanel";
    public static readonly string StartCountdown = "StartCountdown";
    public static readonly string StopCountdown = "StopCountdown";
    public static readonly string UpdatePlayerHintNumber = "UpdatePlayerHintNumber";
}
