/// <summary>
/// Puzzle difficulty; HostingMatchPanel steps through the values and wraps after Hard.
/// </summary>
public enum DifficultyType
{
    Easy,
    Medium,
    Hard
}
