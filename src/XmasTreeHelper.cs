/*
 * Holds five lists of tree light renderers. Each list starts empty, so it is never null unless it
 * is reassigned.
 */
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class XmasTreeHelper : MonoBehaviour
{
    public List<MeshRenderer> megalodonLights = new List<MeshRenderer>(), gingerbreadLights = new List<MeshRenderer>(), penguinLights = new List<MeshRenderer>(), sombreroLights = new List<MeshRenderer>(), santaLights = new List<MeshRenderer>();
}
