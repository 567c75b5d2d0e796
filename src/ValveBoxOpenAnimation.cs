/*
 * Toggles a box lid by adding a local x rotation over 2 seconds with iTween, opening by -openDelta
 * and closing by +openDelta. Clicks are ignored while onAnimation is set, until iTween's
 * oncomplete callback clears it.
 */
using UnityEngine;
using System.Collections;

public class ValveBoxOpenAnimation : MonoBehaviour {
	
	protected bool isOpen = false, onAnimation = false;
	//determines the end value of the open box
	protected float openDelta = 0;
	
	public void OnClick()
    {
        if (!onAnimation)
        {
            onAnimation = true;

            Hashtable ht = new Hashtable();
            ht.Add("time", 2.0f);
            ht.Add("y",0);
            ht.Add("z", 0);
            ht.Add("islocal", true);
            ht.Add("oncomplete", "OnOpenBoxAnimationCompleted");
            
			if (isOpen){
				ht.Add("x", openDelta);
			}else{
				// Example: with a local x of 330, |360 - 330| = 30, so openDelta is 60 and the lid
				// turns -60 degrees.
				openDelta = 90 - Mathf.Abs(360 - gameObject.transform.localEulerAngles.x);
				ht.Add("x", openDelta * -1);
			}
			
            iTween.RotateAdd(gameObject, ht);
            isOpen = !isOpen;
        }
	}
	
	public void OnOpenBoxAnimationCompleted(){
		onAnimation = false;
	}
	
}
