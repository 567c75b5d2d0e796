/*
 * Each frame, either sets this object's rotation to half the camera's pitch and yaw, or, when
 * LookAt is set, turns it to face directly away from the camera. With no camera assigned, the
 * player object is used.
 */
using UnityEngine;

public class UIFollow : MonoBehaviour
{
    public GameObject Camera;
    public bool LookAt;

    private void Start()
    {
    }

    private void Update()
    {
        if(Camera == null)
        {
            Camera = LifelinePlayer.Instance.gameObject;
        }

        if (!LookAt)
        {
            // Euler angles above 180 are treated as negative so halving keeps the sign: yaw 300 is
            // read as -60 and becomes -30, not 150. Roll is always set to zero.
            if (Camera.transform.eulerAngles.y > 180 && Camera.transform.eulerAngles.x > 180)
            {
                gameObject.transform.eulerAngles = new Vector3(-((360 - Camera.transform.eulerAngles.x) / 2), -((360 - Camera.transform.eulerAngles.y) / 2), 0);
            }
            else if (Camera.transform.eulerAngles.y > 180)
            {
                gameObject.transform.eulerAngles = new Vector3((Camera.transform.eulerAngles.x) / 2, -((360 - Camera.transform.eulerAngles.y) / 2), 0);
            }
            else if (Camera.transform.eulerAngles.x > 180)
            {
                gameObject.transform.eulerAngles = new Vector3(-((360 - Camera.transform.eulerAngles.x) / 2), (Camera.transform.eulerAngles.y) / 2, 0);
            }
            else
            {
                gameObject.transform.eulerAngles = new Vector3((Camera.transform.eulerAngles.x) / 2, (Camera.transform.eulerAngles.y) / 2, 0);
            }
        }
        else
        {
            // Targets the point mirrored through this object from the camera, so the object's
            // forward axis points away from the camera.
            gameObject.transform.LookAt(2 * transform.position - Camera.transform.position);
        }
    }
}
