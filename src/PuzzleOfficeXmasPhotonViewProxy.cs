/*
 * On Photon instantiation, finds the fraction-dial puzzle object by name, gives it this PhotonView
 * and parents itself beneath it.
 */
using UnityEngine;
using UnityEngine.UI;
using GVR.Entity;
using GVR.Entity.FSM;
using GVR.Audio;
using TMPro;

public class PuzzleOfficeXmasPhotonViewProxy : MonoBehaviour
{
	private PuzzleOfficeXmas officeXmas;

	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		GameObject keypadGo = GameObject.Find(LifelineLibrary.PuzzleEnumToString(Puzzles.OfficeXmas));
		officeXmas = keypadGo.GetComponent< PuzzleOfficeXmas>();

		officeXmas.photonView = GetComponent<PhotonView>();
		transform.SetParent(keypadGo.transform);
	}
}
