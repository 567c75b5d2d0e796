/*
 * Holds the balance puzzle's difficulty tuning as an asset made from the editor's create menu, and
 * on every inspector edit pulls each field back to its lower bound.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Puzzle Difficulties/Balance")]
public class PuzzleBalanceDifficultySettings : PuzzleDifficultySettings
{
    [Header("Weights")]
    [Tooltip("Minimum values - x = 2, y = 4")]
    public Vector2 QuantityNeededRange = new Vector2(2f, 4f);
    public bool WeightOnAllScales = false;
    [Tooltip("Minimum = 5")]
    public int TotalOfWeightsAvailable = 5;
    [Header("Answer")]
    [Tooltip("-1 = no limit")]
    public int MaximumNumberOfSolutions = -1;
    public int MaximumNearestCombinations = 1;

    /// <summary>
    /// Clamps run before the swap, so the range ends up ordered with x at least 2 and y at least 4:
    /// for example x = 5, y = 3 becomes y = 4, then the swap gives x = 4, y = 5.
    /// </summary>
    private void OnValidate()
    {
        if (QuantityNeededRange.x < 2)
        {
            QuantityNeededRange.x = 2;
        }

        if (QuantityNeededRange.y < 4)
        {
            QuantityNeededRange.y = 4;
        }

        if (QuantityNeededRange.y < QuantityNeededRange.x)
        {
            float change = QuantityNeededRange.y;
            QuantityNeededRange.y = QuantityNeededRange.x;
            QuantityNeededRange.x = change;
        }

        if (TotalOfWeightsAvailable < 5)
        {
            TotalOfWeightsAvailable = 5;
        }

        if (MaximumNumberOfSolutions < -1)
        {
            MaximumNumberOfSolutions = -1;
        }

        if (MaximumNearestCombinations <= 0)
        {
            MaximumNearestCombinations = 1;
        }
    }
}
