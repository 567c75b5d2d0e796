/*
 * Holds the previous and next buttons that StandaloneProjector subscribes to for changing slides.
 */
using UnityEngine;

[ExecuteInEditMode]
public class XmasProjectorHelper : MonoBehaviour
{
    public ClickableButton previousButton;
    public ClickableButton nextButton;
}
