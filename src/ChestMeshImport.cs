/*
 * An empty component marked to run in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChestMeshImport : MonoBehaviour {
}
