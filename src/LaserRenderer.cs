/*
 * Draws the pointer as a two-point line from this object to PointerTarget, refreshed every frame.
 * It switches between normal and target colors when EnableTarget or DisableTarget changes the
 * target state.
 */
using UnityEngine;

public class LaserRenderer : ControllerPointer {

	bool laserHasTarget = false;
	public bool LaserHasTarget { get { return this.laserHasTarget; } }

	public Color colorStart;
	public Color colorEnd;
	public Color targetColorStart;
	public Color targetColorEnd;
    public override void Start()
    {
        base.Start();
        // With two vertices, index 0 is the origin and index vertexCount-1, that is 1, is the end
        // point.
        lineRenderer.SetVertexCount(vertexCount);
        // Colors
        lineRenderer.SetColors(colorStart, colorEnd);
		// A high sorting order draws the line above renderers with lower orders.
		lineRenderer.sortingOrder = 100;

		laserHasTarget = false;
	}

	void Update()
	{
        UpdateRendererPositions();
	}

	private int vertexCount = 2;
    Material firstMat;
    Material secondMat;

	public override void DisableTarget ()
	{
		// Acts only on a real state change, so repeated calls leave colors and flag untouched.
		if (laserHasTarget)
		{
			Material temp = firstMat;
			firstMat = secondMat;
			secondMat = temp;
			lineRenderer.SetColors(colorStart,colorEnd);
			laserHasTarget = false;
		}
	}

	public override void EnableTarget ()
    {
        if (!laserHasTarget)
        {
            Material temp = firstMat;
            firstMat = secondMat;
            secondMat = temp;
            lineRenderer.SetColors(targetColorStart,targetColorEnd);
			laserHasTarget = true;
        }
    }
	void UpdateRendererPositions()
	{
		// Line Renderer
		lineRenderer.SetPosition(0, this.transform.position);
        lineRenderer.SetPosition(vertexCount-1, this.PointerTarget);
	}
}
