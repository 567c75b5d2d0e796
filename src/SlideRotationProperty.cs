/*
 * Turns an object in fixed steps about one local axis as the controller rolls, tracking the step
 * count in currentSnap and clamping it to 0..maxSnap. A press toggles focus, and Focus records the
 * object's rotation and the starting roll. While focused, a roll that moves more than
 * rotationSnapSensibility from the last applied roll moves one step in the direction of the roll
 * change and turns the object by rotationSensibility degrees. The zone is
 * currentSnap/snapDivisionSizes, rounded, and OnRotationZoneChanged receives it on each step and,
 * with isUnfocus true, on Unfocus.
 */
using UnityEngine;

public class SlideRotationProperty : FocusableProperty
{
		public delegate void RotationZoneChanged (int newZone, bool isUnfocus);

		public enum RotationSnapStartPosition
		{
				StartDivision,
				MiddleDivision,
				EndDivision
		};
	
		[Header ("Rotation Properties")]
		[Tooltip ("Sensibility used to detect a rotation interaction")]
		public float rotationSnapSensibility = 5f;

		[Tooltip ("The amount of the rotation applied on each interaction")]
		public float rotationSensibility = 2f;

		[Header ("Snap Properties")]
		[Tooltip ("Total of divisions used to limit the rotation")]
		public int totalOfDivisions = 10;

		[Tooltip ("The amount needed to detect a division change - how much the controller need to move")]
		public float snapDivisionSizes = 15f;
	
		/// <summary>
		/// Roll at the last applied step, or at Focus; the threshold is measured from here.
		/// </summary>
		protected float previousRotationApplied;
		/// <summary>
		/// Roll at the last frame that passed the threshold; it gives the direction of the next
		/// step.
		/// </summary>
		protected float previousControllerAngle;
		protected float currentControllerAngle;
		protected float originalControllerAngle;

		[Tooltip ("Rotation Axis")]
		public RotationAxis	rotateOnAxis;

		protected float deltaRotation;

		public RotationSnapStartPosition startSnapPosition;
		protected int currentSnapZone;
	
		protected float previousSnap;
		/// <summary>
		/// Step count, always a whole number between 0 and maxSnap.
		/// </summary>
		public float currentSnap;
	
		protected float maxSnap;

		public RotationZoneChanged OnRotationZoneChanged;

		/// <summary>
		/// DefineZones sets this, and Start skips DefineZones when it is already true, so a start
		/// position defined earlier is kept.
		/// </summary>
		public bool zonesDefined;

		void Start ()
		{
				if (!zonesDefined) {
						DefineZones ();		
				}
		}
	
	
		public void DefineZones ()
		{
				maxSnap = snapDivisionSizes * totalOfDivisions;	

				switch (startSnapPosition) {
				case RotationSnapStartPosition.StartDivision:
						currentSnapZone = 0;
						currentSnap = 0f;
						break;
				case RotationSnapStartPosition.MiddleDivision:
						// Integer division: 10 divisions give zone 5 and currentSnap 75 with the
						// default size of 15.
						currentSnapZone = Mathf.RoundToInt (totalOfDivisions / 2);
						currentSnap = maxSnap / 2f;
						break;
				case RotationSnapStartPosition.EndDivision:
						currentSnapZone = totalOfDivisions;
						currentSnap = maxSnap;
						break;
				}

				previousSnap = currentSnap;
				zonesDefined = true;
		}

		/// <summary>
		/// Returns true in every case, because isFocused is false by the end.
		/// </summary>
		public override bool OnRemotePressUp ()
		{
				if (isFocused) {
						Unfocus ();
				}
				
				return !isFocused;
		}

		/// <summary>
		/// A press toggles focus and returns true only when it has just focused the object.
		/// </summary>
		public override bool OnRemotePressDown ()
		{
				if (isFocused) {
						Unfocus ();
				} else {
						Focus ();
				}
				
				return isFocused;
		}

		public override void Focus ()
		{
				ControllerLogic.Instance.SetInteractionType (InteractionType.Puzzle_Interaction, gameObject);
				isFocused = true;
				
				originalPosition = gameObject.transform.position;
				originalRotation = gameObject.transform.localEulerAngles;
				// The rounded roll becomes the baseline for all the trackers, so the first step
				// needs a full threshold of roll.
				previousControllerAngle = originalControllerAngle = currentControllerAngle = Mathf.RoundToInt (GvrController.Orientation.eulerAngles.z);
				previousRotationApplied = currentControllerAngle;
		}


		public override void Unfocus ()
		{
				ControllerLogic.Instance.ResetInteractionType ();
				// Clears the controller's focused object only if it is this one.
				if (ControllerLogic.Instance.FocusedObject == gameObject)
						ControllerLogic.Instance.FocusedObject = null;
				isFocused = false;
				
				if (OnRotationZoneChanged != null)
						OnRotationZoneChanged (currentSnapZone, true);

				ControllerLogic.Instance.SetControllerVisible (true, true);
				// Expects a TargetableProperty on the same object to remove the outline.
				gameObject.GetComponent<GVR.Entity.TargetableProperty> ().ApplyOutline (false);
		}


		public override bool OnRemoteOrientation (Transform remoteTransform)
		{
				base.OnRemoteOrientation (remoteTransform);
				
				if (isFocused) {
						
						ControllerLogic.Instance.SetControllerVisible (false, true);
						gameObject.GetComponent<GVR.Entity.TargetableProperty> ().ApplyOutline (true);
						
						// Roll drives the steps, measured from the roll captured in Focus.
						currentControllerAngle = Mathf.RoundToInt (remoteTransform.localEulerAngles.z);
				
						// With sensibility 5 and a last applied roll of 40, a roll of 46 moves one
						// step, however far past the threshold the roll has gone.
						if (Mathf.Abs (currentControllerAngle - previousRotationApplied) > rotationSnapSensibility) {
								
								bool increaseAngle = false;

								// The 300..360 to 0..60 tests treat a wrap past 0 as continued motion
								// in the same direction; a rise of 180 or more is a wrap backward.
								if ((currentControllerAngle > previousControllerAngle && currentControllerAngle - previousControllerAngle < 180f) || 
										(previousControllerAngle < 360f && 
												previousControllerAngle > 300f &&
												(currentControllerAngle >= 0f && currentControllerAngle < 60f))) {
										
										// For example, a roll going from 350 to 10 takes this
										// branch through the wrap test and counts as an increase.
										currentSnap = currentSnap + 1;
										
										increaseAngle = true;
										if (currentSnap > maxSnap)
												currentSnap = maxSnap;
								} else if (currentControllerAngle < previousControllerAngle ||
										(previousControllerAngle < 60f && 
												previousControllerAngle >= 0f &&
												(currentControllerAngle > 300f && currentControllerAngle < 360f))) {
										
										currentSnap = currentSnap - 1;
										
										if (currentSnap < 0)
												currentSnap = 0;
								}
						
								// Rounds to the nearest zone: currentSnap 22 with size 15 gives
								// 1.47, which becomes zone 1.
								int currentZone = Mathf.RoundToInt (currentSnap / snapDivisionSizes);
								
								// At either end the clamp leaves currentSnap equal to
								// previousSnap, so no rotation and no event happen.
								if (currentZone <= totalOfDivisions && currentZone >= 0 && currentSnap >= 0 && currentSnap != previousSnap) {
										previousSnap = currentSnap;
										currentSnapZone = currentZone;
										ApplyNewRotation (increaseAngle);
										
										if (OnRotationZoneChanged != null)
												OnRotationZoneChanged (currentSnapZone, false);
								}
						
								// Updated only on frames that pass the threshold, so direction
								// compares against the roll at the previous step attempt.
								previousControllerAngle = currentControllerAngle;
						}
				}
				
				return true;
		}
	
	
		/// <summary>
		/// Resets the threshold baseline to the current roll, then adds plus or minus
		/// rotationSensibility to the chosen axis only; the other two axes go back to their values
		/// from Focus.
		/// </summary>
		private void ApplyNewRotation (bool increaseAngle)
		{
				previousRotationApplied = currentControllerAngle;
				
				if (increaseAngle) {
						deltaRotation = rotationSensibility;
				} else {
						deltaRotation = rotationSensibility * -1f;
				}
				
				switch (rotateOnAxis) {
				case (RotationAxis.X):
						gameObject.transform.localRotation = Quaternion.Euler (gameObject.transform.localEulerAngles.x + deltaRotation, originalRotation.y, originalRotation.z);
						break;
				case (RotationAxis.Y):
						gameObject.transform.localRotation = Quaternion.Euler (originalRotation.x, gameObject.transform.localEulerAngles.y + deltaRotation, originalRotation.z);
						break;
				case (RotationAxis.Z):
						gameObject.transform.localRotation = Quaternion.Euler (originalRotation.x, originalRotation.y, gameObject.transform.localEulerAngles.z + deltaRotation);
						break;
				}
		}
}
