/// <summary>
/// The three flows of the flow panels puzzle; the value is the column of the puzzle's lights array.
/// </summary>
public enum FlowPanelColors
{
    Red,
    Blue,
    Green
}
