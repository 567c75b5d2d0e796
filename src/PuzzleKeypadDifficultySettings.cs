/*
 * Editor-created difficulty asset for the keypad puzzle: symbol set, symbol rotation on keypads
 * and infopads, solution rules and infopad counts. OnValidate raises both counts to at least one
 * and clamps the negative rotation percentages and intervals to zero. It also resets any forced
 * solution that does not parse as an int to the NoForcedSolution sentinel, so readers see either
 * the sentinel or an integer string.
 */
using UnityEngine;
using System;
using GVR.Audio;

[CreateAssetMenu(menuName = "Puzzle Difficulties/Keypad")]
public class PuzzleKeypadDifficultySettings : PuzzleDifficultySettings
{
    public enum SymbolSetType
    {
        Numeric,
        Arabic,
        Astrology,
        Cambodge,
        Devanagari,
        Japanese,
        Malayalam,
        Needle,
        Pictogram,
        Solar
    }

    /// <summary>
    /// Sentinel for "no forced solution". Any other ForcedSolutionValue must parse with
    /// int.TryParse, or OnValidate writes this value back.
    /// </summary>
    public const string NoForcedSolution = "No forced value set";

    [Header("Keypad")]
    public SymbolSetType SymbolSet;
    public bool shouldHaveHalfKeys = false;
    public bool shouldRandomizeSymbolsOnInput = false;
    [Range(0,1)]
    public float percentSymbolsRotatingForKeypads;
    public float rotationSpeedDegreePerSecForKeypads;
    public float rotationIntervalSecForKeypads;
    [Range(0,1)]
    public float percentSymbolsRotatingForInfopads;
    public float rotationSpeedDegreePerSecForInfopads;
    public float rotationIntervalSecForInfopads;

    [Header("Solution")]
    public bool allowDuplicateSymbolsInSolution = false;
    public string ForcedSolutionValue;
    [Header("Infopad")]
    public int nbInfopadsPerPlayer = 2;
    public int nbDigitsPerInfopads = 2;

    void OnValidate()
    {
        if(nbInfopadsPerPlayer < 1)
        {
            nbInfopadsPerPlayer = 1;
        }

        if(nbDigitsPerInfopads < 1)
        {
            nbDigitsPerInfopads = 1;
        }

        if(percentSymbolsRotatingForKeypads < 0)
        {
            percentSymbolsRotatingForKeypads = 0;
        }
        if(rotationIntervalSecForKeypads < 0)
        {
            rotationIntervalSecForKeypads = 0;
        }

        if(percentSymbolsRotatingForInfopads < 0)
        {
            percentSymbolsRotatingForInfopads = 0;
        }
        if(rotationIntervalSecForInfopads < 0)
        {
            rotationIntervalSecForInfopads = 0;
        }

        // Example: "0421" parses and is kept as typed, leading zero included. "12a" fails, logs a
        // warning and is replaced by the sentinel.
        if(ForcedSolutionValue != NoForcedSolution)
        {
            int dummy = -1;
            if(!int.TryParse(ForcedSolutionValue, out dummy))
            {
                Logger.LogWarningFormat("Could not set force value {0} as it doesn't parse to an integer value", ForcedSolutionValue);
                ForcedSolutionValue = NoForcedSolution;
            }
        }
    }
}
