/*
 * Shows the GVR controller's connection state as text until it reports Connected, then deactivates
 * the text's object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ControllerDetection : MonoBehaviour {

    private Text ControllerDetectionText;

	// Use this for initialization
	void Start () {
        ControllerDetectionText = gameObject.GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        if (ControllerDetectionText)
        {
            if (GvrController.State == GvrConnectionState.Connected)
            {
                // Text is required on this same object, so hiding it also stops this Update from
                // running.
                ControllerDetectionText.gameObject.SetActive(false);
            }
            else
            {
                ControllerDetectionText.text = GvrController.State.ToString();
            }
        }

    }
}
