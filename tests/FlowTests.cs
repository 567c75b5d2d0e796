/*
 * Drives GameFlowManager's states by pressing panels' buttons, advancing engine time through
 * EngineHost and scripting the other player through PhotonServer, then asserts on the flow state,
 * the UI state and saved preferences. Console output is captured for each test instance, so
 * NoExceptions can fail a test if any logged line holds "[Exception]". The helpers at the end
 * carry the shared paths. GoToMainMenu returns to a known start. JoinRandomMatchAsPartnerOf,
 * MasterStartsLevel and PlayersLoaded play the partner's side of a match. SavedProgress restores
 * level progress that a test changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using GameState.LockedInStates;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Videos;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using State = UIManager.UIState;

/// <summary>
/// The game flow of issue 5: menus, story and multiplayer sessions, their end screens, the timer,
/// videos and permissions, driven through GameFlowManager and the panels' buttons as the player
/// presses them. Each test starts from the main menu and leaves the world there.
/// </summary>
[Collection("World")]
public class FlowTests : IDisposable
{
    /// <summary>
    /// Holds Console.Out as it was at construction and puts it back in Dispose. xUnit makes a new
    /// instance for each test, so every test gets its own log.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    /// <summary>
    /// Everything written to the console during one test lands here, and NoExceptions scans it line
    /// by line.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public FlowTests()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    // ------------------------------------------------------------------ jobs

    [Fact]
    public void TutorialFinished_LeavesOnboardingForTheMainMenu_OnlyFromOnboarding()
    {
        GoToMainMenu();
        Press(Panel<MainMenuPanel>(State.MainMenu).optionsButton);
        // TutorialFinished(true) called from OptionsState must leave the state alone, so the call
        // acts only while onboarding.
        GameFlowManager.TutorialFinished(true);
        Assert.True(Flow.IsInState<OptionsState>());

        Preferences.SetHasFinishedTutorial(false);
        Flow.SwapToState(new LoadingState());
        EngineHost.RunSeconds(1.1f);
        Press(Panel<SplashPanel>(State.Splash).startButton);
        Assert.True(Flow.IsInState<OnboardingState>());
        Assert.Equal(State.Onboarding, UI.GetCurrentState());

        // false keeps onboarding and leaves the flag unset. Only true both stores the finished
        // flag and moves to the main menu.
        GameFlowManager.TutorialFinished(false);
        Assert.True(Flow.IsInState<OnboardingState>());
        Assert.False(Preferences.GetHasFinishedTutorial());
        GameFlowManager.TutorialFinished(true);
        Assert.True(Preferences.GetHasFinishedTutorial());
        Assert.True(Flow.IsInState<MainMenuState>());
        Assert.Equal(State.MainMenu, UI.GetCurrentState());
        NoExceptions();
    }

    [Fact]
    public void MainMenu_ToStoryCampaignCutscenesOptionsAndScrollingCredits_AndBack()
    {
        GoToMainMenu();
        MainMenuPanel menu = Panel<MainMenuPanel>(State.MainMenu);
        Press(menu.storyCampaignButton);
        Assert.True(Flow.IsInState<StoryCampaignState>());
        Assert.Equal(State.StoryCampaign, UI.GetCurrentState());
        StoryCampaignPanel story = Panel<StoryCampaignPanel>(State.StoryCampaign);
        Press(story, "CutscenesButton");
        Assert.True(Flow.IsInState<CutscenesState>());
        Assert.Equal(State.Cutscenes, UI.GetCurrentState());
        Press(Panel<CutscenesPanel>(State.Cutscenes), "BackButton");
        Assert.True(Flow.IsInState<StoryCampaignState>());
        Press(story, "BackButton");
        Assert.True(Flow.IsInState<MainMenuState>());

        Press(menu.optionsButton);
        Assert.Equal(State.Options, UI.GetCurrentState());
        OptionsPanel options = Panel<OptionsPanel>(State.Options);
        Press(options.creditsButton);
        Assert.True(Flow.IsInState<CreditsState>());
        CreditsPanel credits = Panel<CreditsPanel>(State.Credits);
        Assert.True(credits.gameObject.activeSelf);
        // The credits start scrolled down by the content's full height, so anchoredPosition.y
        // equals -height to two decimal places.
        float height = credits.contentPanel.rect.height;
        Assert.Equal(-height, credits.contentPanel.anchoredPosition.y, 2);
        EngineHost.RunSeconds(10f);
        // speed 0.01: a tenth of the height in ten seconds.
        Assert.Equal(-0.9f * height, credits.contentPanel.anchoredPosition.y, 0);
        // Another 100 s at that speed would carry y from -0.9·height to +0.1·height. Yet y must
        // end between -0.01·height and 0, so the scrolling stops at the top.
        EngineHost.RunSeconds(100f, 0.25f);
        Assert.InRange(credits.contentPanel.anchoredPosition.y, -0.01f * height, 0f);

        Press(credits, "BackButton");
        Assert.True(Flow.IsInState<OptionsState>());
        Press(options.backButton);
        Assert.True(Flow.IsInState<MainMenuState>());
        Assert.Equal(State.MainMenu, UI.GetCurrentState());
        NoExceptions();
    }

    [Fact]
    public void StoryCampaign_ShowsUnlockedLevelsAndBestTimes_LevelLoadsSpawnsAndQuitsThroughPause()
    {
        GoToMainMenu();
        // Levels 1 and 3 have their best times cleared here. Those times and the unlocked level
        // are restored when the using block ends, even if an assertion throws.
        using (new SavedProgress(1, 3))
        {
            // With LastLevelUnlocked at 2, buttons 0 to 2 are interactable and buttons 3 and 4 are
            // not.
            Preferences.LastLevelUnlocked = 2;
            Preferences.SetBestTimeForLevel(1, 125.7f);
            Preferences.SetBestTimeForLevel(3, 50f);
            Press(Panel<MainMenuPanel>(State.MainMenu).storyCampaignButton);
            StoryCampaignPanel story = Panel<StoryCampaignPanel>(State.StoryCampaign);

            Assert.Equal(new[] { true, true, true, false, false }, story.lvlButtons.Take(5).Select(b => b.interactable));
            // bestTimeTexts[i] belongs to level i. Index 1 shows 125.7 s as 02:05, with the
            // fraction dropped. Index 0 has no stored time and is hidden. Index 3 stays hidden
            // although level 3 has 50 s stored, matching its locked button.
            Assert.False(story.bestTimeTexts[0].timeLabel.enabled);
            Assert.True(story.bestTimeTexts[1].timeLabel.enabled);
            Assert.Equal("02:05", story.bestTimeTexts[1].timeLabel.text);
            Assert.False(story.bestTimeTexts[3].timeLabel.enabled);

            // Level 2 is the children's drawing map, story level index 1.
            Press(story.lvlButtons[1]);
            Assert.True(Flow.IsInState<SinglePlayerSessionState>());
            Assert.Equal(State.LoadingScene, UI.GetCurrentState());
            // Three frames are enough for the load to finish: the office scene is active, the
            // level index is level_1, the UI has moved from LoadingScene to Game, and
            // ChildrensDrawing is stored as the last played level.
            EngineHost.Frames(3);
            Assert.Equal(Constants.OFFICE_SCENE, SceneManager.GetActiveScene().name);
            Assert.Equal(LevelIndex.level_1, GameManager.Instance.currentLevelIndex);
            Assert.Equal(State.Game, UI.GetCurrentState());
            Assert.Equal((int)LevelSelection.ChildrensDrawing, Preferences.LastPlayedLevel);
            // The spawn point is marked occupied and the player stands exactly at its teleport
            // position, which shows that spawning ran during the load.
            NavigationPointProperty spawn = UnityEngine.Object.FindObjectOfType<NavigationPointProperty>();
            Assert.True(spawn.isOccupied);
            Assert.Equal(spawn.teleportPosition.position, LifelinePlayer.Instance.transform.position);

            // Solo pause holds the timer; quitting from the pause menu returns to the level select.
            EngineHost.RunSeconds(1f);
            PressAppButton();
            Assert.True(Flow.IsInState<PlayerPauseState>());
            Assert.Equal(State.Pause, UI.GetCurrentState());
            // The elapsed time read while paused must not change over 2 s. After continue, 1 s of
            // play must add more than 0.9 s, which leaves room for frame steps.
            double held = GameManager.Instance.timer.GetElapsedTime();
            EngineHost.RunSeconds(2f);
            Assert.Equal(held, GameManager.Instance.timer.GetElapsedTime());
            PausePanel pause = Panel<PausePanel>(State.Pause);
            Press(pause.continueButton);
            Assert.True(Flow.IsInState<SinglePlayerSessionState>());
            Assert.Equal(State.Game, UI.GetCurrentState());
            EngineHost.RunSeconds(1f);
            Assert.True(GameManager.Instance.timer.GetElapsedTime() > held + 0.9);

            PressAppButton();
            // Quitting passes through the limbo scene back to StoryCampaignState, not the main
            // menu, so the test leaves through the story panel's back button and then
            // GoToMainMenu.
            Press(pause.quitButton);
            EngineHost.Frames(3);
            Assert.Equal(Constants.LIMBO_SCENE, SceneManager.GetActiveScene().name);
            Assert.True(Flow.IsInState<StoryCampaignState>());
            Press(story, "BackButton");
        }
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void SoloSuccess_AfterEndGameTimer_VictoryStoresBestTimeUnlocks_ThenVideoQuestionStatistic()
    {
        GoToMainMenu();
        // Only level 1's progress is saved and restored. Its best time is set to 3 s, so the 5.5 s
        // run below is not a new best.
        using (new SavedProgress(1))
        {
            Preferences.LastLevelUnlocked = 1;
            Preferences.SetBestTimeForLevel(1, 3f);
            Press(Panel<MainMenuPanel>(State.MainMenu).storyCampaignButton);
            Press(Panel<StoryCampaignPanel>(State.StoryCampaign).lvlButtons[1]);
            EngineHost.Frames(3);
            // The 5.5 s played before the last puzzle is what the victory panel later shows as
            // 0:05, so the time spent after the puzzle is not added to it.
            EngineHost.RunSeconds(5.5f);

            // The level's last puzzle: the 120 s end-game countdown, which the pause does not count.
            UnityEngine.Object.FindObjectOfType<PuzzleManager>().OnPuzzleCompleted(null);
            // 100 s running, 30 s paused and 19 s more leave 1 s of the 120 s countdown, so the
            // session is still running. Another 1.2 s passes the end, which proves the 30 paused
            // seconds were not counted.
            EngineHost.RunSeconds(100f);
            PressAppButton();
            EngineHost.RunSeconds(30f);
            Press(Panel<PausePanel>(State.Pause).continueButton);
            EngineHost.RunSeconds(19f);
            Assert.True(Flow.IsInState<SinglePlayerSessionState>());
            EngineHost.RunSeconds(1.2f);

            Assert.True(Flow.IsInState<SuccessState>());
            Assert.Equal(State.Success, UI.GetCurrentState());
            VictoryPanel victory = Panel<VictoryPanel>(State.Success);
            // The stored best stays 3 s because 5.5 s is slower, while finishing level 1 still
            // raises LastLevelUnlocked from 1 to 2.
            Assert.Equal("0:05", victory.CurrentTime.text);
            Assert.Equal("0:03", victory.BestTime.text);
            Assert.Equal(3f, Preferences.GetBestTimeForLevel(1));
            Assert.Equal(2, Preferences.LastLevelUnlocked);

            // The video state starts 2.5 s after success and plays a story video on the sphere
            // player; 7.5 s later the questions for the same video follow.
            EngineHost.RunSeconds(2.5f);
            Assert.True(Flow.IsInState<VideoState>());
            RewardVideo video = Panel<RewardVideo>(State.Video);
            Assert.True(video.isStory);
            Assert.Equal("jar:file://" + Application.dataPath + "!/assets/Videos/MEM_Class_Bullies_Girl.mp4", video.VPT_sphere.videoURL);
            EngineHost.RunSeconds(7.5f);

            Assert.True(Flow.IsInState<QuestionsState>());
            EndQuestionsPanel questions = Panel<EndQuestionsPanel>(State.Questions);
            Assert.Equal("Story question 2", questions.GetComponentInChildren<Text>().text);
            Press(questions, "NextButton");
            Assert.True(Flow.IsInState<StatisticsState>());
            StatisticsPanel statistics = Panel<StatisticsPanel>(State.Statistics);
            Assert.Equal("Story statistic 2", statistics.GetComponentInChildren<Text>().text);
            Press(statistics, "NextButton");
            EngineHost.Frames(3);
            Assert.Equal(Constants.LIMBO_SCENE, SceneManager.GetActiveScene().name);
            Assert.True(Flow.IsInState<MainMenuState>());
        }
        NoExceptions();
    }

    /// <summary>
    /// LastFailureVideoPlayed steps through the failure videos and wraps: after 11 comes 12, and
    /// after 12 it goes back to 1. The stored value is the video just played, and it numbers that
    /// video's question and statistic.
    /// </summary>
    [Theory]
    [InlineData(11, "SONG_Bday_Harper.mp4", 12)]
    [InlineData(12, "AFF_How_Could_Avery.mp4", 1)]
    public void SoloFailure_OnTimeOut_GameOverThenNextFailureVideoInRotation_ThenQuestion(int lastPlayed, string video, int stored)
    {
        GoToMainMenu();
        PlayerPrefs.SetInt("LastFailureVideoPlayed", lastPlayed);
        Press(Panel<MainMenuPanel>(State.MainMenu).storyCampaignButton);
        Press(Panel<StoryCampaignPanel>(State.StoryCampaign).lvlButtons[0]);
        EngineHost.Frames(3);

        // The level's FSM fails the session when the timer broadcasts LevelFailed.
        PlayMakerFSM fsm = new GameObject("LevelFlow").AddComponent<PlayMakerFSM>();
        // A global LevelFailed transition leads from any state into Failed, whose FailSession
        // action calls FailGameSession. This is how the timer's LevelFailed broadcast reaches the
        // game flow here.
        fsm.Fsm.AddState("Playing");
        fsm.Fsm.AddState("Failed", new FailSession());
        fsm.Fsm.AddGlobalTransition("LevelFailed", "Failed");
        // SetTime(2.0) leaves two seconds. At 1.9 s the session is still running; 0.2 s later time
        // is out, the FSM is in Failed and the flow is in GameOverState.
        GameManager.Instance.timer.SetTime(2.0);
        EngineHost.RunSeconds(1.9f);
        Assert.True(Flow.IsInState<SinglePlayerSessionState>());
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("Failed", fsm.ActiveStateName);
        Assert.True(Flow.IsInState<GameOverState>());
        Assert.Equal(State.GameOver, UI.GetCurrentState());

        // The failure video plays on the sphere player (isStory false) 2.5 s after game over.
        // After 7.5 s more, the rotation counter is saved and the questions are showing.
        EngineHost.RunSeconds(2.5f);
        RewardVideo player = Panel<RewardVideo>(State.Video);
        Assert.False(player.isStory);
        Assert.EndsWith("/" + video, player.VPT_sphere.videoURL);
        EngineHost.RunSeconds(7.5f);
        Assert.Equal(stored, PlayerPrefs.GetInt("LastFailureVideoPlayed"));
        Assert.True(Flow.IsInState<QuestionsState>());
        EndQuestionsPanel questions = Panel<EndQuestionsPanel>(State.Questions);
        Assert.Equal("Failure question " + stored, questions.GetComponentInChildren<Text>().text);
        Press(questions, "NextButton");
        Assert.Equal("Failure statistic " + stored, Panel<StatisticsPanel>(State.Statistics).GetComponentInChildren<Text>().text);
        Press(Panel<StatisticsPanel>(State.Statistics), "NextButton");
        EngineHost.Frames(3);
        Assert.True(Flow.IsInState<MainMenuState>());
        NoExceptions();
    }

    [Fact]
    public void MultiplayerSetup_DisconnectShowsPopupThenMenu_CancelLeavesTheRoom()
    {
        GoToMainMenu();
        PhotonServer.Reset();
        // With the server unreachable, Find match ends within two frames in the disconnection
        // popup, which returns to the main menu after about two seconds.
        PhotonServer.Reachable = false;
        Press(Panel<MainMenuPanel>(State.MainMenu).findMatchButton);
        EngineHost.Frames(2);
        Assert.Equal(State.PopUpPanel, UI.GetCurrentState());
        Assert.Equal("The game was disconnected from the server", Panel<PopUpPanel>(State.PopUpPanel).messageText.text);
        EngineHost.RunSeconds(2.1f);
        Assert.True(Flow.IsInState<MainMenuState>());

        // After Reset the server is reachable again. One second is enough to be in a room, and the
        // cancel button must leave it and return to the main menu.
        PhotonServer.Reset();
        Press(Panel<MainMenuPanel>(State.MainMenu).findMatchButton);
        EngineHost.RunSeconds(1f);
        Assert.True(PhotonNetwork.inRoom);
        Press(Panel<FindingMatchPanel>(State.FindingGame), "CancelButton");
        EngineHost.Frames(2);
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(Flow.IsInState<MainMenuState>());
        NoExceptions();
    }

    [Fact]
    public void RandomMatch_EmptyLobby_HostsAndStartsAMapOtherThanTheLastPlayed_WhenPartnerJoins()
    {
        GoToMainMenu();
        PhotonServer.Reset();
        // The last played map is set here so the test can check that the host picks a different
        // one.
        Preferences.LastPlayedLevel = (int)LevelSelection.AdvertisingComplex;
        Press(Panel<MainMenuPanel>(State.MainMenu).findMatchButton);
        EngineHost.RunSeconds(1f);
        // An empty lobby makes this player master of a room named after its PlayerID, and the
        // finding panel colours the user name green.
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(Preferences.PlayerID, PhotonNetwork.room.name);
        Assert.Equal(Color.green, Panel<FindingMatchPanel>(State.FindingGame).userNameText.color);
        Assert.True(Flow.IsInState<FindingMatchState>());

        // Three frames after the partner joins, the multiplayer session has loaded the chosen
        // level's scene and stored that level's number under the room's Level property.
        // Convert.ToByte accepts either an int or a byte there.
        PhotonPlayer partner = PhotonServer.RemoteJoin("Partner");
        EngineHost.Frames(3);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        Assert.True(GameManager.Instance.IsMultiplayerSession);
        LevelSelection level = GameManager.Instance.lParams.selectedLevel;
        Assert.NotEqual(LevelSelection.AdvertisingComplex, level);
        Assert.Equal(level.LevelEnumToString(), SceneManager.GetActiveScene().name);
        Assert.Equal((byte)level, Convert.ToByte(PhotonServer.RoomProperties(PhotonNetwork.room.name)["Level"]));
        Assert.Equal(State.SpawningUser, UI.GetCurrentState());

        // Once both sides have loaded, the room carries a TI property.
        PlayersLoaded(partner);
        Assert.True(PhotonServer.RoomProperties(PhotonNetwork.room.name).ContainsKey("TI"));
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void HostedMatch_CountsPlayers_BeginMapStartsTheSessionOnBothSides()
    {
        GoToMainMenu();
        PhotonServer.Reset();
        Press(Panel<MainMenuPanel>(State.MainMenu).hostMatchButton);
        EngineHost.RunSeconds(1f);
        HostingMatchPanel hosting = Panel<HostingMatchPanel>(State.HostingMatch);
        Assert.True(Flow.IsInState<HostMatchState>());
        // Alone in the room, the count reads 1 / 2 and Begin stays disabled. A join enables it,
        // and a leave disables it again.
        Assert.Equal("1 / 2", hosting.playerCountText.text);
        Assert.False(hosting.beginCButton.interactable);

        PhotonPlayer partner = PhotonServer.RemoteJoin("Partner");
        EngineHost.Frames(2);
        Assert.Equal("2 / 2", hosting.playerCountText.text);
        Assert.True(hosting.beginCButton.interactable);
        Assert.Equal("Playing against:Partner", hosting.opponentNameText.text);
        // Each press changes the label text; three presses on the first difficulty end at Easy,
        // and one press on the second gives Medium.
        Press(hosting, "Difficulty1Button");
        Press(hosting, "Difficulty1Button");
        Press(hosting, "Difficulty1Button");
        Assert.Equal("Easy", hosting.difficulty1Text.text);
        Press(hosting, "Difficulty2Button");
        Assert.Equal("Medium", hosting.difficulty2Text.text);

        PhotonServer.RemoteLeave(partner);
        EngineHost.Frames(2);
        Assert.Equal("1 / 2", hosting.playerCountText.text);
        Assert.False(hosting.beginCButton.interactable);
        partner = PhotonServer.RemoteJoin("Partner");
        EngineHost.Frames(2);

        // Begin loads the operation theatre scene and stores PoliceState as the room's Level. The
        // loaded-level event goes to exactly one receiver, the partner.
        Press(hosting.beginCButton);
        EngineHost.Frames(3);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        Assert.Equal(Constants.OPERATION_THEATRE_SCENE, SceneManager.GetActiveScene().name);
        Hashtable room = PhotonServer.RoomProperties(PhotonNetwork.room.name);
        Assert.Equal((byte)LevelSelection.PoliceState, Convert.ToByte(room["Level"]));
        Assert.Equal(partner.ID, PhotonServer.SentEvents.Last(e => e.Code == GameManager.PlayerLoadedLevelEvent).ReceiverIds.Single());
        PlayersLoaded(partner);
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void MatchList_ListsOpenRooms_JoinerFollowsTheMastersLevel()
    {
        GoToMainMenu();
        PhotonServer.Reset();
        // After Third joins, FullRoom holds two players, and only PartnerRoom must appear in the
        // list.
        PhotonPlayer partner = PhotonServer.AddRemoteRoom("PartnerRoom", 2, new Hashtable { { "MN", "Partner" } }, "Partner");
        PhotonServer.AddRemoteRoom("FullRoom", 2, null, "Other");
        PhotonServer.RemoteJoin("Third", "FullRoom");
        Press(Panel<MainMenuPanel>(State.MainMenu).matchListButton);
        EngineHost.RunSeconds(1f);
        RoomListPanel list = Panel<RoomListPanel>(State.MatchList);
        Button[] rooms = list.roomListContent.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "PartnerRoom" }, rooms.Select(b => b.GetComponentInChildren<Text>().text));

        Press(rooms[0]);
        EngineHost.Frames(2);
        Assert.Equal(State.JoinedMatch, UI.GetCurrentState());
        Assert.Equal("Joined PartnerRoom", Panel<JoinedMatchPanel>(State.JoinedMatch).joinedMatchText.text);
        // Joining writes this user's name into the room's PN property. The joiner then waits for
        // the master to start the level.
        Assert.Equal(Preferences.MyUser.UserName, PhotonServer.RoomProperties("PartnerRoom")["PN"]);

        MasterStartsLevel(partner, LevelSelection.HotelLibrary);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        Assert.Equal(Constants.HOTEL_LIBRARY_SCENE, SceneManager.GetActiveScene().name);
        PlayersLoaded(partner);
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void MultiplayerPause_MutesTheMicUntilContinue()
    {
        JoinRandomMatchAsPartnerOf("Partner", "partner-id");
        // The backend is read once. That same object must report voice off while paused and on
        // again after continue.
        ISoundBackend voice = SoundManager.Instance.CurrentSoundBackend;
        PressAppButton();
        Assert.True(Flow.IsInState<MultiplayerPauseState>());
        Assert.Equal(State.Pause, UI.GetCurrentState());
        Assert.False(voice.VoiceEnabled);
        Press(Panel<PausePanel>(State.Pause).continueButton);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        Assert.Equal(State.Game, UI.GetCurrentState());
        Assert.True(voice.VoiceEnabled);
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void ApplicationPause_InMultiplayer_OverlaysAndTellsThePartner_OnlyThere()
    {
        GoToMainMenu();
        // Pausing the application at the main menu changes nothing. In a session it enters
        // ApplicationPauseState and sends PlayerPausedEvent with this player's name and true, then
        // false on resume.
        EngineHost.ApplicationPause(true);
        EngineHost.ApplicationPause(false);
        Assert.True(Flow.IsInState<MainMenuState>());

        JoinRandomMatchAsPartnerOf("Partner", "partner-id");
        EngineHost.ApplicationPause(true);
        Assert.True(Flow.IsInState<ApplicationPauseState>());
        PhotonServer.SentEvent paused = PhotonServer.SentEvents.Last();
        Assert.Equal(GameManager.PlayerPausedEvent, paused.Code);
        Assert.Equal(new object[] { PhotonNetwork.player.name, true }, (object[])paused.Content);
        EngineHost.ApplicationPause(false);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        Assert.Equal(false, ((object[])PhotonServer.SentEvents.Last().Content)[1]);
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void PartnerPaused_WaitsThenCountdownQuits_ToFeedbackWithoutBan()
    {
        // The partner's room gets no MI id here, and the feedback screen below keeps ban disabled.
        // PartnerLeft passes an id and finds ban enabled.
        PhotonPlayer partner = JoinRandomMatchAsPartnerOf("Partner", null);
        PhotonServer.RemoteRaiseEvent(partner, GameManager.PlayerPausedEvent, new object[] { "Partner", true });
        EngineHost.Frame();
        Assert.True(Flow.IsInState<WaitingForPlayerState>());
        WaitingForPlayerPanel waiting = UI.PanelHolder.GetComponentInChildren<WaitingForPlayerPanel>();
        Assert.Equal("Waiting for Partner", waiting.lblwaitingForPlayerTitle.text);
        PhotonServer.RemoteRaiseEvent(partner, GameManager.PlayerPausedEvent, new object[] { "Partner", false });
        EngineHost.Frames(2);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        // The panel reference compares equal to null once the partner resumes, which shows that
        // the waiting panel was removed.
        Assert.True(waiting == null);

        PhotonServer.RemoteRaiseEvent(partner, GameManager.PlayerPausedEvent, new object[] { "Partner", true });
        // Running to one second before ConnectionTimeOut leaves 1 on the countdown. Another 2.1 s
        // passes the limit: the flow goes to GameOverState and this player sends PlayerLeftEvent.
        EngineHost.RunSeconds(ConnectionManager<NetworkManager>.ConnectionTimeOut - 1f);
        waiting = UI.PanelHolder.GetComponentInChildren<WaitingForPlayerPanel>();
        Assert.Equal("1", waiting.lblTimeLeft.text);
        EngineHost.RunSeconds(2.1f);
        Assert.True(Flow.IsInState<GameOverState>());
        Assert.Equal(GameManager.PlayerLeftEvent, PhotonServer.SentEvents.Last().Code);
        // KarmaState follows 2.5 s after game over, and by then the room has been left.
        EngineHost.RunSeconds(2.5f);
        Assert.True(Flow.IsInState<KarmaState>());
        Assert.False(PhotonNetwork.inRoom);
        KarmaSystem karma = Panel<KarmaSystem>(State.KarmaFeedback);
        Assert.Equal("Partner", karma.playerNameText.text);
        Assert.False(karma.banButton.interactable);
        Press(karma.nextButton);
        EngineHost.Frames(3);
        Assert.True(Flow.IsInState<MainMenuState>());
        NoExceptions();
    }

    [Fact]
    public void PartnerLeft_StopsTheSession_FeedbackBansThePartnerAtTheBackend()
    {
        PhotonPlayer partner = JoinRandomMatchAsPartnerOf("Leaver", "leaver-id");
        // The partner announces leaving with its name, then drops from the room. The popup names
        // it, and the timer stays frozen over the next 3 s.
        PhotonServer.RemoteRaiseEvent(partner, GameManager.PlayerLeftEvent, "Leaver");
        EngineHost.Frame();
        PhotonServer.RemoteLeave(partner);
        Assert.True(Flow.IsInState<OtherPlayerLeftState>());
        Assert.Equal(State.OtherPlayerLeftGame, UI.GetCurrentState());
        Assert.Equal("Leaver left the game", Panel<PopUpPanel>(State.OtherPlayerLeftGame).messageText.text);
        double stopped = GameManager.Instance.timer.GetElapsedTime();
        EngineHost.RunSeconds(3f);
        EngineHost.Frame();
        Assert.Equal(stopped, GameManager.Instance.timer.GetElapsedTime());

        Assert.True(Flow.IsInState<KarmaState>());
        Assert.False(PhotonNetwork.inRoom);
        KarmaSystem karma = Panel<KarmaSystem>(State.KarmaFeedback);
        Assert.Equal("Leaver", karma.playerNameText.text);
        Assert.True(karma.banButton.interactable);
        Press(karma.banButton);
        // The ban goes to the backend, so the test waits on wall-clock time until this user's ban
        // list holds leaver-id. Then Item3 of the backend's record for leaver-id must contain this
        // player's ID.
        RunUntil(() => Preferences.MyUser.BannedUserList != null && Preferences.MyUser.BannedUserList.Contains("leaver-id"));
        Assert.Contains(Preferences.PlayerID, GameWorld.Backend.GetUser("leaver-id").Item3);
        EngineHost.Frames(3);
        Assert.True(Flow.IsInState<MainMenuState>());
        NoExceptions();
    }

    [Fact]
    public void PopUp_ShowsTheMessage_ThenRestoresThePanelAndCallsBack_NoInternetBlocksFindMatch()
    {
        GoToMainMenu();
        int calls = 0;
        // ShowPopUp keeps the flow state and swaps only the UI. The callback has not run at 1.4 s
        // and has run once at 1.6 s, past the 1.5 s duration, with the main menu panel back.
        Flow.ShowPopUp("Hello", 1.5f, () => calls++);
        Assert.True(Flow.IsInState<MainMenuState>());
        Assert.Equal(State.PopUpPanel, UI.GetCurrentState());
        Assert.Equal("Hello", Panel<PopUpPanel>(State.PopUpPanel).messageText.text);
        EngineHost.RunSeconds(1.4f);
        Assert.Equal(0, calls);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal(1, calls);
        Assert.Equal(State.MainMenu, UI.GetCurrentState());

        // Without internet, Find match shows a popup and the flow stays in the main menu.
        // Reachability is restored in finally, so a failed assertion cannot leave later tests
        // offline.
        EngineHost.InternetReachability = NetworkReachability.NotReachable;
        try
        {
            Press(Panel<MainMenuPanel>(State.MainMenu).findMatchButton);
            Assert.True(Flow.IsInState<MainMenuState>());
            Assert.Equal(State.PopUpPanel, UI.GetCurrentState());
        }
        finally
        {
            EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(State.MainMenu, UI.GetCurrentState());
        NoExceptions();
    }

    [Fact]
    public void Timer_CountsDown_AddsTimeWhilePaused_DisplayShowsMinutesSecondsAndWarningColour()
    {
        GoToMainMenu();
        Press(Panel<MainMenuPanel>(State.MainMenu).storyCampaignButton);
        Press(Panel<StoryCampaignPanel>(State.StoryCampaign).lvlButtons[0]);
        EngineHost.Frames(3);
        Timer timer = GameManager.Instance.timer;
        TimerDisplay display = ControllerLogic.Instance.GetTimerDisplay();
        Color normal = display.timerText.color;
        // 2.5 s played leaves 597.5 s of the countdown, shown as 9:57 with the fraction dropped.
        EngineHost.RunSeconds(2.5f);
        Assert.Equal(597.5, timer.GetRemainingTime(), 1);
        Assert.Equal("9:57", display.timerText.text);

        // 10 s added in exponential steps 1+2+3+4, one step each quarter second, the count held.
        timer.AddTime(10f, true, 4f, false);
        // After 0.6 s, steps of 1, 2 and 3 have taken timeToCountdown from 600 to 606 while
        // elapsed holds at 2.5. By 1.1 s the fourth step makes 610, and a further second shows the
        // count running again.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(2.5, timer.GetElapsedTime(), 1);
        Assert.Equal(606.0, timer.timeToCountdown);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(610.0, timer.timeToCountdown);
        EngineHost.RunSeconds(1f);
        Assert.True(timer.GetElapsedTime() > 3.4);

        // SetTime(12.5) shows 0:12 in the normal colour. 1.6 s later 10.9 s remain, shown as 0:10,
        // and the text is red, so the warning starts between those two readings. Only r, g and b
        // are checked, not alpha.
        timer.SetTime(12.5);
        EngineHost.Frame();
        Assert.Equal("0:12", display.timerText.text);
        Assert.Equal(normal, display.timerText.color);
        EngineHost.RunSeconds(1.6f);
        Assert.Equal("0:10", display.timerText.text);
        Color warning = display.timerText.color;
        Assert.Equal(new[] { 1f, 0f, 0f }, new[] { warning.r, warning.g, warning.b });

        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void RewardVideo_PlaysTheCutsceneToItsEnd_ThenVideoStateReturnsToTheCutscenes()
    {
        GoToMainMenu();
        using (new SavedProgress())
        {
            // With LastLevelUnlocked at 12, every cutscene button is enabled; button 11 belongs to
            // level 12.
            Preferences.LastLevelUnlocked = 12;
            Press(Panel<MainMenuPanel>(State.MainMenu).storyCampaignButton);
            Press(Panel<StoryCampaignPanel>(State.StoryCampaign), "CutscenesButton");
            CutscenesPanel cutscenes = Panel<CutscenesPanel>(State.Cutscenes);
            Assert.All(cutscenes.lvlButtons, b => Assert.True(b.interactable));

            // Level 12's story is the 2D ending on the screen player.
            Press(cutscenes.lvlButtons[11]);
            Assert.True(Flow.IsInState<VideoState>());
            RewardVideo video = Panel<RewardVideo>(State.Video);
            Assert.True(video.VideoScreen.activeSelf);
            GvrVideoPlayerTexture player = video.VPT_screen;
            Assert.EndsWith("/End_Game_Video.mp4", player.videoURL);
            // The screen player is Ready at once and has a positive position after 2.1 s. It is
            // destroyed by 5.3 s, and 2 s later the flow is back in CutscenesState.
            Assert.Equal(GvrVideoPlayerTexture.VideoPlayerState.Ready, player.PlayerState);
            EngineHost.RunSeconds(2.1f);
            Assert.True(player.CurrentPosition > 0);
            EngineHost.RunSeconds(3.2f);
            Assert.True(player == null);
            EngineHost.RunSeconds(2f);
            Assert.True(Flow.IsInState<CutscenesState>());
            Assert.Equal(State.Cutscenes, UI.GetCurrentState());

            // Reopening the panel refreshes the same cutscenes reference. With a value of 2, only
            // indexes 0 and 1 are enabled, while the story panel enabled index 2 as well at that
            // value.
            Preferences.LastLevelUnlocked = 2;
            Press(cutscenes, "BackButton");
            Press(Panel<StoryCampaignPanel>(State.StoryCampaign), "CutscenesButton");
            Assert.Equal(new[] { true, true, false }, cutscenes.lvlButtons.Take(3).Select(b => b.interactable));
            // Button 0's video plays on the sphere, so the flat screen stays inactive, and after
            // 7.5 s the flow returns to the cutscenes.
            Press(cutscenes.lvlButtons[0]);
            Assert.False(video.VideoScreen.activeSelf);
            Assert.EndsWith("/MEM_Crib_Mom_Dad.mp4", video.VPT_sphere.videoURL);
            EngineHost.RunSeconds(7.5f);
            Assert.True(Flow.IsInState<CutscenesState>());
        }
        GoToMainMenu();
        NoExceptions();
    }

    [Fact]
    public void VideoManager_SortsTheCatalogueByOrder()
    {
        GoToMainMenu();
        string saved = EngineHost.ResourcesRoot;
        // A unique temporary folder holds a config whose entries are written out of order, so the
        // load has to sort them by Order.
        string root = Path.Combine(Path.GetTempPath(), "flow-videos-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Config"));
        File.WriteAllText(Path.Combine(root, "Config", "LockedInVideos.config.xml"),
            "<VideoArray><SuccessVideos>" + Video(3, "s3") + Video(1, "s1") + Video(2, "s2") + "</SuccessVideos>" +
            "<FailureVideos>" + Video(2, "f2") + Video(1, "f1") + "</FailureVideos></VideoArray>");
        try
        {
            EngineHost.ResourcesRoot = root;
            // The static list is cleared before the load, so the assertions see only the entries
            // read from the given root.
            VideoManager.Success_videos.Clear();
            VideoManager.RetrieveVideoData();
            // Index 1 picks f2 among the failures (f1, f2) and s2 among the successes. Index 2's
            // question is Q3;F3, the entry with order 3.
            Assert.Equal(new[] { "s1", "s2", "s3" }, VideoManager.Success_videos.Select(v => v.VideoHash));
            Assert.Equal("f2", VideoManager.GetVideoData(false, 1).VideoHash);
            Assert.Equal("s2", VideoManager.GetVideoData(true, 1).VideoHash);
            Assert.Equal("Q3;F3", VideoManager.GetVideoData(true, 2).Question);
        }
        finally
        {
            // The finally block reloads from the saved resources root and deletes the folder. The
            // catalogue is then back to 12 success videos, with 101 as the first failure.
            EngineHost.ResourcesRoot = saved;
            VideoManager.Success_videos.Clear();
            VideoManager.RetrieveVideoData();
            Directory.Delete(root, true);
        }
        Assert.Equal(12, VideoManager.GetNumberOfVideos(true));
        Assert.Equal("101", VideoManager.GetVideoData(false, 0).VideoHash);
    }

    [Theory]
    [InlineData("English(US)", true, 4, "Story question 5", "Story statistic 5")]
    [InlineData("French(Canada)", false, 2, "Failure question 3 (FR)", "Failure statistic 3 (FR)")]
    public void QuestionsAndStatistics_ShowTheVideosTextInTheChosenLanguage(string language, bool story, int index, string question, string statistic)
    {
        GoToMainMenu();
        string saved = Preferences.Language;
        try
        {
            Preferences.Language = language;
            // QuestionsState takes the story flag and a video index. Story index 4 gives texts
            // numbered 5, and failure index 2 gives 3, in the French variant for French(Canada).
            Flow.SwapToState(new QuestionsState(story, index));
            EndQuestionsPanel questions = Panel<EndQuestionsPanel>(State.Questions);
            Assert.Equal(question, questions.GetComponentInChildren<Text>().text);
            Press(questions, "NextButton");
            StatisticsPanel statistics = Panel<StatisticsPanel>(State.Statistics);
            Assert.Equal(statistic, statistics.GetComponentInChildren<Text>().text);
            Press(statistics, "NextButton");
            EngineHost.Frames(3);
            Assert.True(Flow.IsInState<MainMenuState>());
        }
        finally
        {
            Preferences.Language = saved;
        }
        NoExceptions();
    }

    /// <summary>
    /// A permission already held is answered during RequestPermissions, before any frame. A granted
    /// request is answered after one frame. A refusal gives no answer within three frames and
    /// leaves HasPermissions and the answer false.
    /// </summary>
    [Theory]
    [InlineData(true, true, 0, true)]
    [InlineData(false, true, 1, true)]
    [InlineData(false, false, -1, false)]
    public void MicrophonePermission_AnswersOnPermissionsProcessed(bool held, bool userGrants, int framesUntilAnswer, bool granted)
    {
        GoToMainMenu();
        GvrPermissionsRequester device = GvrPermissionsRequester.Instance;
        device.Granted.Clear();
        if (held)
        {
            device.Granted.Add("android.permission.RECORD_AUDIO");
        }
        device.GrantOnRequest = userGrants;
        Permissions.Create();
        Permissions permissions = UnityEngine.Object.FindObjectOfType<Permissions>();
        int answers = 0;
        bool answer = false;
        Action<bool> listener = result => { answers++; answer = result; };
        permissions.OnPermissionsProcessed += listener;
        try
        {
            permissions.RequestPermissions();
            int frames = 0;
            // The loop stops at the first answer or after three frames, so frames counts how many
            // frames the answer took.
            while (answers == 0 && frames < 3)
            {
                EngineHost.Frame();
                frames++;
            }
            Assert.Equal(framesUntilAnswer, answers == 0 ? -1 : frames);
            Assert.Equal(granted, permissions.HasPermissions);
            Assert.Equal(granted, answer);
        }
        finally
        {
            permissions.OnPermissionsProcessed -= listener;
            // The device is left granting requests and holding RECORD_AUDIO, so later tests find
            // the microphone permitted.
            device.GrantOnRequest = true;
            device.Granted.Add("android.permission.RECORD_AUDIO");
        }
        NoExceptions();
    }

    [Fact]
    public void UIManager_CreatesOnePanelPerState_HidesTheOldOne_BackReturnsOneStep()
    {
        GoToMainMenu();
        BasePanel menu = UI.GetPanelForState(State.MainMenu);
        BasePanel options = UI.SwitchToState(State.Options);
        // SwitchToState returns the same panel that GetPanelForState gives, parented under
        // PanelHolder, and deactivates the old one.
        Assert.Same(options, UI.GetPanelForState(State.Options));
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(options.gameObject.activeSelf);
        Assert.Same(options.transform.parent, UI.PanelHolder);

        // Back returns to the previous state, and a second Back returns to Options, so it swaps
        // between the last two states. Options still has a single panel instance.
        UI.Back();
        Assert.Equal(State.MainMenu, UI.GetCurrentState());
        Assert.True(menu.gameObject.activeSelf);
        UI.Back();
        Assert.Equal(State.Options, UI.GetCurrentState());
        Assert.Single(UI.PanelHolder.GetComponentsInChildren<OptionsPanel>(true));

        // A state without a panel still becomes current.
        Assert.Null(UI.SwitchToState(State.Privacy));
        Assert.Equal(State.Privacy, UI.GetCurrentState());
        Assert.False(options.gameObject.activeSelf);
        UI.SwitchToState(State.MainMenu);
        NoExceptions();
    }

    // ------------------------------------------------------------------ helpers

    private static GameFlowManager Flow { get { return GameFlowManager.Instance; } }

    private static UIManager UI { get { return UIManager.Instance; } }

    /// <summary>
    /// A panel of another type throws InvalidCastException, and a null panel gives null.
    /// </summary>
    private static T Panel<T>(State state) where T : BasePanel
    {
        return (T)UI.GetPanelForState(state);
    }

    private static void Press(Button button)
    {
        button.onClick.Invoke();
    }

    private static void Press(BasePanel panel, string buttonName)
    {
        // transform.Find looks up the name among the panel's children. A missing child gives null,
        // and then GetComponent throws NullReferenceException.
        Press(panel.transform.Find(buttonName).GetComponent<Button>());
    }

    /// <summary>The controller's app button, read by GameFlowManager on the next frame.</summary>
    private static void PressAppButton()
    {
        GvrController.AppButtonDown = true;
        EngineHost.Frame();
    }

    private void NoExceptions()
    {
        // Assert.Empty lists the offending lines when it fails, so the log shows which exceptions
        // were written.
        Assert.Empty(log.ToString().Split('\n').Where(line => line.Contains("[Exception]")));
    }

    /// <summary>Frames until the backend's answer has arrived (real HTTP), at most ten seconds.</summary>
    private static void RunUntil(Func<bool> done)
    {
        // Each pass runs one frame and sleeps 5 ms, so frames keep coming while the wall clock
        // runs. The last check fails the test if the deadline came first.
        DateTime deadline = DateTime.UtcNow.AddSeconds(10);
        while (!done() && DateTime.UtcNow < deadline)
        {
            EngineHost.Frame();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>From wherever the world is: through the splash and tutorial at launch, else back to the start scene.</summary>
    internal static void GoToMainMenu()
    {
        // Each branch can lead into the next. After the splash's start the flow may be in
        // onboarding, which is closed with the flag stored so TutorialFinished moves to the main
        // menu.
        if (Flow.IsInState<LoadingState>())
        {
            EngineHost.RunSeconds(1.1f);
            Press(Panel<SplashPanel>(State.Splash).startButton);
        }
        if (Flow.IsInState<OnboardingState>())
        {
            Preferences.SetHasFinishedTutorial(true);
            GameFlowManager.TutorialFinished(true);
        }
        // Even in MainMenuState, a joined room or a scene other than limbo triggers the reset. The
        // timer is stopped, the match cancelled and the flow returned to the start scene; 0.5 s
        // then lets the load finish.
        if (!Flow.IsInState<MainMenuState>() || PhotonNetwork.inRoom || SceneManager.GetActiveScene().name != Constants.LIMBO_SCENE)
        {
            GameManager.Instance.timer.StopTimer();
            if (PhotonNetwork.inRoom)
            {
                NetworkManager.Instance.CancelMatch();
            }
            Flow.ReturnToStartScene(new MainMenuState());
        }
        EngineHost.RunSeconds(0.5f);
        Assert.True(Flow.IsInState<MainMenuState>());
        Assert.Equal(State.MainMenu, UI.GetCurrentState());
    }

    /// <summary>
    /// A partner hosts a room (its name and id in the room as the master's), this player finds it
    /// through Find match, the partner starts the children's drawing map and both load.
    /// </summary>
    private static PhotonPlayer JoinRandomMatchAsPartnerOf(string name, string id)
    {
        GoToMainMenu();
        PhotonServer.Reset();
        // MN holds the partner's name and MLL holds AdvertisingComplex. MI, the partner's id, is
        // added only when one is given, which lets PartnerPaused run with none.
        Hashtable props = new Hashtable { { "MN", name }, { "MLL", (int)LevelSelection.AdvertisingComplex } };
        if (id != null)
        {
            props["MI"] = id;
        }
        PhotonPlayer partner = PhotonServer.AddRemoteRoom(name + "Room", 2, props, name);
        Press(Panel<MainMenuPanel>(State.MainMenu).findMatchButton);
        EngineHost.RunSeconds(1f);
        // With a joinable room present, Find match joins it instead of hosting. One second later
        // the flow is in MultiplayerSessionState before any level starts.
        Assert.Equal(name + "Room", PhotonNetwork.room.name);
        Assert.True(Flow.IsInState<MultiplayerSessionState>());
        MasterStartsLevel(partner, LevelSelection.ChildrensDrawing);
        PlayersLoaded(partner);
        return partner;
    }

    /// <summary>
    /// The master's GameManager.StartGameSession and voice connection, seen from this side: the level
    /// and the voice server in the room.
    /// </summary>
    private static void MasterStartsLevel(PhotonPlayer master, LevelSelection level)
    {
        // The voice server is written in its own property update. The level parameters follow with
        // the game-begun flag and the level_0 index, and three frames then load the level's scene.
        PhotonServer.RemoteSetRoomProperties(master, new Hashtable { { "VSA", "127.0.0.1" } });
        Hashtable start = new LevelParams(level, master.ID).getHashTable();
        start[Constants.GAMEBEGUN_PROPERTY] = "1";
        start[GameManager.LEVEL_INDEX_PROPERTY] = (int)LevelIndex.level_0;
        PhotonServer.RemoteSetRoomProperties(master, start);
        EngineHost.Frames(3);
        Assert.Equal(level.LevelEnumToString(), SceneManager.GetActiveScene().name);
        Assert.Equal(State.SpawningUser, UI.GetCurrentState());
    }

    /// <summary>The partner's level loaded too (event 199): the session starts at the shared time.</summary>
    private static void PlayersLoaded(PhotonPlayer partner)
    {
        // The partner's loaded event comes first. A non-master also needs the partner to set the
        // shared start time to the current network time. After that the elapsed time must be under
        // half a second.
        PhotonServer.RemoteRaiseEvent(partner, GameManager.PlayerLoadedLevelEvent, null);
        EngineHost.Frames(2);
        if (!PhotonNetwork.isMasterClient)
        {
            PhotonServer.RemoteSetRoomProperties(partner, new Hashtable { { Constants.TIME_PROPERTY, PhotonNetwork.time } });
        }
        EngineHost.Frames(2);
        Assert.Equal(State.Game, UI.GetCurrentState());
        Assert.True(GameManager.Instance.IsMultiplayerSession);
        Assert.InRange(GameManager.Instance.timer.GetElapsedTime(), 0.0, 0.5);
    }

    private static string Video(int order, string hash)
    {
        // Order 3 gives the question Q3;F3, which lets the tests tell the entries apart after
        // sorting.
        return "<LockedInVideo><Order>" + order + "</Order><VideoHash>" + hash + "</VideoHash><Question>Q" + order +
            ";F" + order + "</Question><Statistic>S</Statistic></LockedInVideo>";
    }

    /// <summary>The level's FSM action on LevelFailed.</summary>
    private sealed class FailSession : FsmStateAction
    {
        /// <summary>
        /// Finish marks the action done right after the session is failed.
        /// </summary>
        public override void OnEnter()
        {
            GameManager.Instance.FailGameSession();
            Finish();
        }
    }

    /// <summary>Puts the unlocked level and the given levels' best times back as they were.</summary>
    private sealed class SavedProgress : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the unlocked level is captured
        /// before the test changes it.
        /// </summary>
        private readonly int unlocked = Preferences.LastLevelUnlocked;
        private readonly int[] levels;
        private readonly float?[] times;

        /// <summary>
        /// With no levels given, as in the cutscene test, only LastLevelUnlocked is restored.
        /// </summary>
        public SavedProgress(params int[] levels)
        {
            this.levels = levels;
            // Each best time is kept as a nullable value, null where none was stored, and its
            // BestTime_ key is then deleted, so the test starts with no time.
            times = levels.Select(Preferences.GetBestTimeForLevel).ToArray();
            foreach (int level in levels)
            {
                PlayerPrefs.DeleteKey("BestTime_" + level);
            }
        }

        public void Dispose()
        {
            Preferences.LastLevelUnlocked = unlocked;
            for (int i = 0; i < levels.Length; i++)
            {
                // Deleting the key first means a level that had no time ends with none, whatever
                // the test stored. Levels that had a time get it written back.
                PlayerPrefs.DeleteKey("BestTime_" + levels[i]);
                if (times[i].HasValue)
                {
                    Preferences.SetBestTimeForLevel(levels[i], times[i].Value);
                }
            }
        }
    }
}
