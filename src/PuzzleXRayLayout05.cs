using UnityEngine;

public class PuzzleXRayLayout05 : PuzzleXRayLayout {

	public PuzzleXRayLayout05(){
		myLayoutID 						= 5;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is cleared before the test, so any mismatch leaves it false.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 4 &&
			LE == 1 &&
			LH == 4 &&
			LK == 0 &&
			RS == 0 &&
			RE == 1 &&
			RH == 0 &&
			RK == 0){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check runs after the flag is decided.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// The base handler runs before the values change, so it sees the state before this press.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//DECREMENT LEFT - E
		//INCREMENT RIGHT - E
		LE--;
		// RE gains two while LE loses one.
		RE+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//INCREMENT LEFT - E
		//INCREMENT LEFT - E
		//INCREMENT RIGHT - S
		LE+=2;
		RS++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//DECREMENT LEFT - H
		//DECREMENT LEFT - S
		LH--;
		// Both changes are on the left side; no right value moves.
		LS--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//INCREMENT LEFT - H
		//INCREMENT LEFT - H
		//INCREMENT RIGHT - H
		RH++;
		LH+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//INCREMENT LEFT - S
		//DECREMENT RIGHT - K
		LS++;
		RK--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//INCREMENT LEFT - K
		//INCREMENT LEFT - K
		//INCREMENT RIGHT - K
		//INCREMENT RIGHT - K
		LK+=2;
		RK+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//DECREMENT LEFT - K
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		LK--;
		// RH drops by two, so a single press can step over a target that is one away.
		RH-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//DECREMENT RIGHT - E
		//DECREMENT RIGHT - S
		RE--;
		RS--;
		ValidateCurrentPositions();
	}
}
