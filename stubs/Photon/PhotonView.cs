// Stand-in for Photon PUN 1 (plain stand-in of the game server, in process): PhotonView, a
// networked object's id. The owner is the actor whose range the id is in (actor * 1000 + n; 0 is
// the scene's, which the master client controls). RPC (PhotonTargets.All) calls the [PunRPC]
// methods of that name on the view's GameObject here at once and logs what goes to the remote
// players in PhotonServer.SentRPCs.
using System.Collections.Generic;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    private static readonly Dictionary<int, PhotonView> registry = new Dictionary<int, PhotonView>();

    [SerializeField]
    private int viewIdField;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            Forget();
            viewIdField = value;
            if (value != 0)
            {
                registry[value] = this;
            }
        }
    }

    public int ownerId { get { return viewIdField / 1000; } }

    public bool isSceneView { get { return ownerId == 0; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.SendRpc(this, methodName, parameters);
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        if (registry.TryGetValue(viewID, out view) && view != null && view.viewIdField == viewID)
        {
            return view;
        }
        foreach (PhotonView candidate in FindObjectsOfType<PhotonView>())
        {
            if (candidate.viewIdField == viewID)
            {
                registry[viewID] = candidate;
                return candidate;
            }
        }
        return null;
    }

    private void Awake()
    {
        if (viewIdField != 0)
        {
            registry[viewIdField] = this;
        }
    }

    private void OnDestroy()
    {
        Forget();
    }

    private void Forget()
    {
        PhotonView known;
        if (registry.TryGetValue(viewIdField, out known) && ReferenceEquals(known, this))
        {
            registry.Remove(viewIdField);
        }
    }

    public override string ToString()
    {
        return "View " + viewIdField + " on " + name + (isSceneView ? " (scene)" : " of actor " + ownerId);
    }
}
