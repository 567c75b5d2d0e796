using UnityEngine;
using System.Collections;

/// <summary>
/// The script for the scavanger puzzle. Contains all the neccessary information that let the gameobject 
/// animate itself and inform the PuzzleScavengerHunt script of the serquence of clicks.
/// </summary>
[RequireComponent(typeof(PMClickableProperty))]
public class PuzzleScavengerObject : MonoBehaviour
{
    //Delegate for Fsm Listner. Sends object tha's being clicked
    public delegate void ScavengerObject(GameObject gObject);

    [Tooltip("Transform Position used after the object is discovered/clicked by the player")]
    public Transform discoveredPosition;
    public ScavengerObject OnScavengerObject;

    public float movementSpeed = 2f;

    /// <summary>
    /// Called from within the clickable property, this function starts the animation for the object.
    /// </summary>
    public void OnClick()
    {
        if (discoveredPosition)
        {
            // Rotation is local but the move target is in world space; the callback is attached
            // only to the move.
            Hashtable ht = new Hashtable();
            ht.Add("time", movementSpeed);
            ht.Add("rotation", discoveredPosition.localEulerAngles);
            ht.Add("islocal", true);
            iTween.RotateTo(gameObject, ht);

            ht.Clear();
            ht.Add("time", movementSpeed);
            ht.Add("position", discoveredPosition.position);
            ht.Add("oncomplete", "OnScavererAnimationCompleted");

            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ3_B_GRAB_WEIGHT, this.gameObject);
            iTween.MoveTo(gameObject, ht);
        }
    }


    /// <summary>
    /// Name must match the "oncomplete" string. The collider is disabled so the object cannot be
    /// clicked again.
    /// </summary>
    public void OnScavererAnimationCompleted()
    {
        gameObject.GetComponent<Collider>().enabled = false;
        if (OnScavengerObject != null)
        {
            OnScavengerObject(this.gameObject);
        }
    }
}
