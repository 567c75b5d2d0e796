using UnityEngine;

public class RedLight : MonoBehaviour
{

    /// <summary>
    /// Light state flag read by other scripts.
    /// </summary>
    public enum LightStates
    {
        off,
        on
    }

    public LightStates LightState;
    public GameObject Light;
    public bool isBroken;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
