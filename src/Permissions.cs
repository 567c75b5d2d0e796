/*
 * Scene-wide singleton that checks and requests the Android permissions in permissionNames through
 * GvrPermissionsRequester and reports the outcome through OnPermissionsProcessed. If everything is
 * already granted, RequestPermissions raises the event at once. Otherwise it starts a request
 * whose callback sets goToNextState, so Update raises the event on a later frame. Awake must have
 * run before Instance returns anything, and a second copy removes its own component.
 */
using System;
using UnityEngine;

public class Permissions : MonoBehaviour
{
    private static Permissions instance = null;

    /// <summary>
    /// the permissions that are requested on to run the application
    /// </summary>
    public string[] permissionNames = new string[] { "android.permission.RECORD_AUDIO" };
    /// <summary>
    /// Holds the latest check or request result; both CheckPermissions and the request callback
    /// overwrite it.
    /// </summary>
    private bool hasPermissions = false;

    private GvrPermissionsRequester.PermissionStatus[] permissionList;
    private GvrPermissionsRequester permissionRequester;

    // Flag for when to transition to the next state after the update loop
    private bool goToNextState;

    //Events

    public event Action<bool> OnPermissionsProcessed;

    public bool HasPermissions
    {
        get { return hasPermissions; }
    }

    /// <summary>
    /// Logs an error but still returns null when no instance has registered in Awake.
    /// </summary>
    public static Permissions Instance
    {
        get
        {
            if(instance == null)
            {
                Logger.LogErrorFormat("No Permissions instance found.  Ensure one exists in the scene, or call Permissions.Create() at startup to generate one.\n" +
                    "If one does exist but hasn't called Awake() yet, then this error is due to order-of-initialization.\n" +
                    "In that case, consider moving your first reference to Permissions.Instance to a later point in time.\n" +
                    "If exiting the scene, this indicates that the Permissions object has already been destroyed.");
            }
            return instance;
        }
    }

    public static void Create()
    {
        // Also searches the scene, so an instance that is placed there but not yet awake is not
        // duplicated.
        if ((instance == null) && (FindObjectOfType<Permissions>() == null))
        {
            Logger.Log("Creating Permissions object", Logger.LogMessageType.Normal);
            GameObject gameObject = new GameObject("Permissions", typeof(Permissions));
        }
    }

    private void Awake()
    {
        if (instance == null) {
            instance = this;
        }

        if (instance != this)
        {
            Logger.LogErrorFormat("There must be only one Permissions object in a scene.");
            // Destroys only this component, not its GameObject.
            DestroyImmediate(this);
            return;
        }
        permissionRequester = GvrPermissionsRequester.Instance;
    }

    void Update()
    {
        if(goToNextState)
        {
            // Wait until the next frame so that clients can subscribe to the OnPermissionProcessed event with OnPermissionProcessed from Start
            goToNextState = false;
            LaunchNextState();
        }
    }

    public void RequestPermissions()
    {
        goToNextState = false;
        // Without a requester nothing is checked and OnPermissionsProcessed is not raised.
        if (permissionRequester == null)
        {
            hasPermissions = false;
            return;
        }
        Logger.Log("Permissions.RequestPermisions: Check if permission has been granted");
        if (!CheckPermissions() ){
            //Check which requested permissions need to show their rationale.
            Logger.Log("Permissions.RequestPermisions: Permission has not been previously granted");
            if (permissionRequester.ShouldShowRational(permissionNames[0])) {
                //Explain the need for the permissions
                Logger.Log("Show Rational for requested permissions");
            }
            //Request the permissions
            permissionRequester.RequestPermissions(permissionNames, (GvrPermissionsRequester.PermissionStatus[] permissionResults) =>
                {
                    permissionList = permissionResults;
                    // Starts true and is ANDed with each result, so one denial makes it false; an
                    // empty result array leaves it true.
                    hasPermissions = true;
                    foreach (GvrPermissionsRequester.PermissionStatus result in permissionList)
                    {
                        hasPermissions = hasPermissions && result.Granted;
                    }
                    // When any permission is denied the flag stays false and the event is not
                    // raised from this path.
                    if (hasPermissions)
                    {
                        goToNextState = true;
                    }

                });
        }
        else
        {
            // Everything is already granted, so the event is raised synchronously before this
            // method returns.
            LaunchNextState();
        }
    }

    public bool CheckPermissions()
    {
        // Uses the same AND pattern: results of [true, false] give false, and an empty array gives
        // true.
        hasPermissions = true;
        /// there can be more than one permission requested
        bool[] results = permissionRequester.HasPermissionsGranted(permissionNames);
        for(int ii = 0; ii < results.Length; ii++)
        {
            hasPermissions = hasPermissions && results[ii];
        }

        return hasPermissions;
    }


    private void LaunchNextState()
    {
        // Passes the current hasPermissions value to subscribers; with no subscribers nothing
        // happens.
        if(OnPermissionsProcessed != null)
        {
            OnPermissionsProcessed(hasPermissions);
        }
    }
}
