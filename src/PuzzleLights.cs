/*
 * Runs a lights-and-switches puzzle in which each of six switches toggles a bitmask of lights.
 * GenerateResult deals out the masks from the difficulty settings. In a multiplayer Progress2
 * stage it also hides half the switches on each side and swaps one light for a broken asset.
 * SwitchActivation flips the pressed switch and XORs its mask into LightStates. It then refreshes
 * the six-character eventData string, marks completion, notifies the switches FSM and animates the
 * switch.
 */
using UnityEngine;
using System.Collections;
using System;
using HutongGames.PlayMaker;

public class PuzzleLights : Puzzle
{
    [HideInInspector]
    public bool isPuzzleOver;

    [HideInInspector]
    public int lastSwitchActivated;

    [HideInInspector]
    public bool isSwitchOn;

    [HideInInspector]
    public string eventData;

    public GameObject Lights;
    public GameObject Switches;
    public GameObject BrokenLightAsset;
    public GameObject[] switches;

    public LightsLogic lightsScript;
    public float rotationSpeed = 0.2f;

    [HideInInspector]
    public GameObject brokenLight;

    private PuzzleLightsDifficultySettings selectedDifficultySettings;

    /// <summary>
    /// Six-bit light pattern; bit 0 is the last character of eventData.
    /// </summary>
    public int LightStates;

    /// <summary>
    /// Each mask says which lights its switch toggles, dealt out by GenerateResult.
    /// </summary>
    private int A_SwitchStates;
    private int B_SwitchStates;
    private int C_SwitchStates;
    private int D_SwitchStates;
    private int E_SwitchStates;
    private int F_SwitchStates;
    private int G_SwitchStates;

    private int interactionCount;

    public bool UpdateDebugMode;

    Vector3 SwitchRotationOn = new Vector3(0, 0f, -0.27778f);
    Vector3 SwitchRotationOff = new Vector3(0, 0f, 0.27778f);

    /// <summary>
    /// 63 is binary 111111: every light that UpdateLightStates reports is on.
    /// </summary>
    private int solution = 63;

    public void SwitchActivation(int number)
    {
        lastSwitchActivated = number;
        interactionCount++;

        if (switches[number].GetComponent<SwitchContainer>().switchState == SwitchContainer.SwitchStates.off)
        {
            switches[number].GetComponent<SwitchContainer>().switchState = SwitchContainer.SwitchStates.on;
            isSwitchOn = true;

            //play sound
            AkSoundEngine.PostEvent("Play_PZ2_Switches_Light_On", gameObject);
        }
        else
        {
            switches[number].GetComponent<SwitchContainer>().switchState = SwitchContainer.SwitchStates.off;
            isSwitchOn = false;

            //play sound
            AkSoundEngine.PostEvent("Play_PZ2_Switches_Light_Off", gameObject);
        }

        // XOR toggles the switch's lights: with LightStates 0 and a mask of 6, the result is 6,
        // and a second press returns it to 0.
        switch (number)
        {
            case 0:
                LightStates ^= A_SwitchStates;
                break;
            case 1:
                LightStates ^= B_SwitchStates;
                break;
            case 2:
                LightStates ^= C_SwitchStates;
                break;
            case 3:
                LightStates ^= D_SwitchStates;
                break;
            case 4:
                LightStates ^= E_SwitchStates;
                break;
            case 5:
                LightStates ^= F_SwitchStates;
                break;
            // Numbers above 5 change no lights but still flip the switch and count as
            // interactions.
            default:
                break;
        }

        UpdateLightStates();

        PlayMakerFSM switchController = Switches.GetComponent<PlayMakerFSM>();

        // isPuzzleOver is only set to true here; further presses after solving do not clear it.
        if(LightStates == solution)
        {
            Logger.Log("INFO - Puzzle2Logic::LightBulbs - Puzzle 2 completed", Logger.LogMessageType.Normal);
            isPuzzleOver = true;
        }

        if (switchController)
        {
            switchController.SendEvent("CallUpdateLights");
        }

        // Fires only on the first press, passing the count in the global FSM event data.
        if (interactionCount == 1)
        {
            FsmEventData interactionData = new FsmEventData();
            interactionData.IntData = interactionCount;

            Fsm.EventData = interactionData;
            PlayMakerFSM.BroadcastEvent("PuzzleLightsInteracted");
        }
        // Must run after the state flip above, since it reads lastSwitchActivated and isSwitchOn.
        UpdateSwitches();
    }

    private void UpdateLightStates()
    {
        BitArray bits = new BitArray(new int[] { LightStates });
        // Writes bits 5 down to 0 as text, so LightStates 6 gives "000110".
        eventData = (bits[5] ? 1 : 0) + "" + (bits[4] ? 1 : 0) + "" + (bits[3] ? 1 : 0) + "" + (bits[2] ? 1 : 0) + "" + (bits[1] ? 1 : 0) + "" + (bits[0] ? 1 : 0);
    }

    public override void GenerateResult()
    {
        base.GenerateResult();

        int[] bitMapping;

        if (selectedDifficultySettings)
        {
            if (selectedDifficultySettings.Mappings.Count > 0)
            {
                bitMapping = selectedDifficultySettings.Mappings[UnityEngine.Random.Range(0, selectedDifficultySettings.Mappings.Count)].Mapping;
            }
            else
            {
                Logger.LogErrorFormat("ERROR - Difficulty Settings missing on PuzzleLights");
                bitMapping = new int[]{ 6, 56, 7, 13, 48, 28, 40};
            }
        }
        else
        {
            Logger.LogErrorFormat("ERROR - Difficulty Settings missing on PuzzleLights");
            bitMapping = new int[] { 6, 56, 7, 13, 48, 28, 40 };
        }

        // Even-indexed entries go to switches A–C and odd-indexed ones to D–F. Shuffling within
        // each group changes which switch gets which mask, but not which group a mask belongs to.
        int[] A_SwitchStatesMapping = new int[] { bitMapping[0], bitMapping[2], bitMapping[4] };
        int[] B_SwitchStatesMapping = new int[] { bitMapping[1], bitMapping[3], bitMapping[5] };

        LifelineLibrary.ShuffleArray(A_SwitchStatesMapping);
        LifelineLibrary.ShuffleArray(B_SwitchStatesMapping);

        A_SwitchStates = A_SwitchStatesMapping[0];
        B_SwitchStates = A_SwitchStatesMapping[1];
        C_SwitchStates = A_SwitchStatesMapping[2];
        D_SwitchStates = B_SwitchStatesMapping[0];
        E_SwitchStates = B_SwitchStatesMapping[1];
        F_SwitchStates = B_SwitchStatesMapping[2];

        // Copies the first six lights and shuffles them, so the broken light is a random one.
        GameObject[] lightsMapping = new GameObject[6];
        for (int i = 0; i < lightsMapping.Length; i++)
        {
            lightsMapping[i] = lightsScript.lights[i];
        }

        LifelineLibrary.ShuffleArray(lightsMapping);

        if(PhotonNetwork.connected && LifelineLibrary.IsMultiplayerSession() && levelStage == LevelStateTag.Progress2)
        {

            if (puzzleControls == PuzzleControls.Control_A)
            {
                brokenLight = lightsMapping[0];
                // With six switches, Control_A keeps switches 0–2 and the other side keeps 3–5,
                // matching the A–C and D–F mask groups.
                for (int i = switches.Length / 2; i < switches.Length; i++)
                {
                    switches[i].transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                brokenLight = lightsMapping[1];
                for (int i = 0; i < switches.Length/2; i++)
                {
                    switches[i].transform.parent.gameObject.SetActive(false);
                }
            }

            // The broken asset takes the real light's place, which is then hidden.
            brokenLight.GetComponent<RedLight>().isBroken = true;
            BrokenLightAsset.SetActive(true);
            BrokenLightAsset.transform.position = brokenLight.transform.position;
            brokenLight.SetActive(false);
        }

        Logger.Log("Mapping = " + A_SwitchStates + ", " + B_SwitchStates + ", " + C_SwitchStates + ", " + D_SwitchStates + ", " +
                  E_SwitchStates + ", " + F_SwitchStates, Logger.LogMessageType.Normal);

        PlayMakerFSM LightsFSM = Lights.GetComponent<PlayMakerFSM>();
        PlayMakerFSM SwitchesFSM = Switches.GetComponent<PlayMakerFSM>();
        // Both FSMs must exist for either one to receive the event.
        if (LightsFSM && SwitchesFSM)
        {
            LightsFSM.SendEvent("OnNewPuzzleResult");
            SwitchesFSM.SendEvent("OnNewPuzzleResult");
        }
    }

    private void UpdateSwitches()
    {
        GameObject onLight = switches[lastSwitchActivated].GetComponent<SwitchContainer>().onLight;
        GameObject offLight = switches[lastSwitchActivated].GetComponent<SwitchContainer>().offLight;
        GameObject switchObject = switches[lastSwitchActivated].GetComponent<SwitchContainer>().gameObject;

        if (isSwitchOn)
        {
            onLight.SetActive(true);
            offLight.SetActive(false);
            // The on and off rotations are equal and opposite, so an on/off pair returns the
            // switch to its starting angle.
            iTween.RotateBy(switchObject, SwitchRotationOn, rotationSpeed);
        }
        else
        {
            onLight.SetActive(false);
            offLight.SetActive(true);
            iTween.RotateBy(switchObject, SwitchRotationOff, rotationSpeed);
        }
    }

    protected override void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
    {
        // An incompatible type is replaced with a fresh instance, so GenerateResult always
        // receives a non-null settings object.
        selectedDifficultySettings = chosenDifficultySettings as PuzzleLightsDifficultySettings;
        if (selectedDifficultySettings == null)
        {
            Logger.Log("Difficulty settings incompatible with puzzle", Logger.LogMessageType.Error);
            selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleLightsDifficultySettings)) as PuzzleLightsDifficultySettings;
        }
    }
}
