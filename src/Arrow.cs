/*
 * Connects the touch-swipe-in-circle component on the same object to a crest chest. Rotation
 * changes ask the chest to move this arrow, touch start plays a click sound, and touch end asks
 * the chest to validate the arrow's move.
 */
using GVR.Entity;
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public int IndexOnRing;
	public int RingIndex;
	public PuzzleChestCrests chest;

	#region Fields
	private bool captureFirstFrameRotation;
	[HideInInspector] public float angleDelta;
	private float previousControllerAngle;
	[Range(0, 360)][SerializeField] private float originStart;
	[Range(0, 360)][SerializeField] private float originEnd =180;
	[Range(0, 360)][SerializeField] private float targetStart;
	[Range(0, 360)][SerializeField] private float targetEnd =360;
	private TouchSwipeInCircleProperty TSICP;
	#endregion

	// Use this for initialization
	private void Start () {
		TSICP = gameObject.GetComponent<TouchSwipeInCircleProperty>();
		// These callbacks are assigned in Start, so touch input reaches the chest only after Start
		// has run.
		TSICP.OnRotationChanged = ArrowLogic;
        TSICP.OnTouchEnter = PlayClickSound;
        TSICP.OnTouchExit = VictoryCheck;
	}

	#region My Update

	private void ArrowLogic(int touchRotationDiff)
	{
		// doubleEnding starts false on each call, and the chest may set it through ref.
		bool doubleEnding = false;
		chest.TryMoveArrow(this, touchRotationDiff, ref doubleEnding);
	}

	#endregion

    private void VictoryCheck(){
        chest.ValidateArrowMovement (this);
    }

    private void PlayClickSound()
    {
        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ4_CAC_MOVE_ARROW_CLICK, gameObject);
    }
}
