using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on a hidden host object that survives scene loads, so a coroutine keeps going
/// after the object that asked for it is disabled or destroyed.
/// </summary>
public class StaticCoroutine : MonoBehaviour
{
    private static StaticCoroutine host;

    public static void DoCoroutine(IEnumerator routine)
    {
        if (host == null)
        {
            GameObject go = new GameObject("StaticCoroutine");
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            host = go.AddComponent<StaticCoroutine>();
        }
        host.StartCoroutine(routine);
    }
}
