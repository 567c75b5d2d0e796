/*
 * Pulses the alpha of this object's material through "_TintColor" while animating and hides the
 * renderer otherwise. Start caches the material, StartAnimation shows the renderer and resets
 * state, FixedUpdate moves alpha each physics step, and StopAnimation restores the start alpha and
 * hides the renderer.
 */
using UnityEngine;

public class AlphaMaterialAnimation : MonoBehaviour
{
	private void Start()
	{
		Renderer component = base.gameObject.GetComponent<Renderer>();
		if (component)
		{
			this.matGO = component.material;
			this.colorSetting = Color.white;
			this.colorSetting.a = this.startAlpha;
			this.currentColorSetting = this.colorSetting;
			this.matGO.SetColor("_TintColor", this.currentColorSetting);
		}
		component.enabled = false;
		this.isAnimating = false;
	}

	private void FixedUpdate()
	{
		if (!this.isAnimating)
		{
			return;
		}
		// Alpha changes by multiplying: it rises by animationSpeed (times 1.1 on the first climb)
		// until above 1, then falls by division until below minimumAlpha. With the defaults, 0.01
		// first grows by 1.65 per step, and a start alpha of 0 would never grow.
		if (this.glowing)
		{
			if (this.isFirstLoop)
			{
				this.currentColorSetting.a = this.currentColorSetting.a * this.animationSpeed * 1.1f;
			}
			else
			{
				this.currentColorSetting.a = this.currentColorSetting.a * this.animationSpeed;
			}
			if (this.currentColorSetting.a > 1f)
			{
				this.glowing = !this.glowing;
				this.isFirstLoop = false;
			}
		}
		else
		{
			this.currentColorSetting.a = this.currentColorSetting.a / this.animationSpeed;
			if (this.currentColorSetting.a < this.minimumAlpha)
			{
				this.glowing = !this.glowing;
			}
		}
		this.matGO.SetColor("_TintColor", this.currentColorSetting);
	}

	public void StartAnimation()
	{
		// Calls made while already running are ignored, so the pulse is not restarted midway.
		if (this.isAnimating)
		{
			return;
		}
		this.isFirstLoop = true;
		Renderer component = base.gameObject.GetComponent<Renderer>();
		this.glowing = true;
		this.colorSetting = Color.white;
		this.colorSetting.a = this.startAlpha;
		this.currentColorSetting = this.colorSetting;
		component.enabled = true;
		this.isAnimating = true;
	}

	public void StopAnimation()
	{
		// Uses the material cached in Start, so Start must have run first.
		this.colorSetting.a = this.startAlpha;
		this.currentColorSetting = this.colorSetting;
		this.matGO.SetColor("_TintColor", this.currentColorSetting);
		Renderer component = base.gameObject.GetComponent<Renderer>();
		component.enabled = false;
		this.isAnimating = false;
	}

	public AlphaMaterialAnimation()
	{
	}

	private Color colorSetting;

	private Color currentColorSetting;

	private Material matGO;

	public float animationSpeed = 1.5f;

	public bool isAnimating;

	public float minimumAlpha = 0.3f;

	public float startAlpha = 0.01f;

	private bool glowing = true;

	private bool isFirstLoop = true;
}
