/*
 * Holds a target point and shows or hides the required LineRenderer; subclasses may override
 * Start, EnableTarget and DisableTarget.
 */
using UnityEngine;

[RequireComponent(typeof (LineRenderer))]
public class ControllerPointer : MonoBehaviour
{

    Vector3 pointerTarget;
    protected LineRenderer lineRenderer;

    public Vector3 PointerTarget
    {
        get { return pointerTarget; }
        set { pointerTarget = value; }
    }
    // Use this for initialization
    public virtual void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    
    public void ToggleRendering(bool enabled)
    {
        // Ignored until Start caches the renderer, so subclasses overriding Start must call
        // base.Start.
        if(lineRenderer)
            lineRenderer.enabled = enabled;
    }
    public virtual void DisableTarget()
    {
        
    }
    public virtual void EnableTarget()
    {
        
    }
}
