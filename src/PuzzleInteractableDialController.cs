/*
 * Dial control: initialization picks a random target from 1 up to the HoldRotationProperty's
 * division count, or 1 to 10 without that property, because int Random.Range excludes its maximum.
 * CheckIfPuzzleIsCompleted copies the property's current index into currentValue and then raises
 * the callback.
 */
using UnityEngine;

public class PuzzleInteractableDialController : PuzzleInteractableController {
	
	public int finalValue;
	public int currentValue = -1;
	
	public override void InitializeController()
	{
		base.InitializeController();
		
		controlType = PuzzleInteractableControls.Dial;
		
		GVR.Entity.HoldRotationProperty hrProperty = gameObject.GetComponent<GVR.Entity.HoldRotationProperty>();
		
		if(hrProperty)
		{
			hrProperty.GOCheckingVictory = gameObject;
			
			finalValue = UnityEngine.Random.Range(1, hrProperty.numberOfDivisions + 1);
		}
		else
		{
			finalValue = UnityEngine.Random.Range(1, 11);
		}
	}
	
	public void CheckIfPuzzleIsCompleted()
	{
		GVR.Entity.HoldRotationProperty hrProperty = gameObject.GetComponent<GVR.Entity.HoldRotationProperty>();
		
		currentValue = hrProperty.currentIndex;
		
		OnControllerValueChanged(controllerID);
	}
}
