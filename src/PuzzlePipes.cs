/*
 * Builds a valve puzzle from random values and symbols. GenerateResult rolls eight values, picks
 * four distinct colors and four distinct symbols, and shuffles the full symbol set into slots.
 * Each chosen symbol's correct value is the value in its slot. The result goes to ValvesAndPanels,
 * and both FSMs are notified.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzlePipes : Puzzle
{
    public GameObject ValvesandPanels,  PipesandGauges;
    public List<Color> poolOfColors = new List<Color>();
    public List<Texture> poolOfSymbols = new List<Texture>();

    [HideInInspector]
    public int[] correctValues = new int[4];
    [HideInInspector]
    public Color[] colors = new Color[4];
    [HideInInspector]
    public Texture[] symbols = new Texture[4];
    [HideInInspector]
    public Texture[] allSymbols = new Texture[8];
    [HideInInspector]
    public int[] allValues = new int[8];

    public override void GenerateResult()
    {
        base.GenerateResult();
        
        int MinPossibleValue = 1;
        int MaxPossibleValue = 10;

        for (int i = 0; i < allValues.Length; i++)
        {
            // Integer Random.Range excludes the max, hence the +1: values run from 1 to 10.
            allValues[i] = Random.Range(MinPossibleValue, MaxPossibleValue + 1);
        }

        for (int i = 0; i < colors.Length; i++)
        {
            // Removing each pick from the pool keeps the four colors distinct; the pool stays
            // shrunk afterwards.
            colors[i] = poolOfColors[Random.Range(0, poolOfColors.Count)];
            poolOfColors.Remove(colors[i]);
        }

        for (int i = 0; i < poolOfSymbols.Count; i++)
        {
            // The full set is copied before symbols are removed below, so allSymbols still holds
            // the chosen ones.
            allSymbols[i] = poolOfSymbols[i];
        }

        LifelineLibrary.ShuffleArray(allSymbols);

        for (int i = 0; i < symbols.Length; i++)
        {
            symbols[i] = poolOfSymbols[Random.Range(0, poolOfSymbols.Count)];
            poolOfSymbols.Remove(symbols[i]);
        }

        int index = 0;

        for (int i = 0; i < symbols.Length; i++)
        {
            for (int j = 0; j < allSymbols.Length; j++)
            {
                // A chosen symbol's value is whatever sits at its slot in the shuffled allSymbols,
                // so a symbol in slot 5 gets allValues[5].
                if (allSymbols[j].name == symbols[i].name)
                {
                    correctValues[index] = allValues[j];
                    index++;
                }
            }
        }

        ValvesAndPanels valve = ValvesandPanels.GetComponent<ValvesAndPanels>();
        if (valve)
        {
            valve.correctValues = this.correctValues;
        }


        PlayMakerFSM playMaker = ValvesandPanels.GetComponent<PlayMakerFSM>();
        if (playMaker)
        {
            playMaker.SendEvent("OnNewPuzzleResult");

        }

        playMaker = PipesandGauges.GetComponent<PlayMakerFSM>();
        if (playMaker)
        {
            playMaker.SendEvent("OnNewPuzzleResult");
        }
    }

    /// <summary>
    /// Rerolls the values but keeps the chosen symbols and their slots, then recomputes
    /// correctValues the same way; unlike GenerateResult, it sends no FSM event.
    /// </summary>
    public void RandomizeValues()
    {
        int MinPossibleValue = 1;
        int MaxPossibleValue = 10;

        for (int i = 0; i < allValues.Length; i++)
        {
            allValues[i] = Random.Range(MinPossibleValue, MaxPossibleValue + 1);
        }
        
        int index = 0;

        for (int i = 0; i < symbols.Length; i++)
        {
            for (int j = 0; j < allSymbols.Length; j++)
            {
                if (allSymbols[j].name == symbols[i].name)
                {
                    correctValues[index] = allValues[j];
                    index++;
                }
            }
        }

        ValvesAndPanels valve = ValvesandPanels.GetComponent<ValvesAndPanels>();
        if (valve)
        {
            valve.correctValues = this.correctValues;
        }
    }

}
