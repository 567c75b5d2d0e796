/*
 * Holds inspector-set lists of icon and motto mesh renderers and filters, and also runs in edit
 * mode. The motto lists start with capacity one but can grow.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CrestHelper : MonoBehaviour
{
    public List<MeshRenderer> IconsMeshRenderers= new List<MeshRenderer>();
    public List<MeshFilter> IconsMeshFilters= new List<MeshFilter>();
    public List<MeshRenderer> MottosMeshRenderers= new List<MeshRenderer>(1);
	public List<MeshFilter> MottosMeshFilter= new List<MeshFilter>(1);
}
