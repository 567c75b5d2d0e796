/*
 * Runs a skeleton X-ray puzzle. After players finish loading, GenerateResult scatters the slides
 * over random board spots, wires the viewer switch, picks one of ten rib layouts at random, and
 * hooks up the eight rib buttons and the reset button. With golo controls, buttons call the layout
 * directly. Otherwise each button only stores an ID string in ribButtonIDPressed and sends an FSM
 * event, and OpponentPressedButton applies such an ID to the layout. A layout press shifts two
 * joint indices, wraps them, re-tweens the joints, checks the target pose and sends an FSM event.
 * The golo side also allocates Photon view IDs as "name=id" text, which SetPiecesViewID reads
 * back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleXRay : Puzzle 
{
	//XRay Stuff
	public GameObject xRaySlideParent;//parent to drag on the slides
	/// <summary>
	/// Its children act both as the random start spots for slides and as JigsawStackPosition
	/// holders cleared in ResetStackPositions.
	/// </summary>
	public GameObject xRaySlideBoard;
	public PuzzleInteractableButton resetButton;
	public PuzzleInteractableButton xRayViewerSwitch;
	/// <summary>
	/// Gets xRayMaterialOnOff[1] while the viewer switch is on and xRayMaterialOnOff[0] while it is
	/// off.
	/// </summary>
	public Renderer xRayViewerRender;
	public Material[] xRayMaterialOnOff = new Material[2];
	
	/// <summary>
	/// Scratch list reused for each slide: cleared, then filled with only that slide's position
	/// from before it was moved.
	/// </summary>
	private List<Vector3> snapList = new List<Vector3>();
	/// <summary>
	/// Gets every child of xRaySlideParent added to it in GenerateResult.
	/// </summary>
	private List<GameObject> slideList = new List<GameObject>();
	/// <summary>
	/// Rebuilt from the board's children in ResetStackPositions before slides are placed.
	/// </summary>
	private List<GameObject> startPositionList = new List<GameObject>();

	//Rib Related Stuff
	public PuzzleInteractableButton LeftRib1Button;
	/// <summary>
	/// Which handler the eight rib buttons get depends on puzzleControls: layout methods for golo,
	/// or the OnOpponent... forwarders that only record an ID.
	/// </summary>
	public PuzzleInteractableButton LeftRib2Button;
	public PuzzleInteractableButton LeftRib3Button;
	public PuzzleInteractableButton LeftRib4Button;

	public PuzzleInteractableButton RightRib1Button;
	public PuzzleInteractableButton RightRib2Button;
	public PuzzleInteractableButton RightRib3Button;
	public PuzzleInteractableButton RightRib4Button;

	//joints pieces - need from scene
	public GameObject SkullJaw;
	/// <summary>
	/// These nine pieces each need a PhotonView for SetPiecesViewID to take effect.
	/// OnUpdateSkeleton rotates eight of them; SkullJaw is only punched by the layout reset.
	/// </summary>
	public GameObject ShoulderLeft;
	public GameObject ShoulderRight;
	public GameObject ElbowLeft;
	public GameObject ElbowRight;
	public GameObject HipLeft;
	public GameObject HipRight;
	public GameObject KneeLeft;
	public GameObject KneeRight;

	/// <summary>
	/// Created fresh in each GenerateResult. Its fields start at zero, so the skeleton starts in
	/// every joint's index-0 pose.
	/// </summary>
	public PuzzleXRayLayout currentLayout;
	/// <summary>
	/// Random value from 1 to 10 that picks the layout subclass.
	/// </summary>
	private int layoutID;

	//Photon Related
	public bool isMasterClient;
	/// <summary>
	/// Built as "name=id" pairs joined by commas, with no comma after the last pair. Because it is
	/// built with +=, each call appends to the text already there.
	/// </summary>
	public string jigsawPiecesViewIDList;
	/// <summary>
	/// Holds one of the IDs OpponentPressedButton recognises, for example "LeftRibButton2Pressed"
	/// or "ResetRibOrientation".
	/// </summary>
	public string ribButtonIDPressed;

	/// <summary>
	/// GenerateResult does nothing until this is set, and only OnPlayersFinishedLoadingLevel sets
	/// it, so calls to the override that come earlier are ignored.
	/// </summary>
	bool generateResultCallFromThisPuzzle;

	/// <summary>
	/// Written by the layout's CheckIfLayoutIsCompleted after every rib move. It is cleared first,
	/// then set only when all eight indices match.
	/// </summary>
	public bool isLayoutCompleted;

	void Start()
	{
		// Setup is deferred until GameManager reports that all players have loaded, not done in
		// Start itself.
		GameManager.Instance.OnPlayersLoadedLevel += OnPlayersFinishedLoadingLevel;

	}

	public void OnPlayersFinishedLoadingLevel()
	{
		// Must be set before the call, or the override below would return at once.
		generateResultCallFromThisPuzzle = true;
		GenerateResult();
	}

	public override void GenerateResult() 
	{
		
		// Guard that keeps setup from running before the players-loaded callback.
		if (!generateResultCallFromThisPuzzle)
			return;

		base.GenerateResult();

		//Setup the xRay Slides
		if (xRaySlideParent)
		{
			// Iterating a Transform yields its direct children only, so nested objects below a
			// slide are not added as slides.
			foreach (Transform child in xRaySlideParent.transform)
			{
				slideList.Add(child.gameObject);
			}
			// Runs only when a slide parent is assigned. The board itself is checked inside.
			DrawXRaySlidesOnBoard();
		}
		
		//Setup the xRay Flip Switch
		xRayViewerSwitch.InitializeController();
		// Replaces any earlier handler, because it assigns rather than adds.
		xRayViewerSwitch.OnControllerValueChanged = OnXRayViewerClicked;

		//Setup the Skeleton & Rib System
		currentLayout = null;

		// Unity's integer Random.Range excludes the upper bound, so layoutID is 1 to 10 and every
		// case below is reachable.
		layoutID = Random.Range(1, 11); 

		switch (layoutID )
		{
		case 1:

			currentLayout = new PuzzleXRayLayout01();


			break;
		case 2:
			currentLayout = new PuzzleXRayLayout02();

			break;
		case 3:
			currentLayout = new PuzzleXRayLayout03();

			break;
		case 4:
			currentLayout = new PuzzleXRayLayout04();

			break;
		case 5:
			currentLayout = new PuzzleXRayLayout05();

			break;
		case 6:
			currentLayout = new PuzzleXRayLayout06();

			break;
		case 7:
			currentLayout = new PuzzleXRayLayout07();

			break;
		case 8:
			currentLayout = new PuzzleXRayLayout08();

			break;
		case 9:
			currentLayout = new PuzzleXRayLayout09();

			break;
		case 10:
			currentLayout = new PuzzleXRayLayout10();

			break;


		}
		
		// The layout calls back into this puzzle (OnUpdateSkeleton, SendFSMMessage,
		// isLayoutCompleted, SkullJaw), so it needs this reference before any button can fire.
		currentLayout.pXRayMaster = this;

		// With golo controls, presses change the layout here. Otherwise they are turned into ID
		// strings for the FSM to carry.
		if (puzzleControls == PuzzleControls.golo)
		{
			//SETUP RIB BUTTONS
			LeftRib1Button.OnControllerValueChanged = currentLayout.OnLeftRibButton1Pressed;
			LeftRib2Button.OnControllerValueChanged = currentLayout.OnLeftRibButton2Pressed;
			LeftRib3Button.OnControllerValueChanged = currentLayout.OnLeftRibButton3Pressed;
			LeftRib4Button.OnControllerValueChanged = currentLayout.OnLeftRibButton4Pressed;
			
			RightRib1Button.OnControllerValueChanged = currentLayout.OnRightRibButton1Pressed;
			RightRib2Button.OnControllerValueChanged = currentLayout.OnRightRibButton2Pressed;
			RightRib3Button.OnControllerValueChanged = currentLayout.OnRightRibButton3Pressed;
			RightRib4Button.OnControllerValueChanged = currentLayout.OnRightRibButton4Pressed;
			
			// Reset is routed through the layout's ResetRibOrientations, which zeroes all indices
			// and re-tweens the joints.
			resetButton.OnControllerValueChanged = currentLayout.ResetRibOrientations;
		}
		else
		{
			//SETUP RIB BUTTONS
			LeftRib1Button.OnControllerValueChanged = OnOpponentLeftRibButton1Pressed;
			LeftRib2Button.OnControllerValueChanged = OnOpponentLeftRibButton2Pressed;
			LeftRib3Button.OnControllerValueChanged = OnOpponentLeftRibButton3Pressed;
			LeftRib4Button.OnControllerValueChanged = OnOpponentLeftRibButton4Pressed;
			
			RightRib1Button.OnControllerValueChanged = OnOpponentRightRibButton1Pressed;
			RightRib2Button.OnControllerValueChanged = OnOpponentRightRibButton2Pressed;
			RightRib3Button.OnControllerValueChanged = OnOpponentRightRibButton3Pressed;
			RightRib4Button.OnControllerValueChanged = OnOpponentRightRibButton4Pressed;
			
			// This is the forwarding ResetRibOrientations on this class, not the layout's. It only
			// records "ResetRibOrientation".
			resetButton.OnControllerValueChanged = ResetRibOrientations;
		}

		// Tweens the joints to the new layout's starting indices, all zero.
		OnUpdateSkeleton();

		//Photon - ALl jigsaw pieces Need photonView Component
		AllocateViewIDForSkeletonPieces();

		PlayMakerFSM fsm;
		// The FSM, if present, is told that a new result has been set up.
		fsm = gameObject.GetComponent<PlayMakerFSM>();			// get ref to FSM
		if (fsm)
			fsm.SendEvent("OnNewPuzzleResult");

	}

	/// <summary>
	/// Does work only for golo controls. Each of the nine pieces gets its own
	/// PhotonNetwork.AllocateViewID value. For example, IDs 7 and 8 would start the text with
	/// "&lt;ShoulderLeft name&gt;=7,&lt;ShoulderRight name&gt;=8,".
	/// </summary>
	public void AllocateViewIDForSkeletonPieces()
	{
		if (puzzleControls == PuzzleControls.golo)
		{
			isMasterClient	= true;
			int newViewID;

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += ShoulderLeft.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += ShoulderRight.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += ElbowLeft.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += ElbowRight.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += HipLeft.name + "=" + newViewID + ",";
				
			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += HipRight.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += KneeLeft.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += KneeRight.name + "=" + newViewID + ",";

			newViewID = PhotonNetwork.AllocateViewID();
			jigsawPiecesViewIDList += SkullJaw.name + "=" + newViewID;
		}
	}

	/// <summary>
	/// Reads text in the AllocateViewIDForSkeletonPieces format. Each entry is split on '=', its
	/// first part is matched against the nine piece names, and the parsed second part becomes that
	/// piece's PhotonView.viewID. Entries that match no name are skipped.
	/// </summary>
	public void SetPiecesViewID(string newViewIDList)
	{
		Logger.Log("INFO - PuzzleXRay::SetPiecesViewID - received envent with data: " + newViewIDList, Logger.LogMessageType.Normal);

		// ","[0] and "="[0] below are the chars ',' and '=', as needed by this Split overload.
		List<string> viewIDList = new List<string>( newViewIDList.Split(","[0]) );
		foreach (string localID in viewIDList)
		{
			string[] idData = localID.Split("="[0]);

			GameObject jObject = null;

			// The first matching name in this chain wins, so two pieces with the same name would
			// both map to the earlier one.
			if (idData[0].Equals( ShoulderLeft.name ))
				jObject = ShoulderLeft;
			
			else if (idData[0].Equals( ShoulderRight.name ))
				jObject = ShoulderRight;
						
			else if (idData[0].Equals( ElbowLeft.name ))
				jObject = ElbowLeft;
				
			else if (idData[0].Equals( ElbowRight.name ))
				jObject = ElbowRight;
			
			else if ( idData[0].Equals( HipLeft.name ) )
				jObject = HipLeft;
			
			else if ( idData[0].Equals( HipRight.name ) )
				jObject = HipRight;
			
			else if ( idData[0].Equals( KneeLeft.name ) )
				jObject = KneeLeft;
			
			else if ( idData[0].Equals( KneeRight.name ) )
				jObject = KneeRight;
				
			else if ( idData[0].Equals( SkullJaw.name ) )
				jObject = SkullJaw;
	

			if (jObject != null)
			{
				PhotonView pv = jObject.GetComponent<PhotonView>();
				if (pv)
				{
					// Throws if a matched entry's ID part is not an integer.
					pv.viewID = int.Parse(idData[ 1 ] );
				}
			}
		}
	}
	
	public void OnUpdateSkeleton()
	{
		// One argument table is shared by all eight tweens. Only "rotation" changes between them,
		// because Hashtable.Add would throw on a key that already exists.
		Hashtable args = new Hashtable();
		// Each joint rotates to its target over 2 seconds, in local space.
		args.Add("time", 2.0);			
		Vector3 orientation;
		
		orientation = currentLayout.GetLSOrientation();	
		args.Add("rotation", orientation);
		args.Add("islocal", true);
		iTween.RotateTo(ShoulderLeft, args);

		orientation = currentLayout.GetRSOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(ShoulderRight, args);

		orientation = currentLayout.GetLEOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(ElbowLeft, args);

		orientation = currentLayout.GetREOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(ElbowRight, args);

		orientation = currentLayout.GetLHOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(HipLeft, args);

		orientation = currentLayout.GetRHOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(HipRight, args);

		orientation = currentLayout.GetLKOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(KneeLeft, args);

		orientation = currentLayout.GetRKOrientation();	
		args["rotation"] = orientation;
		iTween.RotateTo(KneeRight, args);

	}

	/// <summary>
	/// The int argument is ignored. The material follows the switch's toggleON state at the moment
	/// of the click.
	/// </summary>
	private void OnXRayViewerClicked(int buttonID)
	{
		if (xRayViewerSwitch.toggleON)
		{
			xRayViewerRender.material = xRayMaterialOnOff[1];
		}
		else
		{
			xRayViewerRender.material = xRayMaterialOnOff[0];
		}
	}

	/// <summary>
	/// Clears each board slot's stack before slides are placed, so earlier stacks are not kept.
	/// </summary>
	private void ResetStackPositions()
	{
		startPositionList.Clear();
		foreach (Transform child in xRaySlideBoard.transform)
		{
			startPositionList.Add(child.gameObject);

			JigsawStackPosition jsp = child.gameObject.GetComponent<JigsawStackPosition>();
			if (jsp)
			{
				jsp.stackList.Clear();
			}
		}
	}

	/// <summary>
	/// Each slide's only snap point is where it sat in the scene. It is then moved to a random
	/// board child. Picks are made with replacement, so two slides can share a start spot. The
	/// board needs at least one child, or the index below is out of range.
	/// </summary>
	void DrawXRaySlidesOnBoard()
	{
		if (xRaySlideBoard)
		{
			ResetStackPositions();

			for (int i = 0; i < slideList.Count; i++)
			{
				GameObject slide = slideList[i];

				//Snap points
				snapList.Clear();
				// Must be read before the move below overwrites the position.
				snapList.Add(slide.transform.position);

				//Position
				GameObject startPosition = startPositionList[Random.Range(0, startPositionList.Count)];

				slide.transform.position = startPosition.transform.position;
			
				//Rotate
				float z = 0.0f; 

				// z is always zero here, and it is passed on to LookAtCamera so both use the same
				// extra rotation.
				slide.transform.localRotation = Quaternion.Euler(new Vector3(-90f, z, 0f));
	
				LookAtCamera lookAtCamera = slide.GetComponent<LookAtCamera>();
				if (lookAtCamera)
				{
					lookAtCamera.zPlusRotation = z;
				}

				//Apply the snap points to the object
				GVR.Entity.PickupProperty pp = slide.GetComponent<GVR.Entity.PickupProperty>();
				if (pp)
				{
					// AddRange appends, so earlier snap points on the pickup are kept. Vector3 is
					// a value type, so clearing snapList later does not change them.
					pp.snapList.AddRange(snapList);
					pp.UpdateOriginalTransform();
				}
			}
		}
	}

	/// <summary>
	/// Sends the event only when a PlayMakerFSM is on this object; otherwise it does nothing.
	/// </summary>
	public void SendFSMMessage(string message)
	{
		PlayMakerFSM fsm;
		fsm = gameObject.GetComponent<PlayMakerFSM>();			// get ref to FSM
		if (fsm)
			fsm.SendEvent(message);				// set new result event
	}

	/// <summary>
	/// Accepts exactly the strings the OnOpponent... methods and ResetRibOrientations below put in
	/// ribButtonIDPressed. Any other string is ignored. Each call passes 0 as the button ID, which
	/// the layout methods only log.
	/// </summary>
	public void OpponentPressedButton(string buttonID)
	{

		if ( buttonID.Equals("LeftRibButton1Pressed") )
		{
			currentLayout.OnLeftRibButton1Pressed(0);
		}

		else if ( buttonID.Equals("LeftRibButton2Pressed") )
		{
			currentLayout.OnLeftRibButton2Pressed(0);
		}
			
		else if ( buttonID.Equals("LeftRibButton3Pressed") )
		{
			currentLayout.OnLeftRibButton3Pressed(0);
		}
			
		else if ( buttonID.Equals("LeftRibButton4Pressed") )
		{
			currentLayout.OnLeftRibButton4Pressed(0);
		}
			
		else if ( buttonID.Equals("RightRibButton1Pressed") )
		{
			currentLayout.OnRightRibButton1Pressed(0);
		}
			
		else if ( buttonID.Equals("RightRibButton2Pressed") )
		{
			currentLayout.OnRightRibButton2Pressed(0);
		}
			
		else if ( buttonID.Equals("RightRibButton3Pressed") )
		{
			currentLayout.OnRightRibButton3Pressed(0);
		}
			
		else if ( buttonID.Equals("RightRibButton4Pressed") )
		{
			currentLayout.OnRightRibButton4Pressed(0);
		}
			
		else if ( buttonID.Equals("ResetRibOrientation") )
		{
			currentLayout.ResetRibOrientations(0);
		}
	
	}

	/// <summary>
	/// Changes no joint here. It only records which button was pressed and raises the FSM event.
	/// </summary>
	public void OnOpponentLeftRibButton1Pressed(int buttonID)
	{
		ribButtonIDPressed = "LeftRibButton1Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}


	public void OnOpponentLeftRibButton2Pressed(int buttonID)
	{
		ribButtonIDPressed = "LeftRibButton2Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentLeftRibButton3Pressed(int buttonID)
	{
		ribButtonIDPressed = "LeftRibButton3Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentLeftRibButton4Pressed(int buttonID)
	{
		ribButtonIDPressed = "LeftRibButton4Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentRightRibButton1Pressed(int buttonID)
	{
		ribButtonIDPressed = "RightRibButton1Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentRightRibButton2Pressed(int buttonID)
	{
		ribButtonIDPressed = "RightRibButton2Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentRightRibButton3Pressed(int buttonID)
	{
		ribButtonIDPressed = "RightRibButton3Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}
	
	public void OnOpponentRightRibButton4Pressed(int buttonID)
	{
		ribButtonIDPressed = "RightRibButton4Pressed";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}

	/// <summary>
	/// Same forwarding pattern as the rib forwarders, with its own ID string.
	/// </summary>
	public void ResetRibOrientations(int buttonID)
	{
		ribButtonIDPressed = "ResetRibOrientation";
		SendFSMMessage("OnOpponentRibButtonPressed");
	}

}


/// <summary>
/// Holds the eight joint indices and their orientation tables. Subclasses decide how each rib
/// button changes the indices and which combination counts as solved.
/// </summary>
public class PuzzleXRayLayout
{
	/// <summary>
	/// Set by PuzzleXRay right after construction. Every method that moves or resets joints uses
	/// it.
	/// </summary>
	public PuzzleXRay pXRayMaster;
	/// <summary>
	/// Used only in log lines.
	/// </summary>
	protected int myLayoutID;

	//orientation of each joint piece
	public int LS;
	/// <summary>
	/// Each of these is an index into the matching orientation table below. The getters do not
	/// check bounds, so they rely on ValidateCurrentPositions or a reset to keep the indices in
	/// range.
	/// </summary>
	public int RS;
	public int LE;
	public int RE;
	public int LH;
	public int RH;
	public int LK;
	public int RK;

	/// <summary>
	/// Shoulder and hip tables have five entries and elbow and knee tables have four, which sets
	/// the wrap length for each index.
	/// </summary>
	private Vector3[] ShoulderLeftOrientations = new Vector3[5]
	{ 
		new Vector3(90.0f, 0.0f, 0.0f), 
		new Vector3(90.0f, 30.0f, 0.0f), 
		new Vector3(90.0f, 60.0f, 0.0f), 
		new Vector3(90.0f, 90.0f, 0.0f), 
		new Vector3(90.0f, 115.0f, 0.0f)
	};

	private Vector3[] ElbowLeftOrientations = new Vector3[4]
{ 
		new Vector3(0.0f, 0.0f, 0.0f), 
			new Vector3(0.0f, 0.0f, -45.0f), 
			new Vector3(0.0f, 0.0f, -90.0f), 
			new Vector3(0.0f, 0.0f, -135.0f)
	};

	/// <summary>
	/// Mirrors the left shoulder with the Y angle negated.
	/// </summary>
	private Vector3[] ShoulderRightOrientations = new Vector3[5]
	{ 
		new Vector3(90.0f, 0.0f, 0.0f), 
		new Vector3(90.0f, -30.0f, 0.0f), 
		new Vector3(90.0f, -60.0f, 0.0f), 
		new Vector3(90.0f, -90.0f, 0.0f),
		new Vector3(90.0f, -115.0f, 0.0f)
	};

	
	private Vector3[] ElbowRightOrientations = new Vector3[4]
	{ 
		new Vector3(0.0f, 0.0f, 0.0f), 
		new Vector3(0.0f, 0.0f, 45.0f), 
		new Vector3(0.0f, 0.0f, 90.0f), 
		new Vector3(0.0f, 0.0f, 135.0f)
	};

	private Vector3[] HipLeftOrientations = new Vector3[5]
	{ 
		new Vector3(0.0f, 10.0f, 0.0f), 
		new Vector3(-25.0f, 55.0f, -60.0f), 
		new Vector3(-35.0f, 100.0f, -90.0f), 
		new Vector3(-30.0f, 135.0f, -100.0f), 
		new Vector3(-30.0f, 160.0f, -100.0f)
	};

	/// <summary>
	/// Used by both knees, so LK and RK share one set of orientations.
	/// </summary>
	private Vector3[] KneeRightLeftOrientations = new Vector3[4]
	{ 
		new Vector3(0.0f, 0.0f, 0.0f), 
		new Vector3(50.0f, 0.0f, 0.0f), 
		new Vector3(100.0f, 0.0f, 0.0f),
		new Vector3(150.0f, 0.0f, 0.0f)
	};

	
	/// <summary>
	/// Mirrors the left hip with the Y and Z angles negated.
	/// </summary>
	private Vector3[] HipRightOrientations = new Vector3[5]
	{ 
		new Vector3(0.0f, -10.0f, 0.0f),
		new Vector3(-25.0f, -55.0f, 60.0f), 
		new Vector3(-35.0f, -100.0f, 90.0f),
		new Vector3(-30.0f, -135.0f, 100.0f), 
		new Vector3(-30.0f, -160.0f, 100.0f)
	};

	public Vector3 GetLSOrientation()
	{
		return ShoulderLeftOrientations[LS];
	}
	
	public Vector3 GetRSOrientation()
	{
		return ShoulderRightOrientations[RS];
	}
	
	public Vector3 GetLEOrientation()
	{
		return ElbowLeftOrientations[LE];
	}
	
	public Vector3 GetREOrientation()
	{
		return ElbowRightOrientations[RE];
	}
	
	public Vector3 GetLHOrientation()
	{
		return HipLeftOrientations[LH];
	}
	
	public Vector3 GetRHOrientation()
	{
		return HipRightOrientations[RH];
	}

	public Vector3 GetLKOrientation()
	{
		return KneeRightLeftOrientations[LK];
	}
	
	public Vector3 GetRKOrientation()
	{
		// Reads the same table as GetLKOrientation, indexed by RK.
		return KneeRightLeftOrientations[RK];
	}

	/// <summary>
	/// The base versions of the rib handlers only log. Subclasses call them and then shift two
	/// indices.
	/// </summary>
	public virtual void OnLeftRibButton1Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib L1 Pressed!");

	}

	public virtual void OnLeftRibButton2Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib L2 Pressed!");
	}
		
	public virtual void OnLeftRibButton3Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib L3 Pressed!");
	}
		
	public virtual void OnLeftRibButton4Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib L4 Pressed!");
	}
		
	public virtual void OnRightRibButton1Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib R1 Pressed!");
	}
		
	public virtual void OnRightRibButton2Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib R2 Pressed!");
	}
		
	public virtual void OnRightRibButton3Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib R3 Pressed!");
	}
		
	public virtual void OnRightRibButton4Pressed(int buttonID)
	{
		Logger.Log("Layout: " + myLayoutID + " Rib R4 Pressed!");
	}

	/// <summary>
	/// The base version only logs the eight indices. Overrides set isLayoutCompleted first, then
	/// call it.
	/// </summary>
	public virtual void CheckIfLayoutIsCompleted()
	{
		Logger.Log("Current skeleton values (LS: " + LS + " LE: " + LE +" LH: " + LH +" LK: " + LK +" RS: " + RS +" RE: " + RE +" RH: " + RH +" RK: " + RK +")");

	}

	/// <summary>
	/// Sets all indices to zero without going through ValidateCurrentPositions, so no completion
	/// check or "OnXRayLayoutchanged" event follows. The jaw gets a one-second punch of -30 degrees
	/// on X.
	/// </summary>
	public void ResetRibOrientations(int buttonID)
	{
		LS = 0;
		RS = 0;
		LE = 0;
		RE = 0;
		LH = 0;
		RH = 0;
		LK = 0;
		RK = 0;

		pXRayMaster.OnUpdateSkeleton();
		iTween.PunchRotation(pXRayMaster.SkullJaw, new Vector3(-30f, 0f, 0f), 1 );
	}

	/// <summary>
	/// Wraps each index by adding or subtracting its table length once. The layouts shown move an
	/// index by at most 2, and every table has at least 4 entries, so one wrap always brings it
	/// back in range. For example, LE 0 then -2 gives -2, which becomes 4 - 2 = 2. The order
	/// matters: the tweens start first, then isLayoutCompleted is updated before the FSM event goes
	/// out.
	/// </summary>
	protected void ValidateCurrentPositions()
	{
		//LS
		if (LS >= ShoulderLeftOrientations.Length)
			LS = LS - ShoulderLeftOrientations.Length;

		else if (LS < 0)
			LS =  ShoulderLeftOrientations.Length + LS;
		
		//RS
		if (RS >= ShoulderRightOrientations.Length)
			RS = RS - ShoulderRightOrientations.Length;
		
		else if (RS < 0)
			RS =  ShoulderRightOrientations.Length + RS;
		
		//LE
		if (LE >=   ElbowLeftOrientations.Length)
			LE = LE - ElbowLeftOrientations.Length;

		else if (LE < 0)
			LE =  ElbowLeftOrientations.Length + LE;
		
		//RE
		if (RE >= ElbowRightOrientations.Length)
			RE = RE - ElbowRightOrientations.Length;

		else if (RE < 0)
			RE =  ElbowRightOrientations.Length + RE;
		
		//LH
		if (LH >= HipLeftOrientations.Length)
			LH = LH - HipLeftOrientations.Length;

		else if (LH < 0)
			LH =  HipLeftOrientations.Length + LH;
		
		//RH
		if (RH >= HipRightOrientations.Length)
			RH = RH - HipRightOrientations.Length;

		else if (RH < 0)
			RH =  HipRightOrientations.Length + RH;
		
		//LK
		if (LK >= KneeRightLeftOrientations.Length)
			LK = LK - KneeRightLeftOrientations.Length;
		
		else if (LK < 0)
			LK =  KneeRightLeftOrientations.Length + LK;

		//RK
		if (RK >= KneeRightLeftOrientations.Length)
			RK = RK - KneeRightLeftOrientations.Length;
		
		else if (RK < 0)
			RK =  KneeRightLeftOrientations.Length + RK;

		//NOW UPDATE ALL THE PUZZLE PIECES
		pXRayMaster.OnUpdateSkeleton();

		//Check for end - 
		CheckIfLayoutIsCompleted();

		//Dispatch events :)
		pXRayMaster.SendFSMMessage("OnXRayLayoutchanged");
		
	} //end: calculate orientation of each joint after any rib movement

}

/// <summary>
/// Layout 1. Each rib button moves one joint by 1 and another by 2, and the puzzle is solved when
/// the indices match the check below.
/// </summary>
public class PuzzleXRayLayout01 : PuzzleXRayLayout
{
	public PuzzleXRayLayout01()
	{
		myLayoutID = 1;
	}
		
	/// <summary>
	/// Target pose: LS 4, LE 0, LH 3, LK 0, RS 0, RE 1, RH 3, RK 1.
	/// </summary>
	public override void CheckIfLayoutIsCompleted()
	{
		// Cleared first so that a pose which was correct before the move no longer counts.
		pXRayMaster.isLayoutCompleted = false;

		if(LS == 4 && LE == 0 && LH == 3 && LK == 0 &&
				RS == 0 && RE == 1 && RH == 3 &&RK == 1)
		{
			pXRayMaster.isLayoutCompleted = true;
		}
		
		base.CheckIfLayoutIsCompleted();
	}

	public override void OnLeftRibButton1Pressed(int buttonID)
	{
		base.OnLeftRibButton1Pressed(buttonID);
		LS++;
		// Example: RK 3 plus 2 gives 5, which wraps to 1 in the four-entry knee table.
		RK+=2;
				
		ValidateCurrentPositions();
	}
			
	public override void OnLeftRibButton2Pressed(int buttonID)
	{
		base.OnLeftRibButton2Pressed(buttonID);
		RE++;
		// Example: LH 1 minus 2 gives -1, which wraps to 4 in the five-entry hip table.
		LH-=2;
		
		ValidateCurrentPositions();
	}
			
	public override void OnLeftRibButton3Pressed(int buttonID)
	{
		base.OnLeftRibButton3Pressed(buttonID);
		LH++;
		RE+=2;
		
		ValidateCurrentPositions();
	}
		
	public override void OnLeftRibButton4Pressed(int buttonID)
	{
		base.OnLeftRibButton4Pressed(buttonID);
		RK--;
		LS-=2;
		
		ValidateCurrentPositions();
	}

	public override void OnRightRibButton1Pressed(int buttonID)
	{
		base.OnRightRibButton1Pressed(buttonID);
		RS--;
		// Example: LK 0 minus 2 gives -2, which becomes 2.
		LK-=2;
		
		ValidateCurrentPositions();
	}

	public override void OnRightRibButton2Pressed(int buttonID)
	{
		base.OnRightRibButton2Pressed(buttonID);
		LE++;
		RH+=2;
		
		ValidateCurrentPositions();
	}
		
	public override void OnRightRibButton3Pressed(int buttonID)
	{
		base.OnRightRibButton3Pressed(buttonID);
		RH--;
		LE-=2;
		
		ValidateCurrentPositions();
	}
		
	public override void OnRightRibButton4Pressed(int buttonID)
	{
		base.OnRightRibButton4Pressed(buttonID);
		LK++;
		// Example: RS 4 plus 2 gives 6, which wraps to 1.
		RS+=2;
		
		ValidateCurrentPositions();
	}

}

/// <summary>
/// Layout 2. It uses the same mechanism with its own button effects and target pose.
/// </summary>
public class PuzzleXRayLayout02 : PuzzleXRayLayout
{
	public PuzzleXRayLayout02()
	{
		myLayoutID = 2;
	}
	
	public override void CheckIfLayoutIsCompleted()
	{
		pXRayMaster.isLayoutCompleted = false;
		
		// Target pose: LS 0, LE 3, LH 4, LK 2, RS 3, RE 3, RH 4, RK 1.
		if(LS == 0 && LE == 3 && LH == 4 && LK == 2 &&
				RS == 3 && RE == 3 && RH == 4 &&RK == 1)
		{
			pXRayMaster.isLayoutCompleted = true;
		}
		
		base.CheckIfLayoutIsCompleted();
	}
	
	public override void OnLeftRibButton1Pressed(int buttonID)
	{
		base.OnLeftRibButton1Pressed(buttonID);
		LS++;
		RH+=2;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID)
	{
		base.OnLeftRibButton2Pressed(buttonID);
		LE--;
		// Example: RS 0 minus 2 gives -2, which wraps to 3 on the five-entry shoulder table. That
		// is the target value for RS.
		RS-=2;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID)
	{
		base.OnLeftRibButton3Pressed(buttonID);
		LK+=2;
		RK++;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID)
	{
		base.OnLeftRibButton4Pressed(buttonID);
		LH-=2;
		RE--;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID)
	{
		base.OnRightRibButton1Pressed(buttonID);
		LS-=2;
		RS++;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID)
	{
		base.OnRightRibButton2Pressed(buttonID);
		LH++;
		// Moves the two hips in opposite directions by one step each.
		RH--;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID)
	{
		base.OnRightRibButton3Pressed(buttonID);
		LE+=2;
		// Both changes are 2 here, on tables of length 4. From LE 3 and RK 0 this gives LE 1 and
		// RK 2.
		RK-=2;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID)
	{
		base.OnRightRibButton4Pressed(buttonID);
		LK--;
		RE+=2;
		
		ValidateCurrentPositions();
	}
	
}

/// <summary>
/// Layout 3. Unlike the first two layouts, some buttons here move two joints on the same side.
/// </summary>
public class PuzzleXRayLayout03 : PuzzleXRayLayout
{
	public PuzzleXRayLayout03()
	{
		myLayoutID = 3;
	}
	
	public override void CheckIfLayoutIsCompleted()
	{
		pXRayMaster.isLayoutCompleted = false;
		
		// Target pose: LS 1, LE 3, LH 4, LK 1, RS 4, RE 0, RH 1, RK 0.
		if(LS == 1 && LE == 3 && LH == 4 && LK == 1 &&
		   RS == 4 && RE == 0 && RH == 1 &&RK == 0)
		{
			pXRayMaster.isLayoutCompleted = true;
		}
		
		base.CheckIfLayoutIsCompleted();
	}
	
	public override void OnLeftRibButton1Pressed(int buttonID)
	{
		base.OnLeftRibButton1Pressed(buttonID);
		LS-=2;
		RH++;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID)
	{
		base.OnLeftRibButton2Pressed(buttonID);
		LH-=2;
		// Moves two left-side joints at once: the hip back two steps and the elbow back one.
		LE--;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID)
	{
		base.OnLeftRibButton3Pressed(buttonID);
		RK--;
		LE+=2;
		
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID)
	{
		base.OnLeftRibButton4Pressed(buttonID);
		RH-=2;
		RS++;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID)
	{
		base.OnRightRibButton1Pressed(buttonID);
		// Example: LS 1 minus 2 gives -1, which becomes 4. LK 0 minus 2 gives -2, which becomes 2.
		LS-=2;
		LK-=2;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID)
	{
		base.OnRightRibButton2Pressed(buttonID);
		RH++;
		LS++;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID)
	{
		base.OnRightRibButton3Pressed(buttonID);
		LH++;
		RS--;
		
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID)
	{
		base.OnRightRibButton4Pressed(buttonID);
		LK++;
		// Example: RK 3 plus 2 gives 5, which wraps to 1.
		RK+=2;
		
		ValidateCurrentPositions();
	}
	
}
