/*
 * Turns touch rotation of a valve into an integer value from 0 to maxValveValue and shows that
 * value on the lamp digit, the flame and the valve's local z depth, along with sounds and steam.
 * InitValve must run first, because it sets the rotation base and the division size and hooks the
 * swipe callbacks. Each rotation step goes through ProcessNewRotation. The value is reported
 * through OnValveValueChanged only when the touch ends. ProcessNewRotation is public, so a value
 * can also be applied directly without touch.
 */
using UnityEngine;
using GVR.Entity;

public class ValveControl : MonoBehaviour {
	
	public enum ValveID : byte{
		Red = 0,
		Blue,
		Chrome,
		Black
	}
	
	public BoilerLampNumberSelect boilerText;
	public Flame_Intensity boilerFire;
	public int valveValue;
	public float valveHSize = 1f;
	/// <summary>
	/// Local z step for each value, used only when valveHSize is above 0. If a swipe component is
	/// present, InitValve replaces it with valveHSize / maxValveValue, e.g. 1 / 9 ≈ 0.111, so value
	/// 9 moves the valve to z = 1.
	/// </summary>
	protected float valveDelta = 0.005f;
    [Tooltip("Total of divisions used to limit the rotation")]
	public int maxValveValue = 10;
    [Tooltip("The amount needed to detect a division change - how much the controller need to move")]
	public int maxAngle = 360;
	/// <summary>
	/// Sum of all touch rotation deltas, clamped to 0..maxAngle, so the valve turns to an absolute
	/// angle rather than spinning freely.
	/// </summary>
	protected int currentSnapRotation = 0;
	protected float valveDivisionDelta;
	public ValveID valveID;
	public delegate void ValveValueChanged(ValveID vID, int valveValue);
	public ValveValueChanged OnValveValueChanged;
	
	public GameObject boilerFlameSoundTarget;
	public GameObject boilerLiquidSoundTarget;
	public ParticleSystem boilerSteamParticle;

	/// <summary>
	/// Base rotation captured in InitValve; each step sets the base plus a z offset, so rounding
	/// error does not build up.
	/// </summary>
	protected Vector3 OriginalLocalEulerAngles;
    protected TouchSwipeInCircleProperty sCircleProperty;



    // Use this for initialization
    public void InitValve () {

		OriginalLocalEulerAngles = gameObject.transform.localEulerAngles;
        
        if (boilerFlameSoundTarget) AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_FLAME, boilerFlameSoundTarget);
        if (boilerSteamParticle)boilerSteamParticle.Stop();

        valveValue = 0;
		currentSnapRotation = 0;
		// This is integer division: 360 / 9 = 40 degrees per value, while 360 / 7 would truncate
		// to 51.
		valveDivisionDelta = maxAngle / maxValveValue;
        sCircleProperty = gameObject.GetComponent<TouchSwipeInCircleProperty>();

        // Without the swipe component no callbacks are hooked, and the lamp and flame are not set
        // here.
        if (sCircleProperty)
        {
            sCircleProperty.OnRotationChanged = RotationChanged;
            sCircleProperty.OnTouchExit = RotationEnded;

            if (valveHSize > 0)
            {
                valveDelta = valveHSize / maxValveValue;
                gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, (valveValue * valveDelta));
            }

            //update text and flame
            boilerText.ChangeNumber(valveValue);
            boilerFire.ChangeFlame(valveValue);
        }
    }

    public void UpdateSymbolTexture(PuzzleKeypadDifficultySettings.SymbolSetType newSymbolType)
    {
        boilerText.UpdateSymbolTexture(newSymbolType);
    }

    public void RotationEnded()
    {
        //update boilerpuzzle on the server
        if (OnValveValueChanged != null)
        {
            OnValveValueChanged(valveID, valveValue);
        }
    }

	public void RotationChanged(int touchRotationDiff){
		currentSnapRotation += touchRotationDiff;
		
		//restrict value value between 0 and maxAngle
		if (currentSnapRotation <= 0){
			currentSnapRotation = 0;
		}else if (currentSnapRotation > maxAngle){
			currentSnapRotation = maxAngle;
		}
		
		//set new value in V360 based target
		Vector3 newRotation = OriginalLocalEulerAngles + new Vector3(0, 0, currentSnapRotation);
		gameObject.transform.localEulerAngles =  newRotation;

        // Example with 40 degrees per value: 110 / 40 = 2.75, which rounds to 3. The full 360
        // gives 9.
        ProcessNewRotation (Mathf.RoundToInt (currentSnapRotation / valveDivisionDelta));
	}

	/* visual and sound */
	public void ProcessNewRotation(int newValveValue){
		bool targetChanged = false;
		
		// The change is judged before clamping, so a request for 10 while at 9 still counts as
		// changed and plays the increase sound.
		if (newValveValue != valveValue)
			targetChanged = true;
		
		// play sound
		if (targetChanged && newValveValue > valveValue){
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_TURN_VALVE_INCREASE, gameObject);
		}else if(newValveValue < valveValue){
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_TURN_VALVE_DECREASE, gameObject);
		}

		//animate Particle
		valveValue = newValveValue;
        // At the top value the steam starts and the value is clamped. Steam stops only for values
        // strictly between 0 and the top value.
        if (valveValue >= maxValveValue){//plays steam
            valveValue = maxValveValue;

            if(boilerSteamParticle && !boilerSteamParticle.isPlaying){
                boilerSteamParticle.Play();

                //extra pressure release sound
                if(targetChanged)AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_PRESSURE_RELEASE, boilerSteamParticle.gameObject);
            }
		}else if(valveValue <= 0){
			valveValue = 0;
		}else if(boilerSteamParticle && boilerSteamParticle.isPlaying){
			boilerSteamParticle.Stop();
		}

		boilerText.ChangeNumber(valveValue);
		boilerFire.ChangeFlame(valveValue);
		
		if (valveHSize > 0){
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, (valveValue * valveDelta));
		}

        // Liquid sound plays on every change; the buzz plays only for the Red and Blue valves.
        if (targetChanged && boilerLiquidSoundTarget) {
			AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_LIQUID_INTENSITY_FLUXUATES, boilerLiquidSoundTarget);

			if(valveID == ValveID.Blue ||
			   valveID == ValveID.Red){
				AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ5_BOIL_SMALL_LIGHT_SHORT_BUZZ, boilerText.gameObject);
			}
		}
    }

}
