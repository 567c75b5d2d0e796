// Stand-in for the Wwise Google VR audio room component (plain data holder, no acoustics).
using UnityEngine;

public class WwiseGvrAudioRoom : MonoBehaviour
{
    public enum SurfaceMaterial { Transparent, ConcreteBlockCoarse }

    public Vector3 size = Vector3.one;
    public SurfaceMaterial floor = SurfaceMaterial.ConcreteBlockCoarse;
    public SurfaceMaterial rightWall = SurfaceMaterial.ConcreteBlockCoarse;
    public SurfaceMaterial backWall = SurfaceMaterial.ConcreteBlockCoarse;
}
