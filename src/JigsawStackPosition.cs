/*
 * Holds a list of GameObjects that can be edited in the inspector; it has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class JigsawStackPosition : MonoBehaviour {
		public List<GameObject> stackList = new List<GameObject>();
}
