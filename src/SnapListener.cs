/*
 * Passes snap, unsnap and click events from a puzzle piece to masterPuzzle through SendMessage,
 * naming the piece by its PhotonView viewID. Missing receivers are ignored.
 */
using UnityEngine;

public class SnapListener : MonoBehaviour
{
    public GameObject masterPuzzle;
    public bool snapedPiece;

    public void OnSnapObject()
    {
        PhotonView view = gameObject.GetComponent<PhotonView>();

        // The payload is a string such as "12=true", and removal sends the same message name with
        // "=false".
        masterPuzzle.SendMessage("OnSnapObject", view.viewID + "=true", SendMessageOptions.DontRequireReceiver);
    }

    public void OnRemoveSnapObject()
    {
        PhotonView view = gameObject.GetComponent<PhotonView>();

        masterPuzzle.SendMessage("OnSnapObject", view.viewID + "=false", SendMessageOptions.DontRequireReceiver);
    }

    public void OnClick()
    {
        // Rotation is requested only when snapedPiece is set, and this class never sets it.
        if (snapedPiece == true)
        {
            Logger.Log("Rotate this piece: " + gameObject.name, Logger.LogMessageType.Normal);
            PhotonView view = gameObject.GetComponent<PhotonView>();

            masterPuzzle.SendMessage("OnRotatePiece", view.viewID, SendMessageOptions.DontRequireReceiver);
        }
    }
}
