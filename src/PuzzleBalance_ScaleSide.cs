/// <summary>
/// The two pans of the balance puzzle.
/// </summary>
public enum PuzzleBalance_ScaleSide
{
    Left,
    Right
}
