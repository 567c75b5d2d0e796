/*
 * Each frame, projects the main camera's forward direction onto the horizontal plane; holding the
 * app button draws it as a debug ray, and pressing it tweens toMove one unit ahead of the camera,
 * facing back toward it, turned further by rotateTo.
 */
using UnityEngine;
using System.Collections;

public class SandboxTest : MonoBehaviour
{
    public GameObject toMove;
    public Vector3 rotateTo;

    void Start ()
    {
    }

    private void Update()
    {
        // Cancelling out Camera's x and z axis
        Vector3 playerForward = Camera.main.transform.forward;
        playerForward.y = 0;
        // Normalizing after dropping y keeps the destination exactly one unit away horizontally.
        playerForward.Normalize();

        if (GvrController.AppButton)
            Debug.DrawRay(Camera.main.transform.position, playerForward * 1, Color.green, 0.2f);

        if(GvrController.AppButtonDown)
        {
            Vector3 destination = Camera.main.transform.position + playerForward * 1;
            Logger.Log("destination" + destination, Logger.LogMessageType.Normal);
            Hashtable args = new Hashtable
            {
               { "time", 0.5 },
               { "position", destination },
               { "islocal", false }
            };

            iTween.MoveTo(toMove, args);

            // Reset Rotation
            Quaternion playerRotation = Quaternion.LookRotation(-playerForward, Vector3.up);
            playerRotation *= Quaternion.Euler(rotateTo);
            toMove.transform.rotation = playerRotation;
        }
    }

    // Return in degrees
    static public float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // Signed angle from v1 to v2 about axis n; for example x to z about up gives -90.
        return (Mathf.Atan2(
                Vector3.Dot(n, Vector3.Cross(v1, v2)),
                Vector3.Dot(v1, v2)) * Mathf.Rad2Deg);
    }
}
