/// <summary>
/// The controller's mode; only Default_Interaction allows snap-turning.
/// </summary>
public enum InteractionType
{
    Default_Interaction,
    Puzzle_Interaction,
    World_Interaction,
    Inspect_Interaction
}
