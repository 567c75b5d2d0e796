/*
 * Holds slide lists for three difficulties and a white screen material; StandaloneProjector reads
 * only easySlides.
 */
using System.Collections.Generic;

using UnityEngine;
[ExecuteInEditMode]
public class XmasProjectorScreen : MonoBehaviour
{
    public List<XmasSlide> easySlides;
    public List<XmasSlide> mediumSlides;
    public List<XmasSlide> hardSlides;

    public Material projectorWhiteScreenMaterial;
}
