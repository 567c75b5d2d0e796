using UnityEngine;

/// <summary>
/// Holds the light bulbs of the lights puzzle. PuzzleLights maps its switches onto the first six,
/// each of which carries a RedLight; the "Lights" FSM turns them on and off from the puzzle's bit
/// string.
/// </summary>
public class LightsLogic : MonoBehaviour
{
    public GameObject[] lights = new GameObject[6];
}
