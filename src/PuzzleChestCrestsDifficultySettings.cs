using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Difficulty settings for the chest crests puzzle
/// </summary>
[CreateAssetMenu(menuName = "Puzzle Difficulties/ChestCrest")]
public class PuzzleChestCrestsDifficultySettings : PuzzleDifficultySettings
{
    /// <summary>
    /// Chooses how icons are spread across the crests of the rings; the inline notes give each
    /// mode's rule.
    /// </summary>
    public enum IconsOnCrestPairing
    {
        Pairs,       // A pair of icons is always present on a crest
        Unique,      // A single icon is only present on two rings at most
        UniqueAndShared // The above rule + one icon can be present on all the rings
    }

    public List<PuzzleChestCrests.Mottos> mottos;
    public List<PuzzleChestCrests.Icons> icons;
    public IconsOnCrestPairing iconsOnCrestPairing = IconsOnCrestPairing.Pairs;
    /// <summary>
    /// Counts are per player, so total crests scale with the number of players.
    /// </summary>
    public int nbSolutionCrestsPerPlayer = 2;
    public int nbNoiseCrestsPerPlayer = 1;

    private void OnValidate()
    {
    }
}
