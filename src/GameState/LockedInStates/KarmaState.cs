/*
 * Shows the end-of-match feedback panel for the other player. Enter reads the partner's name and
 * id from the room's custom properties, cancels the match, and fills the panel. NextState returns
 * to the start scene with the main menu. BanUser sends a ban request for the stored partner id and
 * leaves at once; the reply later replaces the stored user.
 */
using UnityEngine;
using System.Collections;
using Lifeline.GameRequests;
using Lifeline.GameRequests.Models;
using ExitGames.Client.Photon;

namespace GameState.LockedInStates
{
    public class KarmaState : TORNENORState<GameFlowManager>
    {
        /// <summary>
        /// Either field stays null if its key is missing from the room properties.
        /// </summary>
        private string _playerName;
        private string _playerId;

        public KarmaState() : base()
        { }

        public override void Enter()
        {
            ExitGames.Client.Photon.Hashtable ht = PhotonNetwork.room.customProperties;

            // The room's master reads the partner keys and the other client reads the master keys,
            // so each side sees the other player. A missing key leaves the field null.
            if ((string)ht["MI"] == Preferences.PlayerID)
            {
                if (ht.ContainsKey("PN"))
                    _playerName = (string)ht["PN"];

                if (ht.ContainsKey("PI"))
                    _playerId = (string)ht["PI"];
            }
            else
            {
                if (ht.ContainsKey("MN"))
                    _playerName = (string)ht["MN"];

                if (ht.ContainsKey("MI"))
                    _playerId = (string)ht["MI"];
            }

            // The partner's data was copied into fields first, so the panel is filled from those
            // fields after the match is cancelled.
            Singleton<NetworkManager>.Instance.CancelMatch();

            KarmaSystem panel = Singleton<UIManager>.Instance.SwitchToState(UIManager.UIState.KarmaFeedback) as KarmaSystem;
            panel.SetPlayerData(_playerName, _playerId);
            Singleton<LifelinePlayer>.Instance.MoveToUI(panel.transform.position);
        }

        public void NextState()
        {
            GameFlowManager flow = MachineContainer as GameFlowManager;
            // The cast assumes this state belongs to GameFlowManager, which owns
            // ReturnToStartScene.
            flow.ReturnToStartScene(new MainMenuState());
        }

        public void BanUser()
        {
            // BanUserId comes from the id read in Enter, so it is null if the room had no matching
            // key.
            UpdateKarmaPoints update = new UpdateKarmaPoints();
            KarmaRequest request = new KarmaRequest()
                { 
                    Operation = KarmaOperation.BAN_USER,
                    SessionCount = 0, 
                    UserId = Preferences.MyUser.UserHash, 
                    BanUserId = _playerId 
                };

            update.OnComplete += KarmaPoints_OnComplete;
            update.Send(request);          
            // The state moves on without waiting for the request; KarmaPoints_OnComplete still
            // runs when the reply arrives.
            NextState();
        }

        private void KarmaPoints_OnComplete(LockedInUser user)
        {
            Logger.Log("User Data Retrieved: " + user, 
                Logger.LogMessageType.Normal);

            // The returned user replaces the stored one, keeping later requests on current data.
            Preferences.MyUser = user;
        }
    }
}
