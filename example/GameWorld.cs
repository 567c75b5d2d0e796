// Does Unity's part for the game and no more: the prefabs that the editor would hold (managers,
// player rig, UI panels), the scenes (start scene with Startup, minimal level scenes), and the
// start: the backend stand-in on 127.0.0.1, the start scene loaded, a few frames run.
using System;
using System.Collections.Generic;
using System.IO;
using GameState.LockedInStates;
using GVR.Entity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Boot runs StartBackend, RegisterPrefabs and RegisterScenes in that order, and RegisterPrefabs
/// reads Backend, so calling RegisterPrefabs by itself before any Boot leaves the BackendManager
/// prefab with a null base URL.
/// </summary>
public static class GameWorld
{
    /// <summary>Key shared by the backend stand-in and BackendManager.</summary>
    public const string ApiKey = "example-api-key";

    /// <summary>Reach of the controller's pointer; the focus sphere sits at this distance.</summary>
    public const float PointerDistance = 10f;

    /// <summary>Where the UI shows (the start scene's UIAnchor), in front of the player's head.</summary>
    public static readonly Vector3 UIAnchorPosition = new Vector3(0f, 1.6f, 2.5f);

    /// <summary>
    /// Set only by Boot, and null until then. StartBackend returns a new server without storing it
    /// here, so a server started that way is never seen by RegisterPrefabs.
    /// </summary>
    public static GameServicesServer Backend { get; private set; }

    /// <summary>
    /// Set at the very start of Boot, before any step runs, so a second call returns at once even
    /// if the first one threw partway through.
    /// </summary>
    private static bool booted;

    /// <summary>
    /// Fresh persistent data, the backend, prefabs and scenes, then the start scene and a few
    /// frames (Startup has run, the managers have started). Safe to call again: does nothing then.
    /// </summary>
    public static void Boot()
    {
        if (booted)
        {
            return;
        }
        booted = true;
        // Each boot gets its own folder under the temp directory. The "N" format gives 32 hex
        // digits without hyphens, so the name is a single path segment and nothing written by an
        // earlier run is found there.
        EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(EngineHost.PersistentDataPath);
        // Resources are read from a Resources folder beside the running assembly, not from the
        // fresh data folder.
        EngineHost.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
        // The Photon side is cleared before any scene object exists, so no room, queued delivery
        // or connection state from an earlier run reaches the new managers.
        PhotonServer.Reset();
        // This must come before RegisterPrefabs, which copies Backend.BaseUrl into the
        // BackendManager prefab when it builds it.
        Backend = StartBackend();
        RegisterPrefabs();
        RegisterScenes();
        // LoadScene builds the start scene through the builder registered for LIMBO_SCENE, so the
        // scenes, and the manager prefabs the created objects work with, are registered before
        // this line.
        SceneManager.LoadScene(Constants.LIMBO_SCENE);
        EngineHost.Frames(3);
    }

    public static GameServicesServer StartBackend()
    {
        // Each call creates a new server with the same ApiKey that BackendManager gets. The server
        // is started before it is returned, and the caller keeps it.
        GameServicesServer server = new GameServicesServer(ApiKey);
        server.Start();
        return server;
    }

    // ------------------------------------------------------------------ prefabs

    public static void RegisterPrefabs()
    {
        // Each Manager<T> call registers a prefab at Managers/<full type name> and returns the
        // component added to its root, so fields can be filled in on the prefab right here.
        Manager<SoundManager>();
        GameManager game = Manager<GameManager>();
        // The Timer goes on the GameManager prefab's own object and is linked through the timer
        // field.
        game.timer = game.gameObject.AddComponent<Timer>();
        Manager<DebugManager>();
        Manager<GameFlowManager>();

        NetworkManager network = Manager<NetworkManager>();
        TeamSpeakBackend voice = network.gameObject.AddComponent<TeamSpeakBackend>();
        // Voice chat is pointed at the local TeamSpeakServer: the loopback address, its Port cast
        // to int, and an empty password when TeamSpeakServer.Password is null.
        voice.serverAddress = "127.0.0.1";
        voice.serverPort = (int)TeamSpeakServer.Port;
        voice.serverPassword = TeamSpeakServer.Password ?? string.Empty;

        BackendManager backend = Manager<BackendManager>();
        backend.ApiKey = ApiKey;
        // When Boot has not run and Backend is still null, the base URL is null; the key is set
        // either way.
        backend.GameServicesBaseUrl = Backend != null ? Backend.BaseUrl : null;

        PlayerRig();
        UIManagerPrefab();

        // This panel is registered at the path WaitingForPlayerState names, outside
        // UIManager.GamePanels. Its two labels go into its fields, and the time label starts
        // empty.
        GameObject waiting = Asset(WaitingForPlayerState.PanelPrefabPath, "WaitingForPlayerPanel", true);
        WaitingForPlayerPanel wp = waiting.AddComponent<WaitingForPlayerPanel>();
        wp.lblwaitingForPlayerTitle = Label(waiting, "Title", "Waiting for player");
        wp.lblTimeLeft = Label(waiting, "TimeLeft", "");
    }

    /// <summary>The manager prefab that Singleton&lt;T&gt; loads from Managers/&lt;full type name&gt;.</summary>
    private static T Manager<T>() where T : MonoBehaviour
    {
        // typeof(T).ToString() gives the namespace-qualified name, so a type Ns.Foo is registered
        // at Managers/Ns.Foo, while the GameObject gets the short Name. rect is false, so the root
        // keeps a plain Transform.
        return Asset("Managers/" + typeof(T).ToString(), typeof(T).Name, false).AddComponent<T>();
    }

    /// <summary>
    /// The player rig: camera with the fade panel, focus sphere, and the hand controller (logic,
    /// view, laser, reticle, icons, timer display, voice gauges).
    /// </summary>
    private static void PlayerRig()
    {
        // The rig is registered at a fixed path rather than through Manager<T>, so its path does
        // not follow the type's full name.
        GameObject rig = Asset("Managers/LifelinePlayer", "LifelinePlayer", false);
        rig.AddComponent<LifelinePlayer>();
        // The outline material is built from a null Shader and only has a name.
        rig.AddComponent<OutlineFX>().outlineMaterial = new Material((Shader)null) { name = "Outline" };

        GameObject head = Child(rig, "Main Camera");
        // In Unity, Camera.main returns the camera whose object has the MainCamera tag, which is
        // this head object.
        head.tag = "MainCamera";
        // The head sits 1.6 up, the same height as UIAnchorPosition.y. With the rig at the origin,
        // the UI anchor is therefore 2.5 units straight ahead at eye level.
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        head.AddComponent<Camera>();
        GameObject fade = Child(head, "Fade", true);
        Image fadeImage = fade.AddComponent<Image>();
        // The fade Image starts disabled on the prefab, and UI_Fade holds this same Image through
        // fadeImage.
        fadeImage.enabled = false;
        fade.AddComponent<UI_Fade>().fadeImage = fadeImage;

        // Inside-out box around the head: the pointer hits it at its full reach.
        GameObject sphere = Child(rig, "FocusCollisionSphere");
        sphere.tag = "FocusCollisionSphere";
        // The shell is centred on the head, not on the rig origin. A scale of -2 × 10 = -20 on
        // each axis makes a unit box (half-size 0.5) reach 0.5 × 20 = 10 units from the head,
        // which is PointerDistance.
        sphere.transform.localPosition = head.transform.localPosition;
        sphere.transform.localScale = Vector3.one * (-2f * PointerDistance);
        sphere.AddComponent<MeshCollider>();

        GameObject controller = Child(rig, "Controller");
        controller.transform.localPosition = new Vector3(0.2f, 1.2f, 0.3f);
        ControllerView view = controller.AddComponent<ControllerView>();
        view.ControllerModel = Child(controller, "ControllerModel");
        GameObject laser = Child(controller, "Laser");
        laser.AddComponent<LineRenderer>();
        LaserRenderer laserRenderer = laser.AddComponent<LaserRenderer>();
        // The laser fades from opaque to alpha 0 along its length: white while idle, and the
        // target pair is green.
        laserRenderer.colorStart = Color.white;
        laserRenderer.colorEnd = new Color(1f, 1f, 1f, 0f);
        laserRenderer.targetColorStart = Color.green;
        laserRenderer.targetColorEnd = new Color(0f, 1f, 0f, 0f);
        view.laser = laserRenderer;
        view.reticle = Child(controller, "Reticle");
        view.LeftIcon = Child(controller, "LeftIcon");
        view.RightIcon = Child(controller, "RightIcon");
        view.CenterIcon = Child(controller, "CenterIcon");
        // The three button icons start hidden on the prefab.
        view.LeftIcon.SetActive(false);
        view.RightIcon.SetActive(false);
        view.CenterIcon.SetActive(false);
        // The game timer display starts at 0:00 and uses red for timerRunningOutColor.
        GameObject timer = Child(controller, "GameTimer", true);
        view.gameTimer = timer.AddComponent<TimerDisplay>();
        view.gameTimer.timerText = Label(timer, "Time", "0:00");
        view.gameTimer.timerRunningOutColor = Color.red;
        // Each gauge owns a child named Bar, and the local and remote gauges are built the same
        // way.
        view.localPlayerGauge = Child(controller, "LocalPlayerGauge");
        view.localPlayerBar = Child(view.localPlayerGauge, "Bar");
        view.remotePlayerGauge = Child(controller, "RemotePlayerGauge");
        view.remotePlayerBar = Child(view.remotePlayerGauge, "Bar");
        // ControllerLogic gets the same PointerDistance that sized the focus shell, so changing
        // the constant moves the pointer's reach and the shell together.
        controller.AddComponent<ControllerLogic>().PointerDistance = PointerDistance;
    }

    /// <summary>UIManager with its PanelHolder and one panel prefab per UIState that has a panel.</summary>
    private static void UIManagerPrefab()
    {
        GameObject root = Asset("Managers/UIManager", "UIManager", false);
        UIManager ui = root.AddComponent<UIManager>();
        // Child with rect true adds a RectTransform, which GetComponent returns here as the
        // PanelHolder.
        ui.PanelHolder = Child(root, "PanelHolder", true).GetComponent<RectTransform>();
        List<UIManager.UIElementDescription> panels = new List<UIManager.UIElementDescription>();
        // GamePanels holds the same list object that Panel<T> keeps adding to, so every panel
        // built below ends up in it.
        ui.GamePanels = panels;

        SplashPanel splash = Panel<SplashPanel>(panels, UIManager.UIState.Splash);
        splash.startButton = Btn(splash, "StartButton", "Start");

        MainMenuPanel menu = Panel<MainMenuPanel>(panels, UIManager.UIState.MainMenu);
        menu.storyCampaignButton = Btn(menu, "StoryCampaignButton", "Story campaign");
        menu.optionsButton = Btn(menu, "OptionsButton", "Options");
        menu.findMatchButton = Btn(menu, "FindMatchButton", "Find match");
        menu.hostMatchButton = Btn(menu, "HostMatchButton", "Host match");
        menu.matchListButton = Btn(menu, "MatchListButton", "Match list");

        OptionsPanel options = Panel<OptionsPanel>(panels, UIManager.UIState.Options);
        options.backButton = Btn(options, "BackButton", "Back");
        options.creditsButton = Btn(options, "CreditsButton", "Credits");

        PausePanel pause = Panel<PausePanel>(panels, UIManager.UIState.Pause);
        pause.continueButton = Btn(pause, "ContinueButton", "Continue");
        pause.quitButton = Btn(pause, "QuitButton", "Quit");

        // PopUpPanel serves two states, and the loop makes a separate prefab for each,
        // UI/Panels/PopUpPanel and UI/Panels/OtherPlayerLeftGame, each with its own empty Message
        // label.
        foreach (UIManager.UIState state in new[] { UIManager.UIState.PopUpPanel, UIManager.UIState.OtherPlayerLeftGame })
        {
            PopUpPanel popUp = Panel<PopUpPanel>(panels, state);
            popUp.messageText = Label(popUp.gameObject, "Message", "");
        }

        KarmaSystem karma = Panel<KarmaSystem>(panels, UIManager.UIState.KarmaFeedback);
        karma.playerNameText = Label(karma.gameObject, "PlayerName", "");
        karma.nextButton = Btn(karma, "NextButton", "Next");
        karma.banButton = Btn(karma, "BanButton", "Ban");

        RoomListPanel rooms = Panel<RoomListPanel>(panels, UIManager.UIState.MatchList);
        // Content's Transform is stored as the list parent. The room button template is
        // deactivated on the prefab after Btn has built it.
        rooms.roomListContent = Child(rooms.gameObject, "Content", true).transform;
        rooms.roomButtonTemplate = Btn(rooms, "RoomButtonTemplate", "Room");
        rooms.roomButtonTemplate.gameObject.SetActive(false);
        rooms.backButton = Btn(rooms, "BackButton", "Back");

        // The loading and game-over panels get a component but no children.
        Panel<LoadingPanel>(panels, UIManager.UIState.LoadingScene);
        Panel<GameOverPanel>(panels, UIManager.UIState.GameOver);

        VictoryPanel victory = Panel<VictoryPanel>(panels, UIManager.UIState.Success);
        victory.CurrentTime = Label(victory.gameObject, "CurrentTime", "");
        victory.BestTime = Label(victory.gameObject, "BestTime", "");

        RewardVideo video = Panel<RewardVideo>(panels, UIManager.UIState.Video);
        video.VPT_sphere = Child(video.gameObject, "VideoSphere").AddComponent<GvrVideoPlayerTexture>();
        video.VideoScreen = Child(video.gameObject, "VideoScreen");
        video.VPT_screen = Child(video.VideoScreen, "Screen").AddComponent<GvrVideoPlayerTexture>();

        EndQuestionsPanel questions = Panel<EndQuestionsPanel>(panels, UIManager.UIState.Questions);
        // The Question label and the Next button are not kept in fields. Next calls the panel's
        // OnButtonClick directly, and the statistics panel below is built the same way.
        Label(questions.gameObject, "Question", "");
        Btn(questions, "NextButton", "Next", questions.OnButtonClick);

        StatisticsPanel statistics = Panel<StatisticsPanel>(panels, UIManager.UIState.Statistics);
        Label(statistics.gameObject, "Statistic", "");
        Btn(statistics, "NextButton", "Next", statistics.OnButtonClick);

        CreditsPanel credits = Panel<CreditsPanel>(panels, UIManager.UIState.Credits);
        GameObject scroll = Child(credits.gameObject, "Scroll", true);
        credits.scrollRect = scroll.AddComponent<ScrollRect>();
        credits.contentPanel = Child(scroll, "Content", true).GetComponent<RectTransform>();
        // Content is 400 × 1200 and is the RectTransform the ScrollRect moves. The Names label
        // sits inside it, while Back sits on the panel itself.
        credits.contentPanel.sizeDelta = new Vector2(400f, 1200f);
        credits.scrollRect.content = credits.contentPanel;
        Label(credits.contentPanel.gameObject, "Names", "Credits");
        Btn(credits, "BackButton", "Back", credits.Cancel);

        CutscenesPanel cutscenes = Panel<CutscenesPanel>(panels, UIManager.UIState.Cutscenes);
        // Twelve handlers give Level1Button to Level12Button in order, with entry i calling
        // OnButton(i+1)Click. The story panel below repeats this.
        cutscenes.lvlButtons = LevelButtons(cutscenes, new UnityAction[]
        {
            cutscenes.OnButton1Click, cutscenes.OnButton2Click, cutscenes.OnButton3Click, cutscenes.OnButton4Click,
            cutscenes.OnButton5Click, cutscenes.OnButton6Click, cutscenes.OnButton7Click, cutscenes.OnButton8Click,
            cutscenes.OnButton9Click, cutscenes.OnButton10Click, cutscenes.OnButton11Click, cutscenes.OnButton12Click
        });
        Btn(cutscenes, "BackButton", "Back", cutscenes.OnBackButtonClick);

        StoryCampaignPanel story = Panel<StoryCampaignPanel>(panels, UIManager.UIState.StoryCampaign);
        story.lvlButtons = LevelButtons(story, new UnityAction[]
        {
            story.OnButton1Click, story.OnButton2Click, story.OnButton3Click, story.OnButton4Click,
            story.OnButton5Click, story.OnButton6Click, story.OnButton7Click, story.OnButton8Click,
            story.OnButton9Click, story.OnButton10Click, story.OnButton11Click, story.OnButton12Click
        });
        // There is one best-time entry per level button. Both of its labels are children of the
        // button, not of the panel, so they don't shift the panel's button layout in Btn.
        story.bestTimeTexts = new StoryCampaignPanel.BestTimeElement[story.lvlButtons.Length];
        for (int i = 0; i < story.bestTimeTexts.Length; i++)
        {
            GameObject level = story.lvlButtons[i].gameObject;
            story.bestTimeTexts[i] = new StoryCampaignPanel.BestTimeElement
            {
                caption = Label(level, "BestTimeCaption", "Best time"),
                timeLabel = Label(level, "BestTime", "")
            };
        }
        // Test and Unlock are kept in fields, while Cutscenes and Back only get listeners.
        story.testButton = Btn(story, "TestButton", "Test", story.OnTestButtonClick);
        story.unlockButton = Btn(story, "UnlockButton", "Unlock", story.OnUnlockButtonClick);
        Btn(story, "CutscenesButton", "Cutscenes", story.OnCutscenesButtonClick);
        Btn(story, "BackButton", "Back", story.OnBackToMainMenuButtonClick);

        HostingMatchPanel hosting = Panel<HostingMatchPanel>(panels, UIManager.UIState.HostingMatch);
        hosting.playerCountText = Label(hosting.gameObject, "PlayerCount", "");
        hosting.opponentNameText = Label(hosting.gameObject, "OpponentName", "");
        hosting.hostNameText = Label(hosting.gameObject, "HostName", "");
        hosting.iAmSpeakingImage = Child(hosting.gameObject, "IAmSpeaking", true).AddComponent<Image>();
        hosting.opponentSpeakingImage = Child(hosting.gameObject, "OpponentSpeaking", true).AddComponent<Image>();
        hosting.beginAButton = Btn(hosting, "BeginAButton", "Map A", hosting.OnBeginMapAButtonClick);
        hosting.beginBButton = Btn(hosting, "BeginBButton", "Map B", hosting.OnBeginMapBButtonClick);
        hosting.beginCButton = Btn(hosting, "BeginCButton", "Map C", hosting.OnBeginMapCButtonClick);
        hosting.beginDButton = Btn(hosting, "BeginDButton", "Map D", hosting.OnBeginMapDButtonClick);
        // The stored Text is the button's own Label child, found with GetComponentInChildren. All
        // three difficulty captions start as Easy.
        hosting.difficulty1Text = Btn(hosting, "Difficulty1Button", "Easy", hosting.OnDifficulty1Click).GetComponentInChildren<Text>();
        hosting.difficulty2Text = Btn(hosting, "Difficulty2Button", "Easy", hosting.OnDifficulty2Click).GetComponentInChildren<Text>();
        hosting.difficulty3Text = Btn(hosting, "Difficulty3Button", "Easy", hosting.OnDifficulty3Click).GetComponentInChildren<Text>();
        Btn(hosting, "CancelButton", "Cancel", hosting.OnCancelButtonClick);

        FindingMatchPanel finding = Panel<FindingMatchPanel>(panels, UIManager.UIState.FindingGame);
        finding.userNameText = Label(finding.gameObject, "UserName", "");
        Btn(finding, "CancelButton", "Cancel", finding.OnCancelButtonClick);

        JoinedMatchPanel joined = Panel<JoinedMatchPanel>(panels, UIManager.UIState.JoinedMatch);
        joined.joinedMatchText = Label(joined.gameObject, "JoinedMatch", "");
        joined.iAmSpeakingImage = Child(joined.gameObject, "IAmSpeaking", true).AddComponent<Image>();
        joined.opponentSpeakingImage = Child(joined.gameObject, "OpponentSpeaking", true).AddComponent<Image>();
        Btn(joined, "BackButton", "Back", joined.OnBackButtonClick);

        Panel<GamePanel>(panels, UIManager.UIState.Game);
        // The tutorial is a scene and FSMs in the editor; here its end is one button that does
        // what the tutorial's last step does: it calls GameFlowManager.TutorialFinished.
        BasePanel onboarding = Panel<BasePanel>(panels, UIManager.UIState.Onboarding);
        Btn(onboarding, "TutorialDoneButton", "Done", () => GameFlowManager.TutorialFinished(true));
        // SpawningUser gets a plain BasePanel with no children.
        Panel<BasePanel>(panels, UIManager.UIState.SpawningUser);
    }

    private static Button[] LevelButtons(BasePanel panel, UnityAction[] clicks)
    {
        // Buttons are made in the order of clicks: buttons[i] is captioned Level i+1 and calls
        // clicks[i]. An empty array gives no buttons.
        Button[] buttons = new Button[clicks.Length];
        for (int i = 0; i < clicks.Length; i++)
        {
            buttons[i] = Btn(panel, "Level" + (i + 1) + "Button", "Level " + (i + 1), clicks[i]);
        }
        return buttons;
    }

    private static T Panel<T>(List<UIManager.UIElementDescription> panels, UIManager.UIState state) where T : BasePanel
    {
        // Path and name come from the enum name: UIState.MainMenu gives the path
        // UI/Panels/MainMenu and an object named MainMenuPanel. The description is listed before
        // the panel component is added, and that component is returned for its fields.
        GameObject go = Asset("UI/Panels/" + state, state + "Panel", true);
        panels.Add(new UIManager.UIElementDescription { PanelType = state, PanelPrefab = go });
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A UI button as the game's panels have it: Button, a collider the pointer hits, and the
    /// InteractableObject/UIButtonProperty pair through which the controller presses it; laid out
    /// in a column on the panel. onClick gets the given method (a listener set in the editor).
    /// </summary>
    private static Button Btn(BasePanel panel, string name, string caption, UnityAction onClick = null)
    {
        // Child has just added this object, so row is its index among all the panel's children,
        // labels and other objects included.
        GameObject go = Child(panel.gameObject, name, true);
        int row = panel.transform.childCount - 1;
        // Rows go in columns of 8: y starts at 0.7 and drops 0.2 per row, and x starts at -0.75
        // and moves 0.5 per column. Child 0 sits at (-0.75, 0.7) and child 9 at (-0.25, 0.5).
        go.transform.localPosition = new Vector3((row / 8) * 0.5f - 0.75f, 0.7f - (row % 8) * 0.2f, 0f);
        go.AddComponent<BoxCollider>().size = new Vector3(0.45f, 0.15f, 0.05f);
        Button button = go.AddComponent<Button>();
        go.AddComponent<UIButtonProperty>();
        go.AddComponent<InteractableObject>();
        // The caption is a Text child named Label, which callers can reach with
        // GetComponentInChildren<Text>.
        Label(go, "Label", caption);
        // Without onClick no listener is added here. Panels such as MainMenuPanel add their own
        // listeners in Awake, using the button fields set above.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static Text Label(GameObject parent, string name, string text)
    {
        // Every label is a new child with a RectTransform and a Text whose text is set at once.
        Text label = Child(parent, name, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A prefab asset's root: nothing runs on it, Instantiate makes the live copy.</summary>
    private static GameObject Asset(string path, string name, bool rect)
    {
        // The object is registered first and only then filled in by the callers with components,
        // children and field values.
        GameObject go = new GameObject(name);
        EngineHost.RegisterPrefab(path, go);
        if (rect)
        {
            go.AddComponent<RectTransform>();
        }
        return go;
    }

    private static GameObject Child(GameObject parent, string name, bool rect = false)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child keeps its default local position, rotation and
        // scale, so it starts at the parent's origin.
        go.transform.SetParent(parent.transform, false);
        if (rect)
        {
            go.AddComponent<RectTransform>();
        }
        return go;
    }

    // ------------------------------------------------------------------ scenes

    public static void RegisterScenes()
    {
        // LIMBO_SCENE is the scene Boot loads, and each name is mapped to the builder that creates
        // that scene's objects.
        EngineHost.RegisterScene(Constants.LIMBO_SCENE, BuildStartScene);
        // The four level scenes and TEST_SCENE share one builder, so each has one PuzzleManager
        // and one spawn point.
        foreach (string level in new[] { Constants.ELECTRICAL_SCENE, Constants.OFFICE_SCENE, Constants.OPERATION_THEATRE_SCENE, Constants.HOTEL_LIBRARY_SCENE, Constants.TEST_SCENE })
        {
            EngineHost.RegisterScene(level, BuildLevelScene);
        }
    }

    /// <summary>The limbo: where the UI shows, the gramophone playing its music, a spawn point, Startup.</summary>
    private static void BuildStartScene()
    {
        new GameObject("UIAnchor").transform.position = UIAnchorPosition;
        new GameObject("Gramophone").transform.position = new Vector3(-1.5f, 0f, 1.5f);
        SpawnPoint("SpawnPoint");
        // Startup is created after the anchor, the gramophone and the spawn point.
        new GameObject("Startup").AddComponent<Startup>();
    }

    /// <summary>A level without puzzles: its PuzzleManager (transition sets, no puzzles) and a spawn point.</summary>
    private static void BuildLevelScene()
    {
        GameObject manager = new GameObject("PuzzleManager");
        PuzzleManager puzzles = manager.AddComponent<PuzzleManager>();
        // The three transition sets are empty children of the manager, one per difficulty.
        puzzles.transitionActionsEasy = Child(manager, "TransitionActionsEasy");
        puzzles.transitionActionsMedium = Child(manager, "TransitionActionsMedium");
        puzzles.transitionActionsHard = Child(manager, "TransitionActionsHard");
        SpawnPoint("SpawnPoint");
    }

    private static void SpawnPoint(string name)
    {
        GameObject point = new GameObject(name);
        Transform teleport = Child(point, "TeleportPosition").transform;
        GameObject footStep = Child(point, "FootStepIcon");
        NavigationPointProperty nav = point.AddComponent<NavigationPointProperty>();
        // The navigation id is the object's name, so every scene's spawn point has the id
        // SpawnPoint.
        nav.NavigationPointId = name;
        nav.isSpawnPoint = true;
        // The same point serves as both the normal and the tutorial spawn point.
        nav.isTutorialSpawnPoint = true;
        nav.teleportPosition = teleport;
        nav.footStepIcon = footStep;
        // Enum.GetValues lists every LevelStateTag value, so the point is supported in every level
        // state.
        nav.levelStateSupported.AddRange((LevelStateTag[])Enum.GetValues(typeof(LevelStateTag)));
    }
}
