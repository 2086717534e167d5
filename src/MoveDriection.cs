/// <summary>
/// The four directions a move can take: up, down, left or right.
/// </summary>
public enum MoveDriection
{
    Up, Down, Left, Right
}
