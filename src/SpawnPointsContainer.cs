/*
 * Holds the spawn transforms as a list, plus the one currently selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPointsContainer : MonoBehaviour {

	public Transform selectedSpawnPosition;

	public List<Transform> SpawnPositions = new List<Transform> ();
}
