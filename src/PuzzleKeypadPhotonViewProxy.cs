/*
 * Network-spawned relay. On Photon instantiation it finds the keypad puzzle object by name, hands
 * it this PhotonView and parents itself under it, and each RPC then forwards straight to the
 * matching keypad method. OnPhotonInstantiate must run before any RPC arrives, because the RPCs
 * use the cached keypad reference.
 */
using UnityEngine;
using GVR.Audio;
using GVR.Entity.FSM;

public class PuzzleKeypadPhotonViewProxy : MonoBehaviour
{
    private PuzzleKeypad keypad;

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        GameObject keypadGo = GameObject.Find(LifelineLibrary.PuzzleEnumToString(Puzzles.Keypad));
        keypad = keypadGo.GetComponent< PuzzleKeypad>();

        keypad.photonView = GetComponent<PhotonView>();
        transform.SetParent(keypadGo.transform);
    }

    [PunRPC]
    public void ShuffleKeypadKeysRPC()
    {
        keypad.DoShuffleKeypadKeys();
    }

    [PunRPC]
    public void UpdateCurrentDisplayRPC(int[] newDisplayText, int newCurrentValueIndex)
    {
        keypad.DoUpdateCurrentDisplay(newDisplayText, newCurrentValueIndex);
    }

    [PunRPC]
    public void BlinkDisplayRPC(bool isSuccess)
    {
        keypad.BlinkDisplayRPC(isSuccess);
    }

    [PunRPC]
    public void CorrectSequenceEnteredRPC()
    {
        keypad.DoCorrectSequenceEntered();
    }
}
