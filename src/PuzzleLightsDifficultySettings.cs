/*
 * Difficulty asset for the lights puzzle, made from the editor's asset menu, holding its
 * switch-and-light count and allowed mappings.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Puzzle Difficulties/Lights")]
public class PuzzleLightsDifficultySettings : PuzzleDifficultySettings
{
    [Tooltip("Supported values are 6 and maybe 4 at some point :P")]
    public int nbSwitchesAndLights = 6;
    [Tooltip("All the mappings supported by this difficulty")]
    public List<LightsMapping> Mappings = new List<LightsMapping>();
}
