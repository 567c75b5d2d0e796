using UnityEngine;

public class PuzzleInteractableButton : PuzzleInteractableController {
	
	public bool isToggle;
	public bool toggleON;
	
	/// <summary>
	/// Toggle buttons start tilted 15 degrees. OnClick then swings them 30 degrees either way,
	/// between the off and on angles.
	/// </summary>
	public override void InitializeController()
	{
		base.InitializeController();
		
		controlType = PuzzleInteractableControls.Button;
		
		if(isToggle)
		{
			gameObject.transform.RotateAround(gameObject.transform.position, gameObject.transform.right, 15.0f);
		}
	}
	
	/// <summary>
	/// The method OnClick makes the button to change it's visual toggle state, or to play the press animation (punch).
	/// </summary>
	public void OnClick()
	{
		if(isToggle)
		{
			toggleON = !toggleON;
			
			// The -30 and 30 swings are equal and opposite, so two clicks bring the button back to
			// its starting tilt.
			gameObject.transform.RotateAround(gameObject.transform.position, 
			                                  gameObject.transform.right, 
			                                  (toggleON ? -30.0f : 30.0f));
		}
		else
		{
			iTween.PunchPosition( gameObject, new Vector3(0.0f,0.0f,-0.01f), 0.5f);
		}

		OnControllerValueChanged(controllerID);
	}
}
