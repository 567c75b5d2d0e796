using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// 
/// As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    private static object _lock = new object();

    /// <summary>
    /// Returns null once the quit flag is set, which then holds for the rest of the run.
    /// </summary>
    public static T Instance
    {
        get
        {
            // Don't allow if game is quitting
            if (applicationIsQuitting)
            {
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    // Find in scene
                    _instance = (T)FindObjectOfType(typeof(T));

                    // Pre-existing instance found in scene
                    if (_instance)
                    {
                        // An instance found already in the scene is also kept across scene loads.
                        DontDestroyOnLoad(_instance.gameObject);
                    }

                    // We only want 1 instance from this script
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        // With several copies in the scene, the first one found is used and the
                        // rest are left as they are.
                        return _instance;
                    }

                    // Never been found in scene, we'll need to 
                    // make one and have it persist.
                    if (_instance == null)
                    {
                        // load new instance
                        var singletonString = "Managers/" + typeof(T).ToString();
                        // The prefab must sit at Resources/Managers/<type name> and carry a T
                        // component. Otherwise Instantiate or GetComponent yields null.
                        var prefab = Resources.Load<GameObject>(singletonString);
                        var singleton = Object.Instantiate<GameObject>(prefab);

                        singleton.name = "(singleton) " + typeof(T).ToString();
                        _instance = singleton.GetComponent<T>();

                        // As long as the same singleton is in the scene. 
                        // this will persist between scene changes
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// The flag is static for each T, so destroying any instance of T makes Instance return null
    /// from then on.
    /// </summary>
    protected virtual void OnDestroy()
    {
        // This is to do a minor un-needed find every time if we're still quitting.
        applicationIsQuitting = true;
        Logger.Log("OnDestroy:" + GetType().ToString(), Logger.LogMessageType.Normal);
    }

    protected virtual void OnApplicationQuit()
    {
        // This is to do a minor un-needed find every time if we're still quitting.
        applicationIsQuitting = true;
        Logger.Log("OnApplicationQuit:" + GetType().ToString(), Logger.LogMessageType.Normal);
    }

    // THIS WILL NOT NECESSARILY PREVENT OTHER FORMS OF CONSTRUCTION
    // YOU MUST MARK YOUR OWN CONSTRUCTOR AS PROTECTED TO REALLY PREVENT
    // OTHER CONSTRUCTION
    public void NoOp()
    {

    }

    /// <summary>
    /// Shared by every instance of the same T, and never reset back to false.
    /// </summary>
    private static bool applicationIsQuitting = false;

}
