/// <summary>
/// One panel of the flow panels puzzle: a cylinder of rows that the player moves up and down, with
/// one passage per colour from a row on its left edge to a row on its right edge. The flows enter
/// the leftmost panel at heights 0 (red), 1 (blue) and 2 (green) and go from panel to panel; a
/// colour passes a panel only when its passage's left row sits at the height where it arrives.
/// </summary>
[System.Serializable]
public class FlowPanel
{
    /// <summary>
    /// What powerOutput returns when a colour does not get through.
    /// </summary>
    public const int Blocked = -1000;

    public string name;
    public string mainTextureName;
    public string maskTextureName;
    public bool hasBeenFlippedHorizontal;
    public bool hasBeenFlippedVertical;
    /// <summary>
    /// How far the panel is moved: its row r sits at height (r + currentRow) modulo the row count.
    /// </summary>
    public int currentRow;
    /// <summary>
    /// Passages indexed [left row, colour]: the right row where that colour leaves when it enters
    /// at this left row, or -1. GetLength(0) is the number of rows.
    /// </summary>
    public int[,] rowStart;
    /// <summary>
    /// Each colour's passage as { left row, right row }.
    /// </summary>
    public int[] redSolution;
    public int[] blueSolution;
    public int[] greenSolution;

    [System.NonSerialized]
    private FlowPanel leftPanel;
    [System.NonSerialized]
    private FlowPanel rightPanel;

    private const int Rows = 4;

    /// <summary>
    /// Every colour moves one row down the panel. The three passages keep the colours' order, so
    /// the four panels can be moved to let all three through at once.
    /// </summary>
    private static readonly FlowPanel configuration1 = Make("Configuration1", "FlowPanel_01", "FlowPanel_01_Mask", new int[] { 0, 1 }, new int[] { 1, 2 }, new int[] { 2, 3 });
    /// <summary>
    /// Every colour moves two rows.
    /// </summary>
    private static readonly FlowPanel configuration2 = Make("Configuration2", "FlowPanel_02", "FlowPanel_02_Mask", new int[] { 2, 0 }, new int[] { 3, 1 }, new int[] { 0, 2 });

    /// <summary>
    /// The shared first layout; callers take a DeepCopy before changing it.
    /// </summary>
    public static FlowPanel getConfiguration1()
    {
        return configuration1;
    }

    /// <summary>
    /// The shared second layout; callers take a DeepCopy before changing it.
    /// </summary>
    public static FlowPanel getConfiguration2()
    {
        return configuration2;
    }

    /// <summary>
    /// An independent copy of the layout, position and flags, not linked to any neighbour.
    /// </summary>
    public static FlowPanel DeepCopy(FlowPanel source)
    {
        FlowPanel copy = Make(source.name, source.mainTextureName, source.maskTextureName,
            (int[])source.redSolution.Clone(), (int[])source.blueSolution.Clone(), (int[])source.greenSolution.Clone());
        copy.currentRow = source.currentRow;
        copy.hasBeenFlippedHorizontal = source.hasBeenFlippedHorizontal;
        copy.hasBeenFlippedVertical = source.hasBeenFlippedVertical;
        return copy;
    }

    private static FlowPanel Make(string name, string mainTexture, string maskTexture, int[] red, int[] blue, int[] green)
    {
        FlowPanel panel = new FlowPanel { name = name, mainTextureName = mainTexture, maskTextureName = maskTexture, redSolution = red, blueSolution = blue, greenSolution = green };
        panel.BuildRows();
        return panel;
    }

    private void BuildRows()
    {
        rowStart = new int[Rows, 3];
        for (int row = 0; row < Rows; row++)
        {
            for (int colour = 0; colour < 3; colour++)
            {
                rowStart[row, colour] = -1;
            }
        }
        rowStart[redSolution[0], (int)FlowPanelColors.Red] = redSolution[1];
        rowStart[blueSolution[0], (int)FlowPanelColors.Blue] = blueSolution[1];
        rowStart[greenSolution[0], (int)FlowPanelColors.Green] = greenSolution[1];
    }

    /// <summary>
    /// Mirrors the panel left to right: every passage runs the other way.
    /// </summary>
    public void FlipHorizontally()
    {
        foreach (int[] solution in new int[][] { redSolution, blueSolution, greenSolution })
        {
            int left = solution[0];
            solution[0] = solution[1];
            solution[1] = left;
        }
        BuildRows();
        hasBeenFlippedHorizontal = !hasBeenFlippedHorizontal;
    }

    /// <summary>
    /// Links the panels the flows come from and go to; null at the ends of the row of panels.
    /// </summary>
    public void SetAdjacentPanels(FlowPanel left, FlowPanel right)
    {
        leftPanel = left;
        rightPanel = right;
    }

    /// <summary>
    /// Moves the panel one row up or down; the cylinder wraps round.
    /// </summary>
    public void Move(bool up)
    {
        int rows = rowStart.GetLength(0);
        currentRow = (currentRow + (up ? 1 : rows - 1)) % rows;
    }

    /// <summary>
    /// Whether the colour reaches this panel's left edge: always for the leftmost panel, otherwise
    /// when the panel on the left lets it through.
    /// </summary>
    public bool hasPower(FlowPanelColors colour)
    {
        return leftPanel == null || leftPanel.powerOutput(colour) != Blocked;
    }

    /// <summary>
    /// Height at which the colour leaves this panel's right edge, or -1000 when it is blocked here
    /// or before.
    /// </summary>
    public int powerOutput(FlowPanelColors colour)
    {
        int height = leftPanel == null ? (int)colour : leftPanel.powerOutput(colour);
        if (height == Blocked)
        {
            return Blocked;
        }
        int rows = rowStart.GetLength(0);
        int exitRow = rowStart[((height - currentRow) % rows + rows) % rows, (int)colour];
        return exitRow < 0 ? Blocked : (exitRow + currentRow) % rows;
    }
}
