using UnityEngine;
using System.Collections;

public class SelectionProperties : PMNotifiableProperty
{
		public bool isLaserVisible = true;
		public bool isControllerVisible = true;

		/// <summary>
		/// Sends the object back over one second: iTween moves it to originalPos and calls callback
		/// on completion, and rotates it to originalRot at the same time. It then resets the
		/// interaction type and calls ToggleFocusCollision on the lifeline player.
		/// </summary>
		public virtual void LetGoOfObject (Vector3 originalPos, Quaternion originalRot, string callback)
		{
				Hashtable itsHash = iTween.Hash ("position", originalPos, "time", 1, "oncomplete", callback);
				iTween.MoveTo (gameObject, itsHash);
	
				iTween.RotateTo (gameObject, originalRot.eulerAngles, 1f);

				ControllerLogic.Instance.ResetInteractionType ();

				Singleton<LifelinePlayer>.Instance.ToggleFocusCollision (false, 20);
		}
}
