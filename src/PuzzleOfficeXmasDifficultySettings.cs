/*
 * Editor-created difficulty asset for the fraction-dial puzzle. OnValidate only logs warnings, for
 * an empty multiplier list or an empty fraction range, and changes nothing.
 */
using UnityEngine;
using System;

[CreateAssetMenu(menuName = "Puzzle Difficulties/OfficeXmas")]
public class PuzzleOfficeXmasDifficultySettings : PuzzleDifficultySettings
{
	public enum DialNumbers
	{
		Four,
		Six,
		Random
	}

	/// <summary>
	/// Values 0 to 4 are compared with dial positions, so their order must match the dial list;
	/// None pre-solves no dial.
	/// </summary>
	public enum SymbolToLock
	{
		GingerBreadMan,
		Penguin,
		SantaHat,
		Sombrero,
		Megalodon,
		None
	}

	public int[] multipliers;
	public SymbolToLock symbolToLock;
	public DialNumbers dialNumbers;

    public bool useAllDials;

	public int minFractionElementInclusive = 1;
	public int maxFractionElementExclusive = 5;
	[Range(0,1)]
	public float dialNumbersSixProbability = 0.5f;

    [Range(0,1)]
    public float percentageOfPartySlides = 0.5f;
    public int nbSlides = 10;

    void OnValidate()
    {
        if(multipliers.Length == 0)
        {
            Logger.LogWarningFormat("No multiplier set in {0}", this.name);
        }

        if(minFractionElementInclusive >= maxFractionElementExclusive)
        {
            Logger.LogWarningFormat("Invalid range {1}-{2} for fraction elements in {0}", this.name, minFractionElementInclusive, maxFractionElementExclusive);
        }
    }
}
