/*
 * Asset, created from the editor's asset menu, that holds a six-entry integer array.
 */
using UnityEngine;
using System.Collections.Generic;
using GVR.Audio;

[CreateAssetMenu(menuName = "Puzzle Difficulties/Mappings/LightsMappings")]
public class LightsMapping : ScriptableObject
{
    public int[] Mapping = new int[6];
}
