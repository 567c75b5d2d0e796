/*
 * Base for interactable controls: it holds the control type, ID, instruction template and a
 * value-changed delegate that the relay subscribes to, and InitializeController replaces an ID of
 * 0 with the GameObject's instance ID.
 */
using UnityEngine;

public class PuzzleInteractableController : MonoBehaviour {

	public InstructionRelayModule parentModule;
	
	public PuzzleInteractableControls controlType;
	
	public int controllerID;
	public string controllerLabel;
	public string controllerInstruction;
	public delegate void ControllerValueChanged(int cID);
	public ControllerValueChanged OnControllerValueChanged;
	
	/// <summary>
	/// Initializes the interactable controller.
	/// </summary>
	public virtual void InitializeController()
	{
		if(controllerID == 0)
		{
			controllerID = gameObject.GetInstanceID();
		}
	}
}
