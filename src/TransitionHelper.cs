/*
 * Drives a shader-based dissolve or wave transition on one renderer. Initialize swaps in the
 * transition materials and sets their starting properties. UpdateTransition moves them by
 * time/totalTime and acts on materialsForTransition, so it follows Initialize. Finalize ends the
 * effect by swapping in the final materials or hiding the renderer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransitionHelper : MonoBehaviour
{
    public List<Material> materialsForTransition;
    public List<Material> materialsOnceAppeared;
    public Renderer rendererComponent;

    public void Initialize(bool visible, bool forFloor = false, bool wave = false, bool copy = false, float waveSpeed = 0 )
    {
        // Without a renderer, only a log line is written; no materials change and no sound plays.
        if (!rendererComponent)
        {
            Logger.Log("Error with renderer component on TransitionHelper: " + gameObject.name, Logger.LogMessageType.Normal);
            return;
        }

        rendererComponent.enabled = true;
        rendererComponent.materials = materialsForTransition.ToArray();

        int i = 0;

        foreach (Material material in materialsForTransition)
        {
            if (wave)
            {
                material.SetFloat("_Wave_ON", 1); // set wave ON
                material.SetFloat("_Wave_Interpolation", 0);
                material.SetFloat("_Wave_Speed", waveSpeed);
                material.SetFloat("_Dissolve_Amount", 0);       //turns OFF dissolve                
            }
            else
            {
                // Dissolve mode starts _Dissolve_Amount at 1 when visible is true and at 0
                // otherwise, with the wave turned off.
                material.SetFloat("_for_Floor", forFloor ? 1 : 0);
                material.SetFloat("_Dissolve_Amount", visible ? 1 : 0);
                material.SetFloat("_Wave_ON", 0); //turns OFF wave effect
                material.SetFloat("_Wave_Interpolation", 0);
            }
            i++;
        }

        // Replaces the list with the array read back from the renderer, so later updates work on
        // those materials instead of the list's original entries.
        if (copy)
        {
            Material[] materials = rendererComponent.materials;
            materialsForTransition = new List<Material>(materials);
        }

        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_DISSOLVE, this.gameObject);

    }
    
    /// <summary>
    /// Progress is time/totalTime. At 0.5 of 2, the wave interpolation is 0.25, an appearing
    /// dissolve is 0.75 and a disappearing one is 0.25. A totalTime of zero gives non-finite
    /// values.
    /// </summary>
    public void UpdateTransition(bool shouldAppear, float time, float totalTime, bool wave = false)
    {
        foreach (Material material in materialsForTransition)
        {
            if (wave)
            {
                material.SetFloat("_Wave_Interpolation", time / totalTime);
            }
            else if (shouldAppear)
            {
                material.SetFloat("_Dissolve_Amount", 1.0f - (time / totalTime));
            }
            else
            {
                material.SetFloat("_Dissolve_Amount", time / totalTime);
            }
        }
    }

    public void Finalize(bool shouldAppear)
    {
        if (rendererComponent)
        {
            // Appearing swaps to the final materials, while disappearing just disables the
            // renderer.
            if (shouldAppear)
            {
                rendererComponent.materials = materialsOnceAppeared.ToArray();
            }
            else
            {
                rendererComponent.enabled = false;
            }
        }
    }
}
