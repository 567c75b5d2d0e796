/// <summary>
/// The kinds of surface a puzzle position node offers.
/// </summary>
public enum PuzzleSurfaces
{
    Floor,
    Wall
}
