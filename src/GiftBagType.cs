/// <summary>
/// Three gift bag categories: golds, diamonds, and an Other catch-all.
/// </summary>
public enum GiftBagType
{
    Golds,
    Diamonds,
    Other
}
