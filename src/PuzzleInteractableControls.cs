/// <summary>
/// The kind of control an instruction relay controller is: the relay reads its value as a
/// toggle, a dial position or a slider position.
/// </summary>
public enum PuzzleInteractableControls
{
    Button,
    Dial,
    Slider
}
