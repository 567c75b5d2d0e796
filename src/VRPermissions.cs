using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class enables requesting and checking permissions.  Currently this manages the
/// process of launching the permissions request UI on the proper thread, and recievinging
/// callbacks on the main thread.
/// </summary>
public class VRPermissions : MonoBehaviour
{
    /// <summary>
    /// These names are resolved through JNI, so they must match the Unity player class and the
    /// Activity members exactly.
    /// </summary>
    private const string PACKAGE_UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
    private const string METHOD_CURRENT_ACTIVITY = "currentActivity";
    private const string METHOD_GET_WINDOW = "getWindow";
    private const string METHOD_RUN_ON_UI_THREAD = "runOnUiThread";

    private static VRPermissions instance = null;
    public static AndroidJavaObject permissionsFragment = null;
    private PermissionsCallback permissionsCallback;
    /// <summary>
    /// Static so the nested PermissionsCallback, which holds no reference to this component, can
    /// reach the pending request. A new RequestPermission replaces the names and callback of any
    /// earlier one.
    /// </summary>
    private static Action<List<PermissionStatus>> permissionResultsCallback;
    private static string[] permissionNames;

    /// <summary>
    /// Gets Activity from UnityPlayer
    /// </summary>
    public static AndroidJavaObject GetActivity()
    {
        Logger.Log("VRPermissions:GetActivity()");

        // The using block disposes only the class wrapper. The returned activity object belongs to
        // the caller.
        using (var unityPlayer = new AndroidJavaClass(PACKAGE_UNITY_PLAYER))
        {
            return unityPlayer.GetStatic<AndroidJavaObject>(METHOD_CURRENT_ACTIVITY);
        }
    }

    /// <summary>
    /// Logs an error but still returns null when no instance has run Awake yet.
    /// </summary>
    public static VRPermissions Instance
    {
        get
        {
            if (instance == null)
            {
                Logger.LogErrorFormat("No VRPermissions instance found.  Ensure one exists in the scene, or call VRPermissions.Create() at startup to generate one.\n" +
                    "If one does exist but hasn't called Awake() yet, then this error is due to order-of-initialization.\n" +
                    "In that case, consider moving your first reference to VRPermissions.Instance to a later point in time.\n" +
                    "If exiting the scene, this indicates that the VRPermissions object has already been destroyed.");
            }
            return instance;
        }
    }

    /// <summary>
    /// Skips creation when any VRPermissions already exists in the scene, even one that has not run
    /// Awake.
    /// </summary>
    public static void Create()
    {
        if ((instance == null) && (FindObjectOfType<VRPermissions>() == null))
        {
            Logger.Log("Creating VRPermissions object", Logger.LogMessageType.Normal);
            GameObject gameObject = new GameObject("VRPermissions", typeof(VRPermissions));
        }
    }

    private void Awake()
    {
        if (instance == null) {
            instance = this;
        }

        // A duplicate returns before any Java call, so the shared fragment is fetched only once.
        if (instance != this)
        {
            Logger.LogErrorFormat("There must be only one VRPermissions object in a scene.");
            DestroyImmediate(this);
            return;
        }

        AndroidJavaClass permissionsFragmentClass = new AndroidJavaClass("com.brararel.lockedInNative.permissions.PermissionsFragment");
        Logger.Log("VRPermissions:Awake() get PermissionsFragment "+permissionsFragmentClass);
        // The fragment is static and shared. Every other member dereferences it without a null
        // check, so this Awake must have run first.
        permissionsFragment = permissionsFragmentClass.CallStatic<AndroidJavaObject>("getInstance", GetActivity());
        Debug.Log("VRPermissions:Awake() getInstance "+permissionsFragment);
        permissionsCallback = new PermissionsCallback();

    }

    void Start()
    {

    }

	void Update ()
    {
	}

    /// <summary>
    /// Returns whether or not the specified permission has been granted
    /// </summary>
    public bool PermissionGranted(string permission)
    {
        Logger.Log("VRPermissions.PermissionGranted()");
        return permissionsFragment.Call<bool>("permissionCheck", permission);
    }

    /// <summary>
    /// Returns whether or not the specified permissions have been granted
    /// </summary>
    public static int[] PermissionsGranted(string[] permissions)
    {
        Logger.Log("VRPermissions.PermissionsGranted()");
        // The Java side returns a wrapper whose "array" field holds one int per name. The callback
        // below pairs these with permissionNames by index.
        AndroidJavaObject returnData = permissionsFragment.Call<AndroidJavaObject>("checkPermissions", (object)permissions);
        AndroidJavaObject array = returnData.Get<AndroidJavaObject>("array");
        return AndroidJNIHelper.ConvertFromJNIArray<int[]>(array.GetRawObject());
    }

    /// <summary>
    /// Returns whether or not to prompt the user with a rationale for wanting this permission.
    /// </summary>
    public bool ShouldShowRational(string permission)
    {
        Logger.Log("VRPermissions.ShouldShowRational()");
        return permissionsFragment.Call<bool>("shouldShowRational", permission);
    }

    /// <summary>
    /// Asks for the given permission.  The callback will be called after the user accepts or
    /// denies this permission.
    /// </summary>
    public void RequestPermission(string[] permissionArray, Action<List<PermissionStatus>> callback)
    {
        // Stored before sending because the result arrives later through PermissionsCallback,
        // which reads these statics.
        permissionNames = permissionArray;
        permissionResultsCallback = callback;
        // The proxy is registered on every request, before the UI-thread call can produce a
        // result.
        permissionsFragment.Call("setCallback", permissionsCallback);

        // Both Android and Unity APIs must be manipulated on the main Android UI thread.
        // Here we declare and acquire a reference to the main unity activity.
        AndroidJavaObject activity = null;
        // If fetching the activity throws, the request is dropped and the stored callback is never
        // invoked.
        try
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(PACKAGE_UNITY_PLAYER))
            {
                activity = jc.GetStatic<AndroidJavaObject>(METHOD_CURRENT_ACTIVITY);
            }
        }
        catch (AndroidJavaException e)
        {
            Logger.LogErrorFormat("Exception while connecting to the Activity: " + e);
            return;
        }

        // In order to post our permission modal, we need the view hierarchy of the main
        // activity.  Here we request the window, which is the top of the view hierarchy.
        AndroidJavaObject window = activity.Call<AndroidJavaObject>(METHOD_GET_WINDOW);

        // Without a window, nothing is posted and the callback is never invoked.
        if (window == null)
        {
            Logger.LogErrorFormat("No window found on the current android activity");
            return;
        }
        // From here on, any manipulation of the views must be done on the Android UI thread.

        object[] permissionArrayObj = new object[1];
        // Wrapped in object[] so the string array reaches Java as one argument instead of being
        // spread across the params list.
        permissionArrayObj[0] = permissionArray;
        // Runs later on the Android UI thread, so this method returns before the request is shown.
        activity.Call(METHOD_RUN_ON_UI_THREAD, new AndroidJavaRunnable(() =>
        {
            permissionsFragment.Call("requestPermission", permissionArrayObj);
            Logger.Log("Calling requestPermission");
        } ));
    }

    /// <summary>
    /// This class receives the resulting callbacks from the requestPermission() call
    /// </summary>
    private class PermissionsCallback : AndroidJavaProxy
    {
        /// <summary>
        /// The string must name the Java callback interface exactly, with $ marking the nested
        /// type.
        /// </summary>
        internal PermissionsCallback() : base("com.brararel.lockedInNative.permissions.PermissionsFragment$PermissionsCallback")
        {
        }

        /// <summary>
        /// This is called after the user makes their selection, and returns the result.
        /// </summary>
        private void onRequestPermissionResult(bool allPermissionsGranted)
        {
            // The flag is only logged. The per-permission results are queried again below.
            if(allPermissionsGranted)
            {
                Logger.Log("PermissionsCallback:onRequestPermissionResult(): all permissions granted");
            }
            else
            {
                Logger.Log("PermissionsCallback:onRequestPermissionResult(): some permissions denied");
            }

            // Reads the current grant state for every stored name. The loop assumes one result per
            // name, in the same order.
            int[] grantResults = PermissionsGranted(permissionNames);

            int requestedPermissionsCount = grantResults.Length;

            var permissionStatuses = new List<PermissionStatus>();
            for(int ii = 0; ii < requestedPermissionsCount; ii++)
            {
                string permission = permissionNames[ii];
                int statusResult = grantResults[ii];
                Logger.Log("PermissionsCallback:onRequestPermissionResult: permission " + permission + " result = " + statusResult);
                permissionStatuses.Add(new PermissionStatus(permission, statusResult));
            }

            // Delivers to the callback stored by the most recent RequestPermission.
            permissionResultsCallback(permissionStatuses);
        }
    }

    /// <summary>
    /// Holds the raw Android grant code as an int. Callers interpret the value themselves.
    /// </summary>
    public class PermissionStatus
    {
        public string name;
        public int grantResult;

        public PermissionStatus(string permission, int result)
        {
            name = permission;
            grantResult = result;
        }
    }
}
