/*
 * Each frame turns this object up to one radian toward facing directly away from the main camera.
 */
using UnityEngine;

public class ControllerIconsLookAt : MonoBehaviour {

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 lookatVector = Vector3.RotateTowards(transform.forward,Vector3.Normalize(this.transform.position-Camera.main.transform.position),1f,0f);
		transform.rotation = Quaternion.LookRotation(lookatVector);
	}
}
