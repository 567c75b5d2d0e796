/*
 * Holds references to a ring's arrow and to the renderers and mesh filters of its icons and
 * mottos, set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class RingHelper : MonoBehaviour
{
    public Transform Arrow;
    public List<MeshRenderer> IconsMeshRenderers = new List<MeshRenderer>();
    public List<MeshFilter> IconsMeshFilters = new List<MeshFilter>();

    public List<MeshRenderer> MottosMeshRenderers = new List<MeshRenderer>();
    public List<MeshFilter> MottosMeshFilter = new List<MeshFilter>();

}
