/*
 * Holds a UI image and a rotation flag for other components to read.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfopadSymbol : MonoBehaviour {

    public Image Image;
    public bool canRotate = true;
}
