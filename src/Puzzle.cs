/*
 * Base behaviour for a puzzle: it picks difficulty settings, decides which side this client
 * controls, and runs appear and disappear transitions over its child renderers. StartPuzzle
 * records the timer, gathers renderers and can fade the puzzle in. EndPuzzle notifies listeners,
 * advances the music state, fades out and disables colliders. Both broadcast PuzzleStart or
 * PuzzleEnd to PlayMaker with the puzzle type. DissolveCoroutine depends on renderersToUse being
 * filled by GatherRenderers, and PuzzleCompleteData depends on the start time that StartPuzzle
 * stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
public class Puzzle : MonoBehaviour {
    /// <summary>
    /// Which side of a puzzle this client plays. GenerateResult only assigns Singleplayer,
    /// LocalIsMaster or OpponentIsMaster; the other names are the master's side.
    /// </summary>
    public enum PuzzleControls
    {
        Singleplayer,
        LocalIsMaster,
        OpponentIsMaster,
        Master = LocalIsMaster,
        golo = LocalIsMaster,
        Team_0_and_1 = LocalIsMaster,
        Control_A = LocalIsMaster,
        Player1 = LocalIsMaster
    }

	public delegate void PuzzleCompleted(Puzzle pCompleted);
	/// <summary>
	/// Invoked first in EndPuzzle, with this puzzle as the argument.
	/// </summary>
	public PuzzleCompleted OnPuzzleCompleted;

	/// <summary>
	/// This puzzle is also faded out at the end when dissolvesDependantPuzzle is set and the end
	/// dissolve runs.
	/// </summary>
	public Puzzle dependantPuzzle = null;

	[Header("Base")]
	public PuzzleManager pManager;
	public Puzzles puzzleType;
    public PuzzleControls puzzleControls;
    public LevelStateTag levelStage;
    public DifficultyType singlePlayerDifficulty;
    public PuzzleDifficultySettings[] difficultySettings;

    /// <summary>
    /// Remaining game time when StartPuzzle ran; PuzzleCompleteData subtracts the remaining time at
    /// completion from it.
    /// </summary>
    protected double startPRemainingTime;
    protected int totalOfInteractions;

    [Header("Dissolve")]
    public bool startPuzzleWithDissolveEffect = true;
	public bool endPuzzleWithDissolveEffect = true;
    public bool dissolvesDependantPuzzle = true;
	[Range(0.001f,5f)]
	public float timeToDissolve = 5f;

	private Coroutine dissolveCoroutine;
    /// <summary>
    /// GatherRenderers fills this with enabled renderers that have a material, appending on each
    /// call.
    /// </summary>
    private List<Renderer> renderersToUse = new List<Renderer>();

    public void ConfigureDifficulty(DifficultyType desiredDifficulty)
    {
        if (difficultySettings == null || difficultySettings.Length == 0)
        {
            Logger.LogWarningFormat("No difficulty settings found for puzzle {0}. Will use default values from the prefab.", puzzleType);
            return;
        }

        // Keeps only settings whose Difficulty matches and whose isSinglePlayer is the opposite of
        // IsMultiplayerSession, so a single-player session uses single-player entries.
        PuzzleDifficultySettings[] potentialSettings =
            System.Array.FindAll(
                difficultySettings,
                (PuzzleDifficultySettings ds) => ds.Difficulty == desiredDifficulty && ds.isSinglePlayer == !Singleton<GameManager>.Instance.IsMultiplayerSession);

        if (potentialSettings.Length == 0)
        {
            Logger.LogWarningFormat("No difficulty settings found for puzzle {0} with desired difficulty {1}. Will use default values from the prefab.", puzzleType, desiredDifficulty);
            return;
        }

        // Random.Range with ints excludes the upper bound, so with three matches the index is 0, 1
        // or 2.
        PuzzleDifficultySettings chosenDifficultySettings = potentialSettings[Random.Range(0, potentialSettings.Length)];

        if (chosenDifficultySettings == null)
        {
            Logger.LogWarningFormat("No settings found for difficulty {1} found for puzzle {0}. Will use default values from the prefab.", puzzleType, desiredDifficulty);
            return;
        }

        OnConfigure(chosenDifficultySettings);
    }

    protected virtual void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
    {
        // This is inherited by the puzzle subclasses that have properties that this can change
    }

    public virtual void GenerateResult()
    {
        // Seeding from GameSeed makes later UnityEngine.Random calls produce the same sequence for
        // the same seed.
        Random.InitState(Singleton<GameManager>.Instance.lParams.GameSeed);
        if (Singleton<GameManager>.Instance.IsMultiplayerSession)
        {
            // In multiplayer the master client takes LocalIsMaster and the other client takes
            // OpponentIsMaster, so the two sides get different roles.
            if (PhotonNetwork.isMasterClient)
            {
                this.puzzleControls = PuzzleControls.LocalIsMaster;
            }
            else
            {
                this.puzzleControls = PuzzleControls.OpponentIsMaster;
            }
        }
        else
        {
            this.puzzleControls = PuzzleControls.Singleplayer;
        }
    }

    public virtual void StartPuzzle()
	{
        Logger.Log("Puzzle - StartPuzzle with name: " + this.gameObject.name);
		this.startPRemainingTime = Singleton<GameManager>.Instance.timer.GetRemainingTime();
        // Must run before ApplyDissolve, because DissolveCoroutine uses renderersToUse to choose
        // which renderers to hide.
        GatherRenderers();
		if (startPuzzleWithDissolveEffect)
		{
			ApplyDissolve(true);
		}
        // Broadcast even when no dissolve runs; BoolData tells listeners whether one was applied.
        BroadcastPuzzleDissolve(true, startPuzzleWithDissolveEffect);
	}

	public virtual void EndPuzzle()
	{
		if (OnPuzzleCompleted != null)
		{
			OnPuzzleCompleted(this);
		}
        // Moves the music to the stage after this puzzle's levelStage by adding one to the enum
        // value.
        Singleton<SoundManager>.Instance.UpdateMusicState(this.levelStage + 1);
        if (endPuzzleWithDissolveEffect)
		{
			ApplyDissolve(false);
            // Disabled colliders stop taking part in collisions and physics raycasts, so the
            // fading puzzle no longer reacts.
            this.SetCollidersEnabled(false);
			if (dissolvesDependantPuzzle && dependantPuzzle)
			{
				dependantPuzzle.ApplyDissolve(false);
			}
		}
        this.BroadcastPuzzleDissolve(false, endPuzzleWithDissolveEffect);
        this.ShowParticleSystem(false);
    }

    private void OnDisable() {
        if(this.dissolveCoroutine != null)
        {
            StopCoroutine(this.dissolveCoroutine);
        }
    }
    
    public void ApplyDissolve(bool appear)
	{
		// A running transition is stopped first so that two coroutines never drive the same
		// helpers at once.
		if (this.dissolveCoroutine != null)
		{
			StopCoroutine(this.dissolveCoroutine);
		}
		this.dissolveCoroutine = StartCoroutine(DissolveCoroutine(appear));
    }

    /// <summary>
    /// Returns the gathered renderers that no TransitionHelper owns; these are hidden outright
    /// instead of being transitioned.
    /// </summary>
    private List<Renderer> GetRenderers(TransitionHelper[] objectsToTransition)
    {
        List<Renderer> result = new List<Renderer>();

        foreach (Renderer r in renderersToUse)
        {
            bool found = false;
            foreach (TransitionHelper t in objectsToTransition)
            {
                if (t.rendererComponent.Equals(r))
                {
                    found = true;
                }
            }
            if (!found)
            {
                result.Add(r);
            }
        }

        return result;
    }

    private void GatherRenderers()
    {
        Renderer[] allOfThem = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in allOfThem)
        {
            if(r.sharedMaterials.Length > 0 && r.sharedMaterial != null && r.enabled)
            {
                renderersToUse.Add(r);
            }
        }
    }

    IEnumerator DissolveCoroutine(bool shouldAppear)
	{
        // These two puzzle types gather renderers again here, adding to the list StartPuzzle
        // filled.
        if (puzzleType == Puzzles.OfficeXmas || puzzleType == Puzzles.LightSwitches)
        {
            GatherRenderers();
        }
		TransitionHelper[] objectsToTransition = GetComponentsInChildren<TransitionHelper>();

        List<Renderer> renderersToHide = GetRenderers(objectsToTransition);
        List<Canvas> canvasesToHide = new List<Canvas>(gameObject.GetComponentsInChildren<Canvas>());

        // Everything not driven by a helper is hidden for the whole transition, including all
        // child canvases.
        SetPuzzleVisibility(false, renderersToHide, canvasesToHide);

        foreach (TransitionHelper helper in objectsToTransition)
		{
			helper.Initialize(shouldAppear,false,false,false,0f);
		}

		// time advances after the yield, so the first update runs at 0. With timeToDissolve 5 at
		// 60 fps, the loop lasts about 300 frames.
		float time = 0f;
		while (time < timeToDissolve)
		{
			foreach (TransitionHelper helper in objectsToTransition)
			{
				helper.UpdateTransition(shouldAppear, time, timeToDissolve);
			}
			yield return null;
			time += Time.deltaTime;
		}

		foreach(TransitionHelper helper in objectsToTransition)
		{
			helper.Finalize(shouldAppear);
		}

        // Only now are the hidden renderers and canvases set to their final state: shown when
        // appearing, left hidden when disappearing.
        SetPuzzleVisibility(shouldAppear, renderersToHide, canvasesToHide);
    }

    void ShowParticleSystem(bool visible)
    {
        ParticleSystem[] particleSystemsToHide = this.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in particleSystemsToHide)
        {
            p.gameObject.SetActive(false);
        }
    }

    void SetPuzzleVisibility(bool visible, List<Renderer> renderersToHide, List<Canvas> canvasesToHide)
    {
        foreach (Renderer r in renderersToHide)
        {
            // Renderers may have been destroyed since they were gathered; Unity's null check skips
            // them.
            if (r)
                r.enabled = visible;
        }
        foreach (Canvas c in canvasesToHide)
        {
            c.enabled = visible;
        }
    }

    void BroadcastPuzzleDissolve(bool isStart, bool beforeDissolve)
    {
        // EventData must be set before broadcasting so receiving PlayMaker states can read the
        // type name and the dissolve flag.
        Fsm.EventData = new FsmEventData { StringData = this.puzzleType.ToString(), BoolData = beforeDissolve };
        if (isStart)
        {
            PlayMakerFSM.BroadcastEvent("PuzzleStart");
            return;
        }
        PlayMakerFSM.BroadcastEvent("PuzzleEnd");
    }

    public void PuzzleCompleteData()
    {
        double endPRemainingTime = Singleton<GameManager>.Instance.timer.GetRemainingTime();
        double timeToComplete = this.startPRemainingTime - endPRemainingTime;

        // Example: 125.7 s elapsed gives minutes 2 and seconds 5, reported as "2:5" with no zero
        // padding.
        int minutes = Mathf.FloorToInt((float)timeToComplete / 60f);
        int seconds = Mathf.FloorToInt((float)timeToComplete - (minutes * 60));

        var analyticsCustomPuzzleProp = new Dictionary<string, object>();
        analyticsCustomPuzzleProp.Add("Name", LifelineLibrary.PuzzleEnumToString(this.puzzleType));
        analyticsCustomPuzzleProp.Add("TimeToComplete", minutes.ToString() + ":" + seconds.ToString());
        analyticsCustomPuzzleProp.Add("TotalOfInteractions", this.totalOfInteractions);

        // Sends the values as a Unity Analytics custom event named PuzzlesCompleted.
        UnityEngine.Analytics.Analytics.CustomEvent("PuzzlesCompleted", analyticsCustomPuzzleProp);
    }

    void SetCollidersEnabled(bool enabled)
    {
        Collider[] colliders = this.gameObject.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = enabled;
        }
    }
}
