/*
 * Inspector-filled references for a keypad: its PlayMaker state machine, key components, symbol
 * container and display symbols.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GVR.Entity.FSM;

public class PuzzleKeypadKeypadHelper : MonoBehaviour
{
    public PlayMakerFSM FSM;
    public List<KeypadKeys> Keys;
    public RectTransform SymbolsParent;
    public List<InfopadSymbol> DisplaySymbols;
}
