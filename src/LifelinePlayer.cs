/*
 * Manages a player rig for a scene. On start it finds a child fade component, a child focus sphere
 * and an outline effect, spawns the player in some scenes, and fades in from black. Spawning picks
 * one navigation point and disables the rest, and the chosen point then moves the player.
 * NavPointUpdate later swaps the current point as the player travels. MoveToUI saves a position
 * for ResetPlayerPosition, and the focus sphere is rescaled over a quarter second by a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LifelinePlayer : Singleton<LifelinePlayer> {
    Vector3 previousPosition;
    NavigationPointProperty currentNavPoint;
    UI_Fade fadeComponent;
    GameObject focusCollisionSphere;
    public OutlineFX outlineFX;

    void Start() {
        fadeComponent = gameObject.GetComponentInChildren<UI_Fade>();
        focusCollisionSphere = transform.FindChild("FocusCollisionSphere").gameObject;

        outlineFX = gameObject.GetComponentInChildren<OutlineFX>();

        Scene scene = SceneManager.GetActiveScene();
        // In any other scene the player stays where it was placed until SpawnPlayer is called.
        if (scene.name == "Limbo_Reboot" || scene.name == "LobbyDev" || scene.name.Contains("Sandbox")) {
            SpawnPlayer();
        }

        FadeBlackOut();
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            Application.Quit();
        }
    }

    public void ResetPlayerPosition() {
        gameObject.transform.position = previousPosition;
    }

    public void MoveToUI(Vector3 position) {
        // Each call overwrites the saved position, so after two calls ResetPlayerPosition returns
        // only to the second call's starting point.
        previousPosition = gameObject.transform.position;
        gameObject.transform.position = position;
    }

    public void RotateRight() {
        // Turns in place about the vertical axis, so eight presses make a full turn.
        transform.RotateAround(transform.position, Vector3.up, 45f);
    }

    public void RotateLeft() {
        transform.RotateAround(transform.position, Vector3.up, -45f);
    }

    public void SpawnPlayer() {
        // Get the scene puzzle manager
        PuzzleManager manager = FindObjectOfType<PuzzleManager>();
        if (manager) {
            manager.EnableTransitionActions();
        }

        NavigationPointProperty[] navPoints = FindObjectsOfType<NavigationPointProperty>();
        foreach (NavigationPointProperty navPoint in navPoints) {
            navPoint.pManager = manager;
            if (!Preferences.GetHasFinishedTutorial()) {
                // Only the first matching point found becomes current. Every other point,
                // including later matches, is disabled with false. Whether tutorial or normal
                // spawn points count depends on the stored tutorial preference.
                if (navPoint.isTutorialSpawnPoint && currentNavPoint == null) {
                    currentNavPoint = navPoint;
                }
                else {
                    navPoint.DisableNP(false);
                }
            }
            else {
                if (navPoint.isSpawnPoint && currentNavPoint == null) {
                    currentNavPoint = navPoint;
                }
                else {
                    navPoint.DisableNP(false);
                }
            }
        }
        // When no point matched, the error is logged and the player is not moved.
        if (!currentNavPoint) {
            Logger.Log("No NavPoints found", Logger.LogMessageType.Error);
            return;
        }

        currentNavPoint.MoveToNavigationPoint(true, true);
    }

    internal void Direct(float y) {
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0, y, 0));
    }

    internal void NavPointUpdate(NavigationPointProperty navigationPointProperty, bool disable, Vector3 position, bool immediately) {
        // The outgoing point is disabled with the caller's flag before the new one takes over.
        currentNavPoint.DisableNP(disable);

        currentNavPoint = navigationPointProperty;

        if (!immediately) {
            // Tweens over 0.1 seconds instead of jumping.
            iTween.MoveTo(gameObject, position, 0.1f);
        }
        else {
            gameObject.transform.position = position;
        }
    }

    internal void EnableAdjacentNavPoints(bool enable) {
        currentNavPoint.EnableAdjacentNP(enable);
    }

    public void FadeToBlack() {
        if (fadeComponent) {
            fadeComponent.FadeBlack();
        }
    }

    public void FadeBlackOut() {
        if (fadeComponent) {
            fadeComponent.FadeBlackOut();
        }
    }

    public void FadeToWhite() {
        if (fadeComponent) {
            fadeComponent.FadeWhite();
        }
    }

    public void FadeWhiteOut() {
        if (fadeComponent) {
            fadeComponent.FadeWhiteOut();
        }
    }

    /// <summary>
    /// Returns false when the scene has no tooltip object.
    /// </summary>
    public static bool isTooltipVisible() {
        GvrToolTips tooltip = FindObjectOfType<GvrToolTips>();
        if (tooltip) {
            return tooltip.IsVisible();
        }
        return false;
    }

    public void ToggleFocusCollision(bool enable, float distanceToCamera) {
        float sphereSize = 0;
        if (enable) {
            // For example, a distance of 2 gives -(2*2) - 0.25 = -4.25. On disable, a pointer
            // distance of 3 gives -6.
            sphereSize = (distanceToCamera * 2) * -1f - 0.25f;
        }
        else {
            sphereSize = (ControllerLogic.Instance.PointerDistance * 2) * -1f;
        }
        // Without the sphere, the call does nothing.
        if (focusCollisionSphere) {
            StartCoroutine(ScaleOverTime(.25f, sphereSize));
        }
    }

    IEnumerator ScaleOverTime(float time, float size) {
        Vector3 originalScale = focusCollisionSphere.transform.localScale;
        Vector3 destinationScale = new Vector3(size, size, size);

        float currentTime = 0.0f;

        // The do-while writes the original scale on the first frame at t=0 and stops once elapsed
        // time passes the duration.
        do {
            focusCollisionSphere.transform.localScale = Vector3.Lerp(originalScale, destinationScale, currentTime / time);
            currentTime += Time.deltaTime;
            yield return null;
        } while (currentTime <= time);
        // The last lerp may stop short of 1, so the scale is snapped to the exact target.
        focusCollisionSphere.transform.localScale = new Vector3(size, size, size);
    }
}
