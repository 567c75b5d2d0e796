/*
 * While the touchpad is touched, moves the player along the camera's forward direction at one unit
 * per second.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour
{
	void Start ()
	{	
	}
	
	void Update ()
	{
		if(GvrController.IsTouching)
		{
			LifelinePlayer.Instance.transform.position += Camera.main.transform.forward * Time.deltaTime;
		}
	}
}
