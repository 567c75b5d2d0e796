/*
 * Slider control: initialization passes the start and end markers to the SliderProperty, calls
 * defineNewValues, picks a random target from 1 to numberOfDivisions and moves the slider to the
 * start marker; without the property it only logs an error. CheckIfPuzzleIsCompleted stores the
 * property's current index in currentValue and invokes the callback, where the relay compares it
 * with finalValue.
 */
using UnityEngine;

public class PuzzleInteractableSliderController : PuzzleInteractableController {

	public int finalValue;
	
	public Transform startPos;
	public Transform endPos;
	public int currentValue = -1;
	
	public override void InitializeController()
	{
		base.InitializeController();
		
		controlType = PuzzleInteractableControls.Slider;
		
		GVR.Entity.SliderProperty sliderProperty = gameObject.GetComponent<GVR.Entity.SliderProperty>();
		
		if(sliderProperty)
		{
			sliderProperty.startPos = startPos.position;
			sliderProperty.endPos = endPos.position;
			
			sliderProperty.defineNewValues();
			
			sliderProperty.GOCheckingVictory = gameObject;
			finalValue = UnityEngine.Random.Range(1, sliderProperty.numberOfDivisions + 1);
			
			gameObject.transform.position = startPos.position;
		}
		else
		{
			Logger.Log("ERROR - PuzzleInteractableSliderController - Slider controller does not have a slider property!!! Controller id: " + 
					controllerID, 
				Logger.LogMessageType.Normal);
		}
	}
	
	public void CheckIfPuzzleIsCompleted()
	{
		GVR.Entity.SliderProperty sliderProperty = gameObject.GetComponent<GVR.Entity.SliderProperty>();
		
		currentValue = sliderProperty.currentIndex;
		
		OnControllerValueChanged(controllerID);
	}
}
