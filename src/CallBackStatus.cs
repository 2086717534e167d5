/// <summary>
/// The two outcomes a callback can report: succeeded or failed.
/// </summary>
public enum CallBackStatus
{
    SUCCEED,
    FAILURE,
}
