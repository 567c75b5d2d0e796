/*
 * Holds an outline material assigned in the Inspector and has no behaviour of its own.
 */
using UnityEngine;

public class OutlineFX : MonoBehaviour
{
	public Material outlineMaterial = null;
}
