/*
 * Turns an object about its local z axis while the remote button is held, following the
 * controller's roll, and reports which of numberOfDivisions steps it has reached.
 * OnRemoteOrientation picks one of two paths using useNewRotationIteration. RotateAlternative
 * clamps the roll between minAngle and maxAngle and moves the object in whole steps. RotateObject
 * adds up roll changes in cumulativeRotation, clamps the total between initialAngle and finalAngle
 * and finds the step with GetPointerIndex. A press makes Update first turn the object toward the
 * controller's roll, and RotateObject waits until that is done; a release sends
 * CheckIfPuzzleIsCompleted.
 */
using UnityEngine;

namespace GVR.Entity {
		public class HoldRotationProperty : InteractableProperty {
				
#region public variables
				/// <summary>
				/// Receives CheckIfPuzzleIsCompleted on release; when it is unassigned, the message
				/// goes to this object instead.
				/// </summary>
				public GameObject GOCheckingVictory;
//Old Implementation
				public float rotationSensitivity = 2f;
				/// <summary>
				/// On the alternative path, a frame's roll change must be larger than this many
				/// degrees, in either direction, to move the object.
				/// </summary>
				public float minDeltaRot = 1f;
				/// <summary>
				/// Upper clamp on the alternative path; with the defaults 170 and 180 and 10
				/// divisions, each step is 1 degree.
				/// </summary>
				public float maxAngle = 180f;
				public float minAngle = 170f;
				/// <summary>
				/// Sets the step width on both paths: the span divided by this count.
				/// </summary>
				public int numberOfDivisions = 10;
				/// <summary>
				/// On the new path, true places the object on the chosen segment edge instead of
				/// the exact clamped angle.
				/// </summary>
				public bool snapOnSegments = false;
				/// <summary>
				/// Degrees per second that Update turns the object toward the controller roll after
				/// a press.
				/// </summary>
				public float animationToOriginSpeed = 20f;
//New Implementation
				public bool useNewRotationIteration = false;
				/// <summary>
				/// Bounds for the new path; GetPointerIndex counts segments upward from
				/// initialAngle.
				/// </summary>
				public float initialAngle;
				public float finalAngle;
#endregion
				
#region private variables
				private bool isRotating = false;
				private float deltaRotation = 0f;
				private float previousRotation = 0f;
				private float currentRotation = 0f;

				/// <summary>
				/// Set on press so that RotateAlternative's first frame measures a zero change
				/// instead of a jump from the last hold.
				/// </summary>
				private bool justClicked = false;
				/// <summary>
				/// False between a press and the moment Update has turned the object to within 2
				/// degrees of the roll; RotateObject does nothing while it is false.
				/// </summary>
				private bool animationToOriginDone = true;
				/// <summary>
				/// Target angle on the alternative path; it is kept between holds, so each hold
				/// continues from where the last one ended.
				/// </summary>
				private float currentAngleIncrement = 0f;

				/// <summary>
				/// On the new path this is the 1-based segment number; on the alternative path it
				/// is the snapped angle divided by the step width.
				/// </summary>
				public int currentIndex = 0;

				private float segmentSpace = 1f;
//New Implementation
				private bool valuesDefined = false;
				/// <summary>
				/// Sum of mapped roll changes since defineNewValues; it is not reset on press.
				/// </summary>
				private float cumulativeRotation = 0f;
#endregion
#region public methods
				public override bool OnRemoteOrientation (Transform remoteTransform)
				{
						if (!useNewRotationIteration) {
								RotateAlternative (remoteTransform);
						} else {
								RotateObject (remoteTransform);
						}
						return true;
				}
				
				/// <summary>
				/// Computes the segment width as the span over numberOfDivisions, for example 0 to
				/// 90 with 10 divisions gives 9, and measures the next roll change from 0.
				/// RotateObject calls it lazily on first use, so call it again after changing the
				/// angles.
				/// </summary>
				public void defineNewValues ()
				{
						valuesDefined = true;
						segmentSpace = 1f;

						if (initialAngle < finalAngle) {
								//increasing rotation angle
								segmentSpace = (finalAngle - initialAngle) / numberOfDivisions;
						} else {
								//decreasing rotation angle
								segmentSpace = (initialAngle - finalAngle) / numberOfDivisions;
						}

						previousRotation = 0f;
						animationToOriginDone = true;
				}

				void Update ()
				{
						// Runs only on the new path. The target is the raw roll that RotateObject
						// stored before it returned early.
						if (!animationToOriginDone && useNewRotationIteration) {
								if (gameObject.transform.localEulerAngles.z < (currentRotation + 2f)) {
										if (gameObject.transform.localEulerAngles.z > (currentRotation - 2f)) {
												animationToOriginDone = true;
										}
								}
				
								// Angles more than 180 past the roll turn positive and the rest turn
								// negative, which takes the shorter way toward the roll.
								if ((gameObject.transform.localEulerAngles.z - currentRotation + 360f) % 360f > 180f) {
										gameObject.transform.RotateAround (gameObject.transform.position, gameObject.transform.forward, animationToOriginSpeed * Time.deltaTime);
								} else {
										gameObject.transform.RotateAround (gameObject.transform.position, gameObject.transform.forward, -animationToOriginSpeed * Time.deltaTime);
								}
						}
				}
				
				/// <summary>
				/// Returns a snap angle, not an index. Segment i spans
				/// initialAngle+(i-1)*segmentSpace to initialAngle+i*segmentSpace. With initial 0
				/// and space 9, an input of 40 falls in i=5 (36..45) and returns 45. An index
				/// change sends UpdateValue.
				/// </summary>
				float GetPointerIndex (float pointerRotation)
				{
						for (int i=1; i<=numberOfDivisions; i++) {
								
								//increasing rotation angle
								float checkMinimumRotation = initialAngle + ((i - 1) * segmentSpace);
								float checkMaximumRotation = initialAngle + (i * segmentSpace);
								
								// The bounds are inclusive, so an angle on a segment edge, or clamped
								// to either end, matches the lower segment.
								if (pointerRotation >= checkMinimumRotation && pointerRotation <= checkMaximumRotation) {

										if (currentIndex != i) {
												currentIndex = i;
												gameObject.SendMessage ("UpdateValue", currentIndex, SendMessageOptions.DontRequireReceiver);
												Logger.Log ("currentIndex : " + currentIndex, Logger.LogMessageType.Normal);
										}
				
										// numberOfDivisions/2 is integer division. With 10
										// divisions, segments 1-4 snap to their lower edge and
										// 5-10 to their upper edge.
										if (currentIndex < (numberOfDivisions / 2)) {
												return checkMinimumRotation;
										} else {
												return checkMaximumRotation;
										}
								} 
						}
						
						// Reached only when no segment matched. Values at or below initialAngle
						// give initialAngle; anything else gives finalAngle.
						if (pointerRotation <= initialAngle) {
								return initialAngle;
						}
						
						return finalAngle;
				}
				
				private void RotateObject (Transform remoteTransform)
				{
						if (!valuesDefined) {
								defineNewValues ();
						}

						// The raw roll is stored before the wait check so that Update has a target
						// while it aligns the object.
						currentRotation = remoteTransform.localEulerAngles.z;
						if(!animationToOriginDone)
							return;

						// Maps the roll to a signed value that is 0 at rest: 350 becomes 10 and 10
						// becomes -10.
						if (currentRotation > 180f) {
								currentRotation = 360 - currentRotation;
						} else {
								currentRotation = currentRotation * -1f;
						}
						
						// previousRotation is 0 after defineNewValues, so the first frame adds the
						// whole mapped roll.
						cumulativeRotation += (currentRotation - previousRotation);
						previousRotation = currentRotation;
						// This local shadows the field, and this.finalAngle is the upper limit.
						// For example, a cumulative 30 with sensitivity 2 gives 60, which is then
						// clamped to the range.
						float finalAngle = (cumulativeRotation * rotationSensitivity);

						if (finalAngle > this.finalAngle) {
								finalAngle = this.finalAngle;
						} else if (finalAngle < initialAngle) {
								finalAngle = initialAngle;
						}

						// Called even when not snapping, so UpdateValue still fires on segment
						// changes.
						float snapAngle = GetPointerIndex (finalAngle);
						
						if (snapOnSegments) {
								gameObject.transform.localEulerAngles = new Vector3 (gameObject.transform.localEulerAngles.x, gameObject.transform.localEulerAngles.y, snapAngle);
						} else {
								gameObject.transform.localEulerAngles = new Vector3 (gameObject.transform.localEulerAngles.x, gameObject.transform.localEulerAngles.y, finalAngle);
						}
				}

				private void RotateAlternative ( Transform remoteTransform 	)
				{				
						// Step width; with the defaults, (180-170)/10 = 1 degree.
						float angleIncrement = (maxAngle-minAngle)/numberOfDivisions;

						previousRotation = currentRotation;
						currentRotation = remoteTransform.localEulerAngles.z;

						// Readings above maxAngle up to 270 clamp to maxAngle. Readings below
						// minAngle or past 270 clamp to minAngle, so a roll that wraps past 0
						// counts as the low end.
						if (currentRotation > maxAngle && currentRotation <= 270f) {
								currentRotation = maxAngle;
						} else if (currentRotation < minAngle || currentRotation > 270f) {
								currentRotation = minAngle;
						}
			
						if (justClicked) {
								previousRotation = currentRotation;
								justClicked = false;
						}
						
						deltaRotation = (currentRotation - previousRotation);

						// previousRotation moves forward every frame, so changes that are too
						// small to pass minDeltaRot are dropped rather than carried over.
						if (Mathf.Abs(deltaRotation) > minDeltaRot && !justClicked) {
								currentAngleIncrement = currentAngleIncrement + (deltaRotation * rotationSensitivity);

								if (currentAngleIncrement > maxAngle && currentAngleIncrement <= 270f) {
										currentAngleIncrement = maxAngle;
								} else if (currentAngleIncrement < minAngle || currentAngleIncrement > 270f) {
										currentAngleIncrement = minAngle;
								} 

								// Rounds down to a multiple of the step width and truncates: 175.6
								// with step 1 gives 175.
								float finalAngle = (int)(currentAngleIncrement - (currentAngleIncrement%angleIncrement)); 

								if (finalAngle >= minAngle && finalAngle <= maxAngle) {
										gameObject.transform.localEulerAngles = new Vector3 (gameObject.transform.localEulerAngles.x, gameObject.transform.localEulerAngles.y, finalAngle);
										// With the default range this index equals the angle
										// itself, for example 175, rather than a number from 0 to
										// numberOfDivisions.
										int newIndex = (int)(finalAngle / angleIncrement);
										currentIndex = newIndex;
										Logger.Log ("I: " + (int)currentAngleIncrement + " finalAngle: " + finalAngle + " +++++ currentIndex: " + currentIndex, Logger.LogMessageType.Normal);
										gameObject.SendMessage ("UpdateValue", newIndex, SendMessageOptions.DontRequireReceiver);
								}
						}
				}

				/// <summary>
				/// Switches to world interaction, sends OnClick, resets the first-frame delta and
				/// starts the alignment that Update performs.
				/// </summary>
				public override bool OnRemotePressDown ()
				{
						base.OnRemotePressDown ();
						ControllerLogic.Instance.SetInteractionType (InteractionType.World_Interaction);
						gameObject.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
						justClicked = true;
						animationToOriginDone = false;
						return true;
				}
				
				/// <summary>
				/// Restores the interaction type and asks the chosen object to check the puzzle;
				/// currentIndex appears in the log for reference.
				/// </summary>
				public override bool OnRemotePressUp ()
				{
						base.OnRemotePressUp ();
						
						ControllerLogic.Instance.ResetInteractionType ();
						if (GOCheckingVictory) {
								Logger.Log ("INFO - HoldRotationProperty::OnRemotePressUp - CheckIfPuzzleIsCompleted message sent to: " + GOCheckingVictory.name + " currentIndex: " + currentIndex, Logger.LogMessageType.Normal);
								GOCheckingVictory.SendMessage ("CheckIfPuzzleIsCompleted", SendMessageOptions.DontRequireReceiver);
						} else {
								Logger.Log ("INFO - HoldRotationProperty::OnRemotePressUp - CheckIfPuzzleIsCompleted message sent to: " + gameObject.name + " currentIndex: " + currentIndex, Logger.LogMessageType.Normal);
								gameObject.SendMessage ("CheckIfPuzzleIsCompleted", SendMessageOptions.DontRequireReceiver);
						}
						return true;
				}
#endregion
		}
}
