using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameState.LockedInStates;

/// <summary>
/// Lists the lobby's rooms that have a free place, one button per room (a copy of the template,
/// labelled with the room name); a room's button joins it, Back cancels the match finding.
/// </summary>
public class RoomListPanel : BasePanel
{
    public Button roomButtonTemplate;
    public Transform roomListContent;
    public Button backButton;

    private readonly List<GameObject> roomButtons = new List<GameObject>();

    private void Awake()
    {
        if (backButton != null)
        {
            backButton.onClick.AddListener(OnBackButtonClick);
        }
    }

    public override void Show()
    {
        base.Show();
        RefreshRoomList();
    }

    /// <summary>
    /// PUN callback: the lobby's room list changed.
    /// </summary>
    private void OnReceivedRoomListUpdate()
    {
        RefreshRoomList();
    }

    public void RefreshRoomList()
    {
        foreach (GameObject button in roomButtons)
        {
            Destroy(button);
        }
        roomButtons.Clear();

        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            if (room.playerCount >= NetworkManager.GetMaxPlayersPerRoom())
            {
                continue;
            }

            GameObject copy = Instantiate(roomButtonTemplate.gameObject);
            copy.transform.SetParent(roomListContent, false);
            copy.SetActive(true);
            copy.GetComponentInChildren<Text>().text = room.name;

            string roomName = room.name;
            copy.GetComponent<Button>().onClick.AddListener(() => OnRoomButtonClick(roomName));
            roomButtons.Add(copy);
        }
    }

    public void OnRoomButtonClick(string roomName)
    {
        MatchListState state = GameFlowManager.Instance.GetCurrentStateAs<MatchListState>();
        if (state != null)
        {
            state.JoinMatch(roomName);
        }
    }

    public void OnBackButtonClick()
    {
        MatchListState state = GameFlowManager.Instance.GetCurrentStateAs<MatchListState>();
        if (state != null)
        {
            state.CancelMatchFinding();
        }
    }
}
