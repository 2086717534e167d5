/// <summary>
/// Six game states, from Initializing through Generating, Playing, Moving, Eliminating, to Clear.
/// </summary>
public enum GameState
{
    Initializing, Generating, Playing, Moving, Eliminating, Clear
}
