/*
 * Turns off the colliders of its listed switches once the shared puzzle-two flag is raised.
 */
using System.Collections.Generic;
using UnityEngine;


public class SwitchDisabler: MonoBehaviour
{
    /// <summary>
    /// Static, so one assignment reaches every SwitchDisabler. Each instance acts on it only once,
    /// guarded by isPuzzle2Disabled.
    /// </summary>
    public static bool isPuzzle2Over = false;
    private bool isPuzzle2Disabled;
    public List<GameObject> Switches = new List<GameObject>();


    void Start()
    {
    }

    void Update()
    {
        if (isPuzzle2Over && !isPuzzle2Disabled)
        {
            DisableColliders();
            isPuzzle2Disabled = true;
        }
    }

    private void DisableColliders()
    {
        foreach (var switchObj in Switches)
        {
            switchObj.GetComponent<Collider>().enabled = false;
        }
    }

}
