// Stand-in for the Google VR SDK Android permissions requester (plain stand-in of the device): it
// answers what the host set. Permissions in Granted are held; a request grants the asked ones when
// GrantOnRequest is true and denies them otherwise (a denied one then wants its rationale shown).
using System;
using System.Collections.Generic;

public class GvrPermissionsRequester
{
    public class PermissionStatus
    {
        public readonly bool Granted;

        internal PermissionStatus(bool granted)
        {
            Granted = granted;
        }
    }

    public static readonly GvrPermissionsRequester Instance = new GvrPermissionsRequester();

    /// <summary>Stand-in: the permissions the device holds.</summary>
    public readonly HashSet<string> Granted = new HashSet<string>();
    /// <summary>Stand-in: the user's answer to the next permission dialogs.</summary>
    public bool GrantOnRequest = true;
    private readonly HashSet<string> denied = new HashSet<string>();

    public bool[] HasPermissionsGranted(string[] permissionNames)
    {
        return Array.ConvertAll(permissionNames, p => Granted.Contains(p));
    }

    public bool ShouldShowRational(string permissionName)
    {
        return denied.Contains(permissionName) && !Granted.Contains(permissionName);
    }

    public void RequestPermissions(string[] permissionNames, Action<PermissionStatus[]> callback)
    {
        PermissionStatus[] results = new PermissionStatus[permissionNames.Length];
        for (int i = 0; i < permissionNames.Length; i++)
        {
            string name = permissionNames[i];
            if (GrantOnRequest)
            {
                Granted.Add(name);
            }
            else if (!Granted.Contains(name))
            {
                denied.Add(name);
            }
            results[i] = new PermissionStatus(Granted.Contains(name));
        }
        callback(results);
    }
}
