/*
 * Each frame, after all Update calls, snaps this object onto the anchor's position.
 */
using UnityEngine;

public class BalancePulley : MonoBehaviour {
	
	public Transform barPulletAnchor;
	
	void LateUpdate () {
		if(barPulletAnchor){
			gameObject.transform.position	= barPulletAnchor.position;
		}
	}
}
