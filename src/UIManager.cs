/*
 * Shows one UI panel at a time, keyed by UIState. Awake turns the inspector list GamePanels into a
 * map from state to prefab, and GetPanelForState instantiates a state's prefab under PanelHolder
 * the first time it is requested and caches its BasePanel. SwitchToState hides the current panel,
 * remembers its state for Back and shows the new one; Start places the whole manager at the
 * UIAnchor object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LifelineGame;

public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Starts as Splash, the enum's zero value, so the first SwitchToState hides the Splash panel
    /// if one is defined.
    /// </summary>
    private UIState currentState;
    private UIState previousState;

    //This section is for handling the panel display generically
    [Serializable]
    public class UIElementDescription
    {
        public UIState PanelType;
        public GameObject PanelPrefab;
    };

    public RectTransform PanelHolder;
    public List<UIElementDescription> GamePanels;

    private Dictionary<UIState, UIRuntimePanel> PanelObjects { get; set; }

    private void Awake()
    {
        // Count, the last enum member, gives the number of states and is used as the initial
        // capacity.
        PanelObjects = new Dictionary<UIState, UIRuntimePanel>((int)UIState.Count);

        foreach (var element in GamePanels)
        {
            // Entries without a prefab are skipped, so their state has no panel and
            // GetPanelForState returns null.
            if (element.PanelPrefab == null) continue;
            if (PanelObjects.ContainsKey(element.PanelType))
            {
                Logger.LogErrorFormat("[UIManager::Awake] Duplicated panel definition found, last definition will be used for: " + element.PanelType);
                // For duplicates the later prefab replaces the earlier one; no instance exists yet
                // during Awake.
                PanelObjects[element.PanelType].PanelModel = element.PanelPrefab;
                continue;
            }
            
            PanelObjects.Add(element.PanelType, new UIRuntimePanel()
                {
                    PanelModel = element.PanelPrefab,
                    PanelInstance = null,
                }
            );
        }
    }
    
    
    void Start()
    {
        //position panel holder under UIAnchor
        UpdatePositionToAnchor();
    }


    //use this to get the enum for current state
    public UIManager.UIState GetCurrentState()
    {
        return currentState;
    }

    public void Back()
    {
        // previousState is overwritten by each switch, so repeated Back calls alternate: MainMenu
        // to Options, Back to MainMenu, Back again to Options.
        SwitchToState(previousState);
    }

    public void GoToLoadingScene(string levelName, Action callback)
    {
        // The LoadingScene panel is shown first, then its scene load runs as a coroutine hosted on
        // this manager.
        LoadingPanel loadingPanel = SwitchToState(UIManager.UIState.LoadingScene) as LoadingPanel;
        StartCoroutine(loadingPanel.LoadSceneInBackground(levelName, callback));
    }

    public BasePanel SwitchToState(UIState newState)
    {
        Logger.Log("UIManager: CurrentState:" + currentState + " - NewState: " + newState, Logger.LogMessageType.Normal);
        //Get current panel and hide it
        BasePanel currentPanel = GetPanelForState(currentState);
        if (currentPanel != null)
        {
            currentPanel.Hide();
            // Hide runs before the object is deactivated, and on the new panel the object is
            // activated before Show.
            currentPanel.gameObject.SetActive(false);
        }
        else
        {
            Logger.Log("UIManager: No UI Panel found", Logger.LogMessageType.Normal);
        }

        //keep previous state for back button navigation.
        previousState = currentState;

        //set current to new state & display the corresponding panel
        currentState = newState;
        BasePanel newPanel = GetPanelForState(newState);
        if (newPanel != null)
        {
            newPanel.gameObject.SetActive(true);
            newPanel.Show();

            return newPanel;
        }

        Logger.Log("UIManager: No UI Panel found", Logger.LogMessageType.Normal);
        return null;
    }

    private class UIRuntimePanel
    {
        public GameObject PanelModel;
        public BasePanel PanelInstance;
    }
    
    public BasePanel GetPanelForState(UIState state)
    {
        if (PanelObjects.ContainsKey(state))
        {
            var panel = PanelObjects[state];
            if (panel.PanelInstance != null) return panel.PanelInstance;

            // Lazy creation: the prefab is instantiated only on first request.
            var newModel = Instantiate(panel.PanelModel);
            // Copies the prefab's name so the instance does not carry Unity's (Clone) suffix.
            newModel.name = panel.PanelModel.name;
            // false keeps the prefab's local layout relative to PanelHolder instead of its world
            // position.
            newModel.transform.SetParent(PanelHolder, false);
            // Created inactive; SwitchToState activates it when it becomes the current panel.
            newModel.SetActive(false);
            BasePanel newBasePanel = newModel.GetComponent<BasePanel>();
            // Only a prefab with a BasePanel is cached; otherwise null is returned and a later
            // call instantiates the prefab again.
            if (newBasePanel != null)
            {
                panel.PanelInstance = newBasePanel;
                return newBasePanel;
            }
        }
        return null;
    }

    public enum UIState
    {
        Splash,
        MainMenu,
        MatchList,
        HostingMatch,
        FindingGame,
        JoinedMatch,
        LoadingScene,
        Game,
        Pause,
        Questions,
        GameOver,
        Onboarding,
        Video,
        SpawningUser,
        KarmaFeedback,
        OtherPlayerLeftGame,
        StoryCampaign,
        Cutscenes,
        Success,
        Statistics,
        Options,
        Privacy,
        Credits,
        PopUpPanel,
        GooglePlayLogin,
        AskForPermissions,
        
        Count // has to be last <-
    }

    public void UpdatePositionToAnchor()
    {
        // Moves the whole UI to the UIAnchor object's position and rotation; without one it is
        // placed at (0, 100, 0) with no rotation.
        GameObject go = GameObject.Find("UIAnchor");
        if (go)
        {
            //update position
            gameObject.transform.position = go.transform.position;
            gameObject.transform.rotation = go.transform.rotation;
        }
        else
        {
            gameObject.transform.position = new Vector3(0f, 100.0f, 0f);
            gameObject.transform.rotation = Quaternion.identity;
        }
    }
}
