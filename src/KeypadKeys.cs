/*
 * A keypad key that reports itself to its PuzzleKeypad when clicked, and ignores further clicks
 * for 1.1 seconds after each accepted one.
 */
using UnityEngine;
using UnityEngine.UI;



public class KeypadKeys : MonoBehaviour
{
    public int myKeyValue = 0;
    public PuzzleKeypad myKeypad;

    public bool isCECKey = false;

    private bool onKeyAnimation = false;

    public bool canRotate = true;
    public bool canBeShuffled = true;
    public bool isSolutionKey = true;

    public void OnClick()
    {
        // Clicks are dropped while no keypad is assigned or while the previous click's 1.1 s
        // lockout is still running.
        if (myKeypad && onKeyAnimation == false)
        {
            onKeyAnimation = true;
            StartCoroutine(WaitKeyAnimationCoroutine());
            myKeypad.AddKey(this);
        }

    }
    System.Collections.IEnumerator WaitKeyAnimationCoroutine()
    {
        yield return new WaitForSeconds(1.1f);
        onKeyAnimation = false;
    }
}
