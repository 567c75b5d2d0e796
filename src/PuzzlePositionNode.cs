/*
 * Marks a spot where a puzzle can be placed and draws editor gizmos showing its footprint, facing
 * and optional linked point.
 */
using UnityEngine;

public class PuzzlePositionNode : MonoBehaviour {
    public LevelStateTag levelState;
    public PuzzleSurfaces surface;
    public Puzzles[] puzzleExclusionList;
    public Transform optionalLinkedPosition;
    public bool isAvailable = true;

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Matrix4x4 defaultMatrix = Gizmos.matrix;

        // Drawing in local space makes the flat 1 × 0.05 × 1 box follow the node's rotation and
        // scale; the matrix is then restored so the sphere uses world coordinates.
        Gizmos.matrix = transform.localToWorldMatrix;

        Gizmos.DrawWireCube(Vector3.zero, new Vector3(1, 0.05f, 1));

        Gizmos.matrix = defaultMatrix;

        if (optionalLinkedPosition != null)
        {
            Gizmos.DrawSphere(optionalLinkedPosition.position, 0.05f);
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
    }
}
