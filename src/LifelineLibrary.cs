using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The game's small helpers: shuffles, enum lists, names of puzzles and levels, vector angles and
/// room properties.
/// </summary>
public static class LifelineLibrary
{
    /// <summary>
    /// Fisher–Yates shuffle in place, drawing from UnityEngine.Random so that both players get the
    /// same order from the shared seed.
    /// </summary>
    public static void ShuffleArray<T>(IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// Every value of the enum, in declaration order.
    /// </summary>
    public static List<T> GetEnumList<T>()
    {
        return new List<T>((T[])Enum.GetValues(typeof(T)));
    }

    /// <summary>
    /// Name of the puzzle's GameObject and Resources prefab; empty for None and Count.
    /// </summary>
    public static string PuzzleEnumToString(this Puzzles puzzle)
    {
        switch (puzzle)
        {
            case Puzzles.Keypad: return Constants.PUZZLEKEYPAD;
            case Puzzles.Balance: return Constants.PUZZLEBALANCE;
            case Puzzles.LightSwitches: return Constants.PUZZLELIGHTS;
            case Puzzles.Boiler: return Constants.PUZZLEBOILER;
            case Puzzles.FlowPanels: return Constants.PUZZLEFLOWPANELS;
            case Puzzles.SlidingBlocks: return Constants.PUZZLESLIDINGBLOCKS;
            case Puzzles.InstructionRelay: return Constants.INSTRUCTIONRELAY;
            case Puzzles.Jigsaw: return Constants.PUZZLEJIGSAW;
            case Puzzles.UsernamePassword: return Constants.PUZZLESUSERNAMEPASSWORD;
            case Puzzles.XRay: return Constants.PUZZLEXRAY;
            case Puzzles.ChestCrests: return Constants.PUZZLECHESTCRESTS;
            case Puzzles.OfficeXmas: return Constants.PUZZLEOFFICEXMAS;
        }
        return string.Empty;
    }

    /// <summary>
    /// Scene name of the map.
    /// </summary>
    public static string LevelEnumToString(this LevelSelection level)
    {
        switch (level)
        {
            case LevelSelection.AdvertisingComplex: return Constants.ELECTRICAL_SCENE;
            case LevelSelection.ChildrensDrawing: return Constants.OFFICE_SCENE;
            case LevelSelection.OperationTheater: return Constants.OPERATION_THEATRE_SCENE;
            case LevelSelection.HotelLibrary: return Constants.HOTEL_LIBRARY_SCENE;
            case LevelSelection.Sandbox: return Constants.TEST_SCENE;
        }
        return string.Empty;
    }

    /// <summary>
    /// Signed angle in degrees from v1 to v2 about n, in -180..180.
    /// </summary>
    public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// True while a two-player session runs.
    /// </summary>
    public static bool IsMultiplayerSession()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        return gameManager != null && gameManager.IsMultiplayerSession;
    }

    /// <summary>
    /// Sets one custom property of the current Photon room; outside a room it only logs.
    /// </summary>
    public static void UpdateRoomProperty(string key, object value)
    {
        if (PhotonNetwork.room == null)
        {
            Logger.Log("LifelineLibrary: not in a room, property not set: " + key, Logger.LogMessageType.Error);
            return;
        }
        Hashtable property = new Hashtable();
        property[key] = value;
        PhotonNetwork.room.SetCustomProperties(property);
    }
}
