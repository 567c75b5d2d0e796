/*
 * Moves an object in steps along the straight line from startPos to endPos, driven by the
 * controller's yaw (horizontal) or pitch (vertical). Slide adds each frame's angle change to
 * currentAngleIncrement and turns the total into a step index of angleDivision degrees. It clamps
 * the index to 0..numberOfDivisions and places the object at startPos plus that many steps.
 * defineNewValues has to be called before sliding, because Start does nothing and direction,
 * division and angleDivision stay zero until then. A release sends CheckIfPuzzleIsCompleted to
 * GOCheckingVictory.
 */
using UnityEngine;

namespace GVR.Entity {
		public class SliderProperty : InteractableProperty {

				public enum Orientation
				{
						vertical,
						horizontal
				};
#region public variables
				
				public Orientation SliderOrientation = Orientation.horizontal;
				public GameObject GOCheckingVictory;
				public Vector3 startPos;
				public Vector3 endPos;
				public int numberOfDivisions = 5;
				/// <summary>
				/// Total controller rotation, in degrees, that spans the whole track.
				/// </summary>
				public int angleOfMotion = 45;

#endregion

#region private variables
				private bool justClicked = false;
				private float division = 0;
				private float spaceBetweenDivision = 1f;
				private float distance = 0f;
				private float angleDivision = 0f;
				private Vector3 direction;

				private Vector3 previousRotation;
				private Vector3 currentRotation;
				private Vector3 deltaRotation;
				/// <summary>
				/// Not clamped, so turning past either end builds up angle that has to be turned
				/// back before the slider moves again.
				/// </summary>
				public float currentAngleIncrement = 0f;
				public int currentIndex = 0;
#endregion
				void Start ()
				{

				}

				/// <summary>
				/// For a distance of 2 with 5 divisions, each step is 0.4 units and angleDivision =
				/// 45*0.4/2 = 9 degrees. Distance cancels out, so angleDivision always equals
				/// angleOfMotion/numberOfDivisions.
				/// </summary>
				public void defineNewValues()
				{
						direction = Vector3.Normalize(endPos - startPos);
						distance = Vector3.Distance(endPos, startPos);
						division = distance / numberOfDivisions;
						angleDivision = angleOfMotion * division/distance;
				}

				public override bool OnRemoteOrientation (Transform remoteTransform)
				{
						Slide (remoteTransform);
						return true;
				}
				
				/// <summary>
				/// Switches to world interaction, sends OnClick and makes the first Slide frame
				/// measure a zero change.
				/// </summary>
				public override bool OnRemotePressDown ()
				{
						base.OnRemotePressDown ();
						ControllerLogic.Instance.SetInteractionType (InteractionType.World_Interaction);
						gameObject.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
						justClicked = true;
						return true;
				}
				
				public override bool OnRemotePressUp ()
				{
						base.OnRemotePressUp ();

						ControllerLogic.Instance.ResetInteractionType ();
						GOCheckingVictory.SendMessage ("CheckIfPuzzleIsCompleted", SendMessageOptions.DontRequireReceiver);
						return true;
				}
				
				private void Slide (Transform remoteTransform)
				{
						currentRotation = remoteTransform.rotation.eulerAngles;
						
						if (justClicked) {
								justClicked = false;
								previousRotation = currentRotation;
						}
						
						deltaRotation = (currentRotation - previousRotation);

						// Changes of more than 2 degrees in one frame are dropped, which also
						// discards jumps such as 359 to 0 when an angle wraps.
						if (Mathf.Abs (deltaRotation.y) > 2f) {
								deltaRotation.y = 0f;
						}

						if (Mathf.Abs (deltaRotation.x) > 2f) {
								deltaRotation.x = 0f;
						}
						
						previousRotation = currentRotation;
		
						switch (SliderOrientation){
						case Orientation.horizontal:
								
								currentAngleIncrement += deltaRotation.y;
				
								// Rounds toward zero in whole steps: 20 degrees with angleDivision
								// 9 gives (20-2)/9 = 2.
								currentIndex = (int)((currentAngleIncrement - (currentAngleIncrement%angleDivision))/angleDivision);
				
								if (currentIndex < 0) {
										currentIndex = 0;
								} else if(currentIndex > numberOfDivisions) {
										currentIndex = numberOfDivisions;
								}
				
								Vector3 finalPos = startPos + (direction * division * currentIndex);
				
								gameObject.transform.position = finalPos;
				
								break 	;
						
						case Orientation.vertical:
								// Pitch is subtracted, so a falling x reading moves the object
								// toward endPos.
								currentAngleIncrement -= deltaRotation.x;
								
								currentIndex = (int)((currentAngleIncrement - (currentAngleIncrement%angleDivision))/angleDivision);
								
								Logger.Log(currentIndex.ToString(),Logger.LogMessageType.Normal);
								if (currentIndex < 0) {
										currentIndex = 0;
								} else if(currentIndex > numberOfDivisions) {
										currentIndex = numberOfDivisions;
								}
								
								Vector3 finalPos2 = startPos + (direction * division * currentIndex);
								
								gameObject.transform.position = finalPos2;
								
								break 	;
						}
				}
		}
}
