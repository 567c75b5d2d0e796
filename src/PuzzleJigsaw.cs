/*
 * Runs a networked jigsaw puzzle. When GameManager reports that players have loaded the level,
 * GenerateResult records where each child of jigsawPictureParent sits when solved and gives every
 * piece the same random picture. It then scatters the pieces into stacks on jigsawBoard and, on
 * the Control_A side, allocates a Photon view ID for each piece. Those IDs are packed into a
 * string that SetJigsawPiecesViewID parses. Snap and rotate requests store their piece ID and
 * notify the PlayMaker FSM. Completion is judged by comparing every piece's live transform against
 * the recorded solved transform. The reset lever scatters the pieces again.
 */
using UnityEngine;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class PuzzleJigsaw : Puzzle {

    public GameObject jigsawPictureParent;
    public GameObject jigsawBoard;
    public PuzzleInteractableButton resetButton;
    public List<Material> materialPicturesList = new List<Material>();

    /// <summary>
    /// Set before the FSM event is sent, so the ID is already in place when the event fires.
    /// </summary>
    public string snapedViewIDPiece;
    public string rotateViewIDPiece;
    /// <summary>
    /// Comma-separated "name=viewID" pairs, e.g. "P1=1001,P2=1002", built by
    /// AllocateViewIDForJigsawPieces and read back by SetJigsawPiecesViewID.
    /// </summary>
    public string jigsawPiecesViewIDList;

    /// <summary>
    /// GenerateResult returns at once while this is false, and only OnPlayersFinishedLoadingLevel
    /// sets it.
    /// </summary>
    private bool generateResultCallFromThisPuzzle = false;

    //List - Original transformation list for each piece of the jigsaw pic
    private List<Vector3> snapList = new List<Vector3>();

    //List - We save each jigsw piece on the scene on a list
    private List<GameObject> pieceList = new List<GameObject>();

    //List - Copy of each jigsaw stack transform position
    private List<GameObject> startPositionList = new List<GameObject>();

    //Dictionary - We use it to copy each transform from the jigsaw piece
    // Since the pickup script only updates the transform from the gameObject that's only runtime
    private Dictionary<string, transformCopy> puzzleTransformDictionary = new Dictionary<string, transformCopy>();

    //True if you are the player who has control of pieces/levers
    public bool isMasterClient = false;
    public bool isPuzzleCompleted = false;

    /// <summary>
    /// Snapshot of a piece's solved world transform, taken before the pieces are scattered; only
    /// position and rotation are compared.
    /// </summary>
    private class transformCopy
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale;

        /// <summary>
        /// A match needs every position axis within 0.05 and the rotation within 10 degrees of the
        /// recorded transform.
        /// </summary>
        public bool isEqualToTransform(Transform anotherTransform)
        {
            bool PositionIsEqual = false;

            if (position.x.AlmostEquals(anotherTransform.position.x, 0.05f))
            {
                if (position.y.AlmostEquals(anotherTransform.position.y, 0.05f))
                {
                    if (position.z.AlmostEquals(anotherTransform.position.z, 0.05f))
                    {
                        PositionIsEqual = true;
                    }
                }
            }

            bool RotationIsEqual = false;
            // Compares the rotations themselves, so Euler readings near 0 and near 360, or split
            // differently at a -90 tilt, still count as equal.
            if (Quaternion.Angle(rotation, anotherTransform.rotation) < 10f)
            {
                RotationIsEqual = true;
            }

            if (PositionIsEqual && RotationIsEqual)
                return true;
            else
                return false;
        }
    }

    #region UnityFunctions

    void Start()
    {
        // The reset button's value change re-scatters the pieces, and the level-loaded event
        // starts generation.
        resetButton.OnControllerValueChanged = OnControllerValueChanged;
        GameManager.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;
    }

    #endregion

    #region PublicFunctions

    public void OnPlayersFinishedLoadingLevel()
    {
        // Must be set before the call, or GenerateResult would return without building the puzzle.
        generateResultCallFromThisPuzzle = true;
        this.GenerateResult();
    }

    public void AllocateViewIDForJigsawPieces()
    {
        // Only the Control_A side allocates IDs and marks itself master; other sides leave the
        // string unchanged and take their IDs through SetJigsawPiecesViewID.
        if (puzzleControls == PuzzleControls.Control_A)
        {
            isMasterClient = true;

            for (int i = 0; i < pieceList.Count; i++)
            {
                GameObject piece = pieceList[i];

                int newViewID = PhotonNetwork.AllocateViewID();

                jigsawPiecesViewIDList += piece.name + "=" + newViewID;
                // Adds a separator between pairs but none after the last, so two pieces give
                // "P1=1001,P2=1002".
                if (i < pieceList.Count - 1)
                {
                    jigsawPiecesViewIDList += ",";
                }

            }
        }
    }

    void CheckIfPuzzleIsCompleted()
    {
        // Starts true, so an empty piece list counts as completed; the first piece outside
        // tolerance ends the scan.
        bool finalResult = true;
        for (int i = 0; i < pieceList.Count; i++)
        {
            GameObject piece = pieceList[i];
            // The indexer throws if a piece's name was never recorded in GenerateResult.
            transformCopy tCopy = puzzleTransformDictionary[piece.name];

            if (!tCopy.isEqualToTransform(piece.transform))
            {
                finalResult = false;
                break;
            }
        }
        isPuzzleCompleted = finalResult;
    }

    public void OnSnapObject(string viewID)
    {
        snapedViewIDPiece = viewID;

        PlayMakerFSM playMaker = this.gameObject.GetComponent<PlayMakerFSM>();

        if (playMaker)
        {
            playMaker.SendEvent("OnSnapPieceToFrame");
        }

        // Only a string containing "true" triggers the completion check; any other string leaves
        // isPuzzleCompleted as it was.
        if (viewID.Contains("true"))
        {
            CheckIfPuzzleIsCompleted();
        }
    }

    public void OnRotatePiece(int viewID)
    {
        // Stored as a string before the FSM event is sent, so the ID is in place when the event
        // fires.
        rotateViewIDPiece = viewID.ToString();
        PlayMakerFSM playMaker = this.gameObject.GetComponent<PlayMakerFSM>();

        if (playMaker)
        {
            playMaker.SendEvent("OnRotatePieceOnFrame");
        }
    }

    public void RotatePiece(string viewID)
    {
        for (int i = 0; i < pieceList.Count; i++)
        {
            GameObject piece = pieceList[i];
            PhotonView p = piece.GetComponent<PhotonView>();
            // int.Parse throws on a non-numeric ID; only the first piece with a matching
            // PhotonView ID turns.
            if (p.viewID == int.Parse(viewID))
            {
                // Turns the piece a quarter-turn about Z and adds the same 90 to
                // LookAtCamera.zPlusRotation, which DrawPuzzlePiecesOnBoard seeds with the
                // starting turn.
                piece.transform.eulerAngles += new Vector3(0, 0, 90);
                LookAtCamera lookAtCamera_Comp = piece.GetComponent<LookAtCamera>();
                lookAtCamera_Comp.zPlusRotation += 90;
                break;
            }
        }
        // Runs even if no piece matched, so completion is re-evaluated after every rotation
        // request.
        CheckIfPuzzleIsCompleted();
    }

    public void OnEnablePieceRotation(string viewID)
    {
        for (int i = 0; i < pieceList.Count; i++)
        {
            GameObject piece = pieceList[i];
            PhotonView p = piece.GetComponent<PhotonView>();

            // Expects "viewID=true" or "viewID=false". Any value other than exactly "true" clears
            // snapedPiece, and a string without '=' throws on idAndSnap[1] once an ID matches.
            string[] idAndSnap = viewID.Split('=');
            if (p.viewID == int.Parse(idAndSnap[0]))
            {
                SnapListener snapListener_Comp = piece.GetComponent<SnapListener>();

                if (snapListener_Comp)
                {
                    if (idAndSnap[1].Equals("true"))
                    {
                        snapListener_Comp.snapedPiece = true;
                    }
                    else
                    {
                        snapListener_Comp.snapedPiece = false;
                    }
                }
            }
        }
    }

    public void SetJigsawPiecesViewID(string newViewIDList)
    {
        Logger.Log("INFO - PuzzleJigsaw::SetJigsawPiecesViewID - received envent with data: " + newViewIDList, Logger.LogMessageType.Normal);
        List<string> newViewIDArray = new List<string>(newViewIDList.Split(','));

        // For each piece, the first pair whose name matches sets its PhotonView ID; pieces with no
        // pair keep their current ID.
        for (int i = 0; i < pieceList.Count; i++)
        {
            GameObject piece = pieceList[i];

            foreach (var v in newViewIDArray)
            {
                string[] arrayData = v.Split('=');

                if (arrayData[0].Equals(piece.name))
                {
                    PhotonView pView = piece.GetComponent<PhotonView>();
                    if (pView)
                    {
                        pView.viewID = int.Parse(arrayData[1]);
                    }
                    break;
                }
            }
        }
    }
    #endregion

    #region Puzzle Generation Functions

    public override void GenerateResult()
    {
        if (!generateResultCallFromThisPuzzle)
        {
            return;
        }

        base.GenerateResult();

        if (jigsawPictureParent)
        {
            // One random material is shared by every piece; integer Random.Range excludes the
            // upper bound, so any index of the list can be chosen.
            Material selectedImage = materialPicturesList[Random.Range(0, materialPicturesList.Count)];

            foreach (Transform piece in jigsawPictureParent.transform)
            {
                // Records the solved transform before scattering moves the piece; Add throws if
                // two children share a name.
                transformCopy tCopy = new transformCopy();
                tCopy.position = piece.position;
                tCopy.rotation = piece.rotation;
                tCopy.localScale = piece.localScale;

                puzzleTransformDictionary.Add(piece.gameObject.name, tCopy);
                pieceList.Add(piece.gameObject);

                // These solved world positions become the snap targets handed to each
                // PickupProperty in DrawPuzzlePiecesOnBoard.
                snapList.Add(piece.position);

                var pieceRenderer = piece.gameObject.GetComponent<Renderer>();
                pieceRenderer.material = selectedImage;
            }
        }

        // Scattering must follow the recording loop, which fills pieceList and snapList.
        DrawPuzzlePiecesOnBoard();
        AllocateViewIDForJigsawPieces();

        PlayMakerFSM playMaker = this.gameObject.GetComponent<PlayMakerFSM>();

        if (playMaker)
        {
            playMaker.SendEvent("OnNewPuzzleResult");
        }
    }

    void ResetJigsawStackPositions()
    {

        // Rebuilds the free stack positions from the board's children and empties each stack,
        // since DrawPuzzlePiecesOnBoard drops full positions from this list.
        startPositionList.Clear();

        foreach (Transform t in jigsawBoard.transform)
        {
            startPositionList.Add(t.gameObject);
            JigsawStackPosition jigsawStack_Comp = t.gameObject.GetComponent<JigsawStackPosition>();
            jigsawStack_Comp.stackList.Clear();
        }
    }

    void DrawPuzzlePiecesOnBoard()
    {
        if (jigsawBoard)
        {
            ResetJigsawStackPositions();

            for (int i = 0; i < pieceList.Count; i++)
            {
                var piece = pieceList[i];

                GameObject randomPosition = startPositionList[Random.Range(0, startPositionList.Count)];
                piece.transform.position = randomPosition.transform.position;

                JigsawStackPosition stack_Comp = randomPosition.GetComponent<JigsawStackPosition>();
                stack_Comp.stackList.Add(piece);

                // Integer Random.Range(0, 4) yields 0–3, so the starting turn is 0, 90, 180 or 270
                // degrees, applied as Y alongside a -90 tilt on X.
                float randomRotation = Random.Range(0, 4) * 90;

                piece.transform.localRotation = Quaternion.Euler(new Vector3(-90, randomRotation, 0));

                LookAtCamera lookAtCamera_Comp = piece.GetComponent<LookAtCamera>();
                lookAtCamera_Comp.zPlusRotation = randomRotation;
                // Lifts each stacked piece 0.004 above the one below: the first sits at offset 0,
                // the third at 0.008.
                piece.transform.localPosition += new Vector3(0, 0.004f * (stack_Comp.stackList.Count - 1), 0);

                // A position holds at most three pieces and is then removed from the draw, so the
                // board needs at least one position per three pieces.
                if (stack_Comp.stackList.Count == 3)
                {
                    startPositionList.Remove(randomPosition);
                }

                // Control_A pieces keep pickup, receive the solved positions as snap targets and
                // lose their click property; on other sides the pickup property is removed
                // instead.
                if (puzzleControls == PuzzleControls.Control_A)
                {
                    GVR.Entity.PickupProperty pickUp_Comp = piece.GetComponent<GVR.Entity.PickupProperty>();
                    if (pickUp_Comp)
                    {
                        pickUp_Comp.snapList.AddRange(snapList);
                        pickUp_Comp.UpdateOriginalTransform();
                    }

                    PMClickableProperty clickable_Comp = piece.GetComponent<PMClickableProperty>();
                    GVR.Entity.InteractableObject objectComp = piece.GetComponent<GVR.Entity.InteractableObject>();
                    objectComp.Properties.Remove(clickable_Comp);
                }
                else
                {
                    GVR.Entity.PickupProperty pickUp_Comp = piece.GetComponent<GVR.Entity.PickupProperty>();
                    GVR.Entity.InteractableObject objComp = piece.GetComponent<GVR.Entity.InteractableObject>();
                    objComp.Properties.Remove(pickUp_Comp);
                }
            }
        }
    }
    #endregion

    public void PlayLeverAnimation()
    {
        // Punches the button's parent 90 degrees about Y over 2 seconds, and iTween's punch
        // springs it back to its starting rotation.
        GameObject leverGameObject = resetButton.transform.parent.gameObject;
        iTween.PunchRotation(leverGameObject, new Vector3(0, 90, 0), 2);
    }

    void OnControllerValueChanged(int buttonID)
    {
        Logger.Log("Reset button action", Logger.LogMessageType.Normal);

        // Reshuffles the pieces into fresh stacks without re-recording solved transforms.
        DrawPuzzlePiecesOnBoard();

        PlayMakerFSM playMaker = this.gameObject.GetComponent<PlayMakerFSM>();

        if (playMaker)
        {
            playMaker.SendEvent("OnPlayLeverAnimation");
        }
    }
}
