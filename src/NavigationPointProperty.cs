/*
 * Represents a point the player can teleport to by pointing at it and pressing the remote.
 * Selecting it does four things in order: it raises the static OnMove event, moves the
 * LifelinePlayer to teleportPosition, activates this point and its neighbours, and broadcasts
 * OnNavigationPointReached with the point's id to PlayMaker. EnableNP and DisableNP control which
 * points are visible. When a pManager is assigned, a point only shows during the stages listed in
 * levelStateSupported. Neighbours are shown with their footstep icon, while the point itself hides
 * its own icon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GVR.Util;
using HutongGames.PlayMaker;

public class NavigationPointProperty : GVR.Entity.InteractableProperty {

    public delegate void OnMoveDelegate();
    /// <summary>
    /// The event is static, so subscribers hear a move to any point, and it fires before the player
    /// is relocated.
    /// </summary>
    public static event OnMoveDelegate OnMove;

    public string NavigationPointId = string.Empty;
    public bool isOccupied;

	public List<NavigationPointProperty> adjacentNavigationPoints = new List<NavigationPointProperty>();
    public List<LevelStateTag> levelStateSupported = new List<LevelStateTag>();

    protected PuzzleManager PManager;
    public bool isTutorialSpawnPoint;
    public bool isSpawnPoint;
    public float delayActivation;

    [HideInInspector]
    public PuzzleManager pManager
    { get { return PManager; } set { PManager = value; } }

    public Transform teleportPosition;
	public GameObject footStepIcon;
    public GameObject rotatorIndicator;

    private bool isPlayingLoop;

    public override bool OnRemotePressDown()
    {
        base.OnRemotePressDown();
        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_NAVIGATION_POINT_SELECT, this.gameObject);
        MoveToNavigationPoint(false);
        return true;
    }
    public override bool OnRemotePointEnter()
    {
        base.OnRemotePointEnter();
        // The flag stops repeated enter callbacks from starting a second highlight loop; exit
        // clears it and stops the loop.
        if (!isPlayingLoop)
        {
            AkSoundEngine.PostEvent(AK.EVENTS.PLAY_GEN_NAVPOINT_HIGHLIGHT_LOOP, this.gameObject);
            isPlayingLoop = true;
        }
        return true;
    }
    public override bool OnRemotePointExit()
    {
        base.OnRemotePointExit();
        isPlayingLoop = false;
        AkSoundEngine.PostEvent(AK.EVENTS.STOP_GEN_NAVPOINT_HIGHLIGHT_LOOP, this.gameObject);
        return true;
    }


    public void EnableNP(bool enableAdjacents)
    {
        if (rotatorIndicator)
        {
            rotatorIndicator.SetActive(false);
        }
        if (pManager)
        {
            // Stage filtering applies only when a pManager is assigned; without one the point is
            // shown in every stage.
            if (levelStateSupported.Contains(Singleton<GameManager>.Instance.currentLevelStage))
            {
                this.gameObject.SetActive(true);
                footStepIcon.SetActive(false);
                if (enableAdjacents)
                {
                    EnableAdjacentNP(false);
                }
            }
            else
            {
                // Hides this point and clears isOccupied but leaves the neighbours as they are.
                DisableNP(false);
            }
        }
        else
        {
            this.gameObject.SetActive(true);
            footStepIcon.SetActive(false);
            if (enableAdjacents)
            {
                EnableAdjacentNP(false);
            }
        }
    }

    public void DisableNP(bool disableAdjacents)
    {
        isOccupied = false;
        if (disableAdjacents)
        {
            DisableAdjacentNP();
        }
        this.gameObject.SetActive(false);
    }

    public void EnableAdjacentNP(bool useDelayActivation)
    {
        foreach (NavigationPointProperty nav in adjacentNavigationPoints)
        {
            if (nav != null)
            {
                if (pManager)
                {
                    if (useDelayActivation)
                    {
                        // Each neighbour waits for its own delayActivation, not this point's.
                        StaticCoroutine.DoCoroutine(Delayed(nav));
                    }
                    else
                    {
                        // EnableNP(false) on a neighbour does not enable that neighbour's
                        // neighbours, so activation spreads exactly one hop.
                        nav.EnableNP(false);
                        nav.footStepIcon.SetActive(true);
                    }
                }
                else
                {
                    nav.EnableNP(false);
                    nav.footStepIcon.SetActive(true);
                }
            }
        }
    }

    private IEnumerator Delayed(NavigationPointProperty navPoint)
    {
        yield return new WaitForSeconds(navPoint.delayActivation);
        navPoint.EnableNP(false);
        navPoint.footStepIcon.SetActive(true);
    }

    public void DisableAdjacentNP()
    {
        foreach(NavigationPointProperty nav in adjacentNavigationPoints)
        {
            if(nav != null)
            {
                nav.DisableNP(false);
            }
        }
    }

    public void MoveToNavigationPoint(bool isSpawningLifeline, bool immediately = false)
    {
        /// trigger move event
        if (OnMove != null)
        {
            OnMove();
        }

        // The player is moved to the teleportPosition transform, not to this object's own
        // position.
        Singleton<LifelinePlayer>.Instance.NavPointUpdate(this, true, teleportPosition.position,immediately);
        EnableNP(true);
        // Set after EnableNP because EnableNP may call DisableNP, which clears the flag when the
        // current stage is unsupported.
        isOccupied = true;
        // Facing is applied only on spawn points when the caller passes isSpawningLifeline;
        // otherwise the player keeps its heading.
        if (isSpawnPoint || isTutorialSpawnPoint)
        {
            if (isSpawningLifeline)
            {
                Singleton<LifelinePlayer>.Instance.Direct(teleportPosition.eulerAngles.y);
            }
        }

        // EventData has to be set before the broadcast so PlayMaker states receiving
        // OnNavigationPointReached can read the id.
        Fsm.EventData = new FsmEventData { StringData = NavigationPointId };
        PlayMakerFSM.BroadcastEvent("OnNavigationPointReached");
    }
}
