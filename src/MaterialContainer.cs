/*
 * Records the attached Renderer's material at Start; stays null without a Renderer.
 */
using UnityEngine;

public class MaterialContainer : MonoBehaviour
{
    [HideInInspector]
    public Material defaultMaterial;
    void Start()
    {
        Renderer r = gameObject.GetComponent<Renderer>();
        if (r)
            defaultMaterial = r.material;
    }
}
