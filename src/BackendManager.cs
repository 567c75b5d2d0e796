using System.Collections.Generic;
using UnityEngine;
using TORNENOR.DataProviders;

/// <summary>
/// Game-services backend access: the base URL and API key every request uses, and the frame loop
/// that completes pending requests.
/// </summary>
public class BackendManager : Singleton<BackendManager>
{
    /// <summary>
    /// Sent as the x-api-key header.
    /// </summary>
    public string ApiKey;

    /// <summary>
    /// Scheme, host and port of the game services, without a trailing slash; request paths are
    /// appended to it.
    /// </summary>
    public string GameServicesBaseUrl;

    private List<IProvider> pendingRequests = new List<IProvider>();

    public bool IsConnectedToInternet
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public void RegisterRequest(IProvider request)
    {
        pendingRequests.Add(request);
    }

    /// <summary>
    /// Polls a copy of the list, since a finished request's handlers may register new ones.
    /// </summary>
    private void Update()
    {
        foreach (IProvider request in pendingRequests.ToArray())
        {
            if (request.CheckProgress())
            {
                pendingRequests.Remove(request);
                request.Dispose();
            }
        }
    }
}
