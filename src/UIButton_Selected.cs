/*
 * Stores the object's world position at Start in InitPos and exposes an IsSelected flag for other
 * scripts.
 */
using UnityEngine;

public class UIButton_Selected : MonoBehaviour
{
    [HideInInspector]
	public bool IsSelected;
    [HideInInspector]
    public Vector3 InitPos;

	public void Start ()
    {
        InitPos = transform.position;
	}
	
    private void Update()
    {
    }
}
