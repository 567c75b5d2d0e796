// Stand-in for the Photon and TeamSpeak servers' network (plain stand-in, in process): delivers what the in-process network stand-ins (Photon
// server, TeamSpeak server) send back to the game, on the engine's frame loop. A message posted
// during frame N (or between frames N and N+1) is delivered in the Update of frame N+1, like an
// answer from the network; what a delivery posts waits for the following frame. A hidden
// DontDestroyOnLoad object "NetworkStandIns" carries the pump; it is made when first needed.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class NetworkPump : MonoBehaviour
{
    private sealed class Item
    {
        internal int frame;
        internal string owner;
        internal Action action;
    }

    private static readonly List<Item> queue = new List<Item>();
    private static NetworkPump instance;

    internal static void Post(string owner, Action action)
    {
        queue.Add(new Item { frame = Time.frameCount, owner = owner, action = action });
        if (instance == null)
        {
            GameObject go = new GameObject("NetworkStandIns");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<NetworkPump>();
        }
    }

    internal static void Clear(string owner)
    {
        queue.RemoveAll(i => i.owner == owner);
    }

    private void Update()
    {
        int now = Time.frameCount;
        while (queue.Count > 0 && queue[0].frame < now)
        {
            Item item = queue[0];
            queue.RemoveAt(0);
            try
            {
                item.action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
