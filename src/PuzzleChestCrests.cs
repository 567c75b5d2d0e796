using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chest crests puzzle: each ring of the chest carries a motto and a circle of icons, with a
/// double-ended arrow that points at two opposite icons. Each ring in play has a solution crest
/// showing the ring's motto and the pair of icons its arrow must point at; noise crests show a
/// motto that is on no ring. A ring is solved when its arrow is released on its pair, and the
/// puzzle when every ring is solved.
/// </summary>
public class PuzzleChestCrests : Puzzle
{
    /// <summary>The mottos a ring and a crest can carry.</summary>
    public enum Mottos
    {
        Fortitudo,
        Fides,
        Honor,
        Veritas,
        Virtus,
        Gloria,
        Libertas,
        Sapientia
    }

    /// <summary>The icons on a ring's slots and on the crests.</summary>
    public enum Icons
    {
        Lion,
        Eagle,
        Dragon,
        Stag,
        Wolf,
        Bear,
        Boar,
        Horse,
        Tower,
        Sword,
        Crown,
        Rose
    }

    /// <summary>
    /// The rings, each with its Arrow; IconsMeshFilters are its icon slots and MottosMeshFilter its
    /// motto labels.
    /// </summary>
    [Header("Chest")]
    public RingHelper[] rings;
    /// <summary>
    /// Icon slots around each ring, an even number so that the arrow's ends face two slots.
    /// </summary>
    public int slotsPerRing = 8;
    /// <summary>
    /// The crests: the first ones get the solutions, the next ones the noise, the rest are hidden.
    /// </summary>
    public CrestHelper[] crests;
    public Mesh[] iconMeshes;
    public Mesh[] mottoMeshes;
    public PhotonView photonView;

    [HideInInspector]
    public bool resultsWereGenerated;
    [HideInInspector]
    public List<GameObject> SinglePlayerSolutionCrests = new List<GameObject>();
    /// <summary>
    /// Per ring, the slot of the solution pair's first icon, below slotsPerRing / 2.
    /// </summary>
    [HideInInspector]
    public int[] ringSolutions;
    [HideInInspector]
    public bool[] ringsSolved;
    [HideInInspector]
    public bool puzzleCompleted;

    private PuzzleChestCrestsDifficultySettings selectedDifficultySettings;
    private Quaternion[] arrowBaseRotations;

    void OnEnable()
    {
        Singleton<GameManager>.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;
    }

    void OnDisable()
    {
        if (Singleton<GameManager>.Instance)
        {
            Singleton<GameManager>.Instance.OnPlayersLoadedLevel -= OnPlayersFinishedLoadingLevel;
        }
    }

    /// <summary>
    /// The master's side spawns the network view that relays solved rings.
    /// </summary>
    private void OnPlayersFinishedLoadingLevel()
    {
        if (puzzleControls != PuzzleControls.LocalIsMaster)
        {
            return;
        }
        PhotonNetwork.Instantiate("PuzzleChestCrestsPhotonView", Vector3.zero, Quaternion.identity, 0);
    }

    protected override void OnConfigure(PuzzleDifficultySettings chosenDifficultySettings)
    {
        selectedDifficultySettings = chosenDifficultySettings as PuzzleChestCrestsDifficultySettings;
        if (selectedDifficultySettings == null)
        {
            Logger.Log("Difficulty settings incompatible with puzzle", Logger.LogMessageType.Error);
            selectedDifficultySettings = ScriptableObject.CreateInstance(typeof(PuzzleChestCrestsDifficultySettings)) as PuzzleChestCrestsDifficultySettings;
        }
    }

    /// <summary>
    /// Gives the rings their mottos, icons, solutions and arrow start slots, then dresses the
    /// solution and noise crests, each player seeing only their own.
    /// </summary>
    public override void GenerateResult()
    {
        base.GenerateResult();
        puzzleCompleted = false;
        int nbPlayers = puzzleControls == PuzzleControls.Singleplayer ? 1 : 2;
        int localSide = puzzleControls == PuzzleControls.OpponentIsMaster ? 1 : 0;
        int nbRingsInPlay = Mathf.Min(rings.Length, selectedDifficultySettings.nbSolutionCrestsPerPlayer * nbPlayers);
        int half = slotsPerRing / 2;

        List<Mottos> mottoPool = PoolOf(selectedDifficultySettings.mottos);
        List<Icons> iconPool = PoolOf(selectedDifficultySettings.icons);
        LifelineLibrary.ShuffleArray(mottoPool);
        Icons[][] ringIcons = FillRings(iconPool);

        ringSolutions = new int[rings.Length];
        ringsSolved = new bool[rings.Length];
        if (arrowBaseRotations == null)
        {
            arrowBaseRotations = System.Array.ConvertAll(rings, (RingHelper r) => r.Arrow.localRotation);
        }
        for (int r = 0; r < rings.Length; r++)
        {
            ringSolutions[r] = Random.Range(0, half);
            Arrow arrow = rings[r].Arrow.GetComponent<Arrow>();
            arrow.chest = this;
            arrow.RingIndex = r;
            arrow.angleDelta = 0f;
            arrow.IndexOnRing = (ringSolutions[r] + Random.Range(1, half)) % half + half * Random.Range(0, 2);
            UpdateArrowRotation(arrow);
            SetArrowEnabled(arrow, r < nbRingsInPlay);
            // Rings left out of play count as solved.
            ringsSolved[r] = r >= nbRingsInPlay;
            for (int s = 0; s < rings[r].IconsMeshFilters.Count && s < slotsPerRing; s++)
            {
                SetMesh(rings[r].IconsMeshFilters[s], iconMeshes, (int)ringIcons[r][s]);
            }
            foreach (MeshFilter label in rings[r].MottosMeshFilter)
            {
                SetMesh(label, mottoMeshes, (int)mottoPool[r % mottoPool.Count]);
            }
        }

        SinglePlayerSolutionCrests.Clear();
        int nbNoise = selectedDifficultySettings.nbNoiseCrestsPerPlayer * nbPlayers;
        int perPlayer = Mathf.Max(1, selectedDifficultySettings.nbSolutionCrestsPerPlayer);
        for (int c = 0; c < crests.Length; c++)
        {
            bool isSolution = c < nbRingsInPlay;
            bool isNoise = !isSolution && c < nbRingsInPlay + nbNoise;
            int side = isSolution ? c / perPlayer : (c - nbRingsInPlay) % nbPlayers;
            crests[c].gameObject.SetActive((isSolution || isNoise) && side == localSide);
            if (isSolution)
            {
                SinglePlayerSolutionCrests.Add(crests[c].gameObject);
                DressCrest(crests[c], mottoPool[c % mottoPool.Count], ringIcons[c][ringSolutions[c]], ringIcons[c][ringSolutions[c] + half]);
            }
            else if (isNoise)
            {
                DressCrest(crests[c], mottoPool[(rings.Length + c - nbRingsInPlay) % mottoPool.Count], iconPool[Random.Range(0, iconPool.Count)], iconPool[Random.Range(0, iconPool.Count)]);
            }
        }
        resultsWereGenerated = true;

        PlayMakerFSM puzzleFSM = GetComponent<PlayMakerFSM>();
        if (puzzleFSM)
        {
            puzzleFSM.SendEvent("OnNewPuzzleResult");
        }
    }

    /// <summary>
    /// The icons of each ring's slots, never twice on a ring. Unique keeps an icon to two rings at
    /// most; UniqueAndShared also puts one icon on every ring.
    /// </summary>
    private Icons[][] FillRings(List<Icons> iconPool)
    {
        PuzzleChestCrestsDifficultySettings.IconsOnCrestPairing pairing = selectedDifficultySettings.iconsOnCrestPairing;
        int[] uses = new int[System.Enum.GetValues(typeof(Icons)).Length];
        Icons[][] ringIcons = new Icons[rings.Length][];
        LifelineLibrary.ShuffleArray(iconPool);
        bool shared = pairing == PuzzleChestCrestsDifficultySettings.IconsOnCrestPairing.UniqueAndShared;
        for (int r = 0; r < rings.Length; r++)
        {
            List<Icons> candidates = iconPool.FindAll((Icons i) => (!shared || i != iconPool[0]) &&
                (pairing == PuzzleChestCrestsDifficultySettings.IconsOnCrestPairing.Pairs || uses[(int)i] < 2));
            LifelineLibrary.ShuffleArray(candidates);
            if (shared)
            {
                candidates.Insert(0, iconPool[0]);
            }
            if (candidates.Count < slotsPerRing)
            {
                Logger.LogWarningFormat("PuzzleChestCrests - not enough icons for ring {0}; icons repeat", r);
            }
            while (candidates.Count < slotsPerRing)
            {
                candidates.AddRange(iconPool);
            }
            candidates.RemoveRange(slotsPerRing, candidates.Count - slotsPerRing);
            LifelineLibrary.ShuffleArray(candidates);
            candidates.ForEach((Icons i) => uses[(int)i]++);
            ringIcons[r] = candidates.ToArray();
        }
        return ringIcons;
    }

    /// <summary>
    /// Turns the arrow one slot for every slot-width of swipe; a solved ring's arrow stays put.
    /// doubleEnding tells whether both ends now face the ring's solution pair.
    /// </summary>
    public void TryMoveArrow(Arrow arrow, int diff, ref bool doubleEnding)
    {
        if (puzzleCompleted || ringsSolved == null || ringsSolved[arrow.RingIndex])
        {
            return;
        }
        float step = 360f / slotsPerRing;
        arrow.angleDelta += diff;
        while (Mathf.Abs(arrow.angleDelta) >= step)
        {
            int direction = arrow.angleDelta > 0f ? 1 : -1;
            arrow.angleDelta -= direction * step;
            arrow.IndexOnRing = (arrow.IndexOnRing + direction + slotsPerRing) % slotsPerRing;
        }
        UpdateArrowRotation(arrow);
        doubleEnding = IsOnSolution(arrow);
    }

    /// <summary>
    /// On release: a ring whose arrow faces its pair is solved, on every client in multiplayer.
    /// </summary>
    public void ValidateArrowMovement(Arrow arrow)
    {
        arrow.angleDelta = 0f;
        if (puzzleCompleted || ringsSolved == null || ringsSolved[arrow.RingIndex] || !IsOnSolution(arrow))
        {
            return;
        }
        if (puzzleControls != PuzzleControls.Singleplayer && photonView != null)
        {
            photonView.RPC("RingSolvedRPC", PhotonTargets.All, arrow.RingIndex);
        }
        else
        {
            RingSolved(arrow.RingIndex);
        }
    }

    /// <summary>
    /// Locks the ring's arrow on its solution; the last ring ends the puzzle.
    /// </summary>
    public void RingSolved(int ringIndex)
    {
        if (ringsSolved[ringIndex])
        {
            return;
        }
        ringsSolved[ringIndex] = true;
        Arrow arrow = rings[ringIndex].Arrow.GetComponent<Arrow>();
        arrow.IndexOnRing = ringSolutions[ringIndex];
        UpdateArrowRotation(arrow);
        SetArrowEnabled(arrow, false);
        AkSoundEngine.PostEvent(AK.EVENTS.PLAY_PZ4_CAC_RING_COMPLETE, gameObject);
        Logger.Log("PuzzleChestCrests - ring " + ringIndex + " solved", Logger.LogMessageType.Normal);

        if (!puzzleCompleted && System.Array.TrueForAll(ringsSolved, (bool solved) => solved))
        {
            puzzleCompleted = true;
            EndPuzzle();
        }
    }

    private bool IsOnSolution(Arrow arrow)
    {
        return arrow.IndexOnRing % (slotsPerRing / 2) == ringSolutions[arrow.RingIndex];
    }

    private void UpdateArrowRotation(Arrow arrow)
    {
        arrow.transform.localRotation = arrowBaseRotations[arrow.RingIndex] * Quaternion.AngleAxis(arrow.IndexOnRing * 360f / slotsPerRing, Vector3.up);
    }

    private static void SetArrowEnabled(Arrow arrow, bool enabled)
    {
        foreach (Collider collider in arrow.GetComponentsInChildren<Collider>())
        {
            collider.enabled = enabled;
        }
    }

    private void DressCrest(CrestHelper crest, Mottos motto, Icons first, Icons second)
    {
        Icons[] pair = { first, second };
        for (int i = 0; i < crest.IconsMeshFilters.Count; i++)
        {
            SetMesh(crest.IconsMeshFilters[i], iconMeshes, (int)pair[i % 2]);
        }
        foreach (MeshFilter label in crest.MottosMeshFilter)
        {
            SetMesh(label, mottoMeshes, (int)motto);
        }
    }

    private static void SetMesh(MeshFilter filter, Mesh[] meshes, int index)
    {
        if (filter != null && meshes != null && index < meshes.Length)
        {
            filter.mesh = meshes[index];
        }
    }

    /// <summary>
    /// The values the settings allow, or every value of the enum when they list none.
    /// </summary>
    private static List<T> PoolOf<T>(List<T> allowed)
    {
        return allowed != null && allowed.Count > 0 ? new List<T>(allowed) : LifelineLibrary.GetEnumList<T>();
    }
}
