/*
 * Turns this object each physics step to face the main camera, then applies any extra rotation set
 * in the fields.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
	public bool isLacActive = true;
	public float xPlusRotation = 0f;
	public float yPlusRotation = 0f;
	public float zPlusRotation = 0f;

	void FixedUpdate ()
	{
		if (isLacActive)
		{
			LookAtMainCamera();
		}
	}

	public void LookAtMainCamera()
	{
		if(Camera.main)
		{
			transform.LookAt(Camera.main.gameObject.transform.position, Vector3.up);
			
			// Only positive offsets apply. Zero or negative values are skipped, and the extra
			// turns are applied in X, Y, Z order about the object's local axes.
			if (xPlusRotation > 0)
			{
				transform.Rotate(new Vector3(1, 0, 0), xPlusRotation);
			}
			
			if (yPlusRotation > 0)
			{
				transform.Rotate(new Vector3(0, 1, 0), yPlusRotation);
			}
			
			if (zPlusRotation > 0)
			{
				transform.Rotate(new Vector3(0, 0, 1), zPlusRotation);
			}
		}
	}
}
