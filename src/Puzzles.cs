/// <summary>
/// Every puzzle the game can place. None marks "no puzzle"; Count stays last.
/// </summary>
public enum Puzzles
{
    None,
    Keypad,
    Balance,
    LightSwitches,
    Boiler,
    FlowPanels,
    SlidingBlocks,
    InstructionRelay,
    Jigsaw,
    UsernamePassword,
    XRay,
    ChestCrests,
    OfficeXmas,
    Count
}
