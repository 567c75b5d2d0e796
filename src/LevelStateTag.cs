/// <summary>
/// Stages of a level in the order they are played; PuzzleManager steps to the next one with ++.
/// </summary>
public enum LevelStateTag
{
    Default,
    Progress1,
    Progress2,
    End
}
