// Stand-in for the Google VR SDK Android permissions requester (plain stand-in of the device): it
// answers what the host set. Permissions in Granted are held; a request grants the asked ones when
// GrantOnRequest is true and denies them otherwise (a denied one then wants its rationale shown).
using System;
using System.Collections.Generic;

public class GvrPermissionsRequester
{
    public class PermissionStatus
    {
        public string Name { get; }
        public bool Granted { get; }
        public PermissionStatus(string name, bool granted) { Name = name; Granted = granted; }
    }

    public static GvrPermissionsRequester Instance { get; } = new GvrPermissionsRequester();

    /// <summary>Stand-in: the permissions the device holds.</summary>
    public HashSet<string> Granted { get; } = new HashSet<string>();
    /// <summary>Stand-in: the user's answer to the next permission dialogs.</summary>
    public bool GrantOnRequest { get; set; } = true;
    readonly HashSet<string> denied = new HashSet<string>();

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
        var results = new PermissionStatus[permissionNames.Length];
        for (int i = 0; i < permissionNames.Length; i++)
        {
            string name = permissionNames[i];
            if (GrantOnRequest) Granted.Add(name);
            else if (!Granted.Contains(name)) denied.Add(name);
            results[i] = new PermissionStatus(name, Granted.Contains(name));
        }
        callback?.Invoke(results);
    }
}
