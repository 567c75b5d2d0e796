/*
 * Inspector-filled references to an infopad's symbol container and its symbol components.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GVR.Audio;
using GVR.Entity.FSM;

public class PuzzleKeypadInfopadHelper : MonoBehaviour
{
    public RectTransform symbolsParent;
    public List<InfopadSymbol> Symbols;
}
