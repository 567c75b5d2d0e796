/*
 * Drives the visible state of a hand controller: the laser line and its reticle, three mutually
 * exclusive hint icons, the controller model, the game timer and the multiplayer voice gauges.
 * Showing the left or right icon hides the laser, while showing the center icon or clearing all
 * icons shows it again. Awake starts with the multiplayer gauges and timer off. Turning the gauges
 * on starts a coroutine that polls SoundManager once a second to light the local and remote
 * talking bars, and turning them off stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class ControllerView : MonoBehaviour {

    public GameObject LeftIcon;
    public GameObject RightIcon;
    public GameObject CenterIcon;
    public GameObject ControllerModel;

    public	TimerDisplay gameTimer;

    	//multiplayer game
	public GameObject localPlayerGauge;
	public GameObject remotePlayerGauge;
	public GameObject localPlayerBar;
	public GameObject remotePlayerBar;

	StringBuilder sBuilder = new StringBuilder(5);

    public LaserRenderer laser;
    public GameObject reticle;
    /// <summary>
    /// Handle of the running talking-bars coroutine, or null when none runs; kept so it can be
    /// stopped later.
    /// </summary>
    Coroutine playerTalkingIcons;

    /// <summary>
    /// Reflects only the last HideLaser or ShowLaser call; SetControllerVisible changes the laser
    /// without updating it.
    /// </summary>
    public bool isLaserVisible=true;
    private void Awake()
    {
        SetMultiplayerIconsEnabled(false);
        SetTimerState(false);
    }
    /// <summary>
    /// Keeps the laser end and the reticle on the same point.
    /// </summary>
    public void SetLaserEndPosition(Vector3 endPos)
    {
        laser.PointerTarget = endPos;
        reticle.transform.position = endPos;
    }

    public void HideLaser()
    {
        // Only the LineRenderer is switched off, so the laser object stays active and keeps
        // updating its positions.
        laser.GetComponent<LineRenderer>().enabled = false;
        reticle.SetActive(false);
        isLaserVisible = false;
    }

    public void ShowLaser()
    {
        laser.GetComponent<LineRenderer>().enabled = true;
        reticle.SetActive(true);
        isLaserVisible = true;
    }

    public void SetHasTarget(bool hasTarget)
    {
        if (hasTarget)
            laser.EnableTarget();
        else
            laser.DisableTarget();
    }

    /// <summary>
    /// The side icons replace the laser, so the laser is hidden while either is shown.
    /// </summary>
    public void EnableLeftIcon ()
    {
        HideLaser();
        LeftIcon.SetActive(true);
        RightIcon.SetActive(false);
        CenterIcon.SetActive(false);
    }

    public void EnableRightIcon ()
    {
        HideLaser();
        LeftIcon.SetActive(false);
        RightIcon.SetActive(true);
        CenterIcon.SetActive(false);
    }

    public void EnableCenterIcon ()
    {
        ShowLaser();
        LeftIcon.SetActive(false);
        RightIcon.SetActive(false);
        CenterIcon.SetActive(true);
    }

    /// <summary>
    /// Switches off whichever icons are active and brings the laser back.
    /// </summary>
    public void DisableIcons ()
    {
        ShowLaser();
        if (LeftIcon.activeSelf)
            LeftIcon.SetActive(false);
        if (RightIcon.activeSelf)
            RightIcon.SetActive(false);
        if (CenterIcon.activeSelf)
            CenterIcon.SetActive(false);
    }



    public void SetControllerVisible(bool laserVisible, bool contModelVisible)
    {
        laser.GetComponent<LineRenderer>().enabled = laserVisible;
        // Unlike HideLaser, this deactivates the whole laser object, which also stops its
        // per-frame updates.
        laser.gameObject.SetActive(laserVisible);
        reticle.SetActive(laserVisible);
        ControllerModel.SetActive((contModelVisible));
    }
    public void SetMultiplayerIconsEnabled(bool enabled)
    {
        remotePlayerGauge.SetActive(enabled);
        localPlayerGauge.SetActive(enabled);

        if (enabled)
        {
            playerTalkingIcons = StartCoroutine(PlayerTalkingIcons());
        }else
        {
            // When disabling with no coroutine running, nothing is stopped.
            if (playerTalkingIcons != null)
            {
                StopCoroutine(playerTalkingIcons);
                playerTalkingIcons = null;
            }
        }
    }
    public void SetTimerState(bool enabled)
    {
        gameTimer.gameObject.SetActive(enabled);
        // Also sets this component's own enabled flag to match the timer.
        this.enabled = enabled;
    }

    IEnumerator PlayerTalkingIcons()
    {
        // Loops until stopped, so a bar can lag the real voice state by up to one second.
        while (true)
        {
            localPlayerBar.SetActive(SoundManager.Instance.isTransmitingVoice());
            remotePlayerBar.SetActive(SoundManager.Instance.IsPlayingOpponentVoice());
            yield return new WaitForSeconds(1f);
        }
    }
}
