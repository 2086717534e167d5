/// <summary>
/// Holds twelve static readonly string keys, each with a value equal to its field name. Callers can
/// name a key by field rather than by literal, and readonly keeps each key from being reassigned
/// after the class loads.
/// </summary>
public class ASCString {
    public static readonly string ShowBannerAd = "ShowBannerAd";
    public static readonly string ShowInterstitialAd = "ShowInterstitialAd";
    public static readonly string ShowRewardedAd = "ShowRewardedAd";
    public static readonly string UploadUserInfo = "UploadUserInfo";
    public static readonly string GetRateFlag = "GetRateFlag";
    public static readonly string StartInitialize = "StartInitialize";
    public static readonly string StartLevel = "StartLevel";
    public static readonly string FinishLevel = "FinishLevel";
    public static readonly string StartExtraLevel = "StartExtraLevel";
    public static readonly string FinishExtraLevel = "FinishExtraLevel";
    public static readonly string Evaluation = "Evaluation";
    public static readonly string GetGiftHintsButtonClick = "GetGiftHintsButtonClick";
}
