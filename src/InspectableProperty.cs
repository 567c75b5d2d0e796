/*
 * Lets a focused object be turned about one of its own axes by the controller's yaw. Pressing
 * hides the controller. When focus entry completes, the interaction type becomes Inspect and the
 * first-frame flag is set. While focused, each orientation update calls Rotate, which turns the
 * object by the frame-to-frame change in the controller's y angle. Releasing unfocuses the object,
 * restores the interaction type and shows the controller again.
 */
using UnityEngine;

public class InspectableProperty : FocusableProperty
{
		public enum AxisOfRotation
		{
				Up = 0,
				Forward,
				Right
		}
		;
	
		public AxisOfRotation localAxisOfRotation = AxisOfRotation.Forward;

		/// <summary>
		/// Makes the first Rotate after focus record the current orientation, so that frame turns
		/// the object by zero.
		/// </summary>
		private bool captureFirstFrameRotation;
		private Vector3 previousControllerRotVector;
	
		void Start ()
		{
		}	

		public override bool OnRemoteOrientation (Transform remoteTransform)
		{
				base.OnRemoteOrientation (remoteTransform);

				if (isFocused) {
						Rotate ();
						return true;
				} else {
						// When not focused, the result is the base class's transition flag.
						return this.isTranstitioning;
				}
		}
		
		public override bool OnRemotePressUp ()
		{
				base.OnRemotePressUp ();
				
				if (isFocused) {
						Unfocus ();
				}

				ControllerLogic.Instance.ResetInteractionType ();
				ControllerLogic.Instance.SetControllerVisible (true, true);

				return true;
		}
		
		public override bool OnRemotePressDown ()
		{
				base.OnRemotePressDown ();
				ControllerLogic.Instance.SetControllerVisible (false, false);
				return true;
		}

		public override void OnFocusEnterCompleted ()
		{
				base.OnFocusEnterCompleted ();
				
				ControllerLogic.Instance.SetInteractionType (InteractionType.Inspect_Interaction);
				isFocused = true;
				captureFirstFrameRotation = true;
		}
		
		public override void OnFocusExitCompleted ()
		{
				base.OnFocusExitCompleted ();
				ControllerLogic.Instance.SetControllerVisible (true, true);
		}
		
		private void Rotate ()
		{
				Vector3 controllerRotVector = GvrController.Orientation.eulerAngles;
				
				if (captureFirstFrameRotation) {
						captureFirstFrameRotation = false;
						previousControllerRotVector = controllerRotVector;
				}
				
				// Each frame's change in controller Euler angles; for example, y going from 30 to
				// 32 turns the object by -10 degrees below.
				Vector3 orientationDiff = controllerRotVector - previousControllerRotVector;
		
				previousControllerRotVector = controllerRotVector;
		
				// The object's own axis is read every frame, so the rotation follows the object's
				// current orientation.
				Vector3 axisOfRotation = Vector3.up;
				switch (localAxisOfRotation) {
				case AxisOfRotation.Up:
						axisOfRotation = transform.up;
						break;
				case AxisOfRotation.Right:
						axisOfRotation = transform.right;
						break;
				case AxisOfRotation.Forward:
						axisOfRotation = transform.forward;
						break;
				default:
						Logger.LogErrorFormat ("Unknown axis of rotation: {0}", localAxisOfRotation.ToString ());
						break;
				}

				gameObject.transform.RotateAround (gameObject.transform.position, axisOfRotation, -orientationDiff.y * 5);
		}
}
