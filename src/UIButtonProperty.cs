/*
 * Animates a UI Button on hover and press and fires its onClick when a punch animation ends.
 * Hovering scales an interactable button to 1.1 and leaving scales it back to 1. Pressing an
 * interactable button that is not already animating plays a sound, stores its position and starts
 * a named 0.5 second iTween punch along z. iTween then calls OnPunchComplete, which clears the
 * flag and invokes onClick.
 */
using UnityEngine;
using System.Collections;

public class UIButtonProperty : GVR.Entity.InteractableProperty
{
    /// <summary>
    /// Blocks a second punch while one is running; OnEnable also reads it to decide whether to
    /// restore the position.
    /// </summary>
    private bool isDoingAnimation = false;
    private Vector3 punchStartPosition;

    void OnEnable ()
    {
        // Cancels a punch that was interrupted by disabling, and restores the scale and the
        // position the punch started from, so the button isn't left mid-animation.
        iTween.StopByName(gameObject, "ButtonPunch");
        if (isDoingAnimation)
        {
            gameObject.transform.localPosition = punchStartPosition;
        }
        gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        isDoingAnimation = false;
    }


    public override bool OnRemotePressDown()
    {
		UnityEngine.UI.Button button = gameObject.GetComponent<UnityEngine.UI.Button>();
		if (button && button.interactable && !isDoingAnimation)
		{
				AkSoundEngine.PostEvent ("Play_General_UI_Button", gameObject);
	
				Hashtable animParams = new Hashtable();
				animParams.Add("name", "ButtonPunch");
				animParams.Add("time", 0.5f);
				animParams.Add("amount", new UnityEngine.Vector3(0f, 0f, 1.5f));
				animParams.Add("easetype", iTween.EaseType.easeInBounce);
				animParams.Add("OnComplete", "OnPunchComplete");
				// Stored so that OnEnable can put the button back if it is disabled during the
				// punch.
				punchStartPosition = gameObject.transform.localPosition;
				iTween.PunchPosition(gameObject, animParams);
				
				isDoingAnimation = true;
		}
		
        // Returns false even when a punch was started.
        return false;
    }

    public override bool OnRemotePointEnter()
    {
		UnityEngine.UI.Button button = gameObject.GetComponent<UnityEngine.UI.Button>();
		if (button && button.interactable)
		{
				Hashtable animParams = new Hashtable();
				animParams.Add("time", 0.2);
				animParams.Add("scale", new Vector3(1.1f, 1.1f, 1.1f));
				animParams.Add("easetype", iTween.EaseType.easeInBounce);
				iTween.ScaleTo(gameObject, animParams);
				
				// True only when the scale animation was started.
				return true;
		}
		return false;
	
    }

    public override bool OnRemotePointExit()
    {
		UnityEngine.UI.Button button = gameObject.GetComponent<UnityEngine.UI.Button>();
		
		if (button && button.interactable)
		{
				Hashtable animParams = new Hashtable();
				animParams.Add("time", 0.2);
				animParams.Add("scale", new Vector3(1f, 1f, 1f));
				animParams.Add("easetype", iTween.EaseType.easeInBounce);
				iTween.ScaleTo(gameObject, animParams);
				
				return true;
		}
		return false;
    }

    /// <summary>
    /// Called by iTween through the OnComplete name, so the click happens after the animation
    /// rather than on press. If the button stopped being interactable during the punch, no click
    /// fires.
    /// </summary>
    private void OnPunchComplete()
    {
        isDoingAnimation = false;

		UnityEngine.UI.Button button = gameObject.GetComponent<UnityEngine.UI.Button>();
		if (button.interactable)
		{
				//Fire OnClick of the button
				button.onClick.Invoke();
		}
	}
}
