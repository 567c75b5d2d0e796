using UnityEngine;

public class PuzzleXRayLayout06 : PuzzleXRayLayout {
	/// <summary>
	/// Layout 6. The target is LS=1, LE=0, LH=4, LK=2, RS=3, RE=2, RH=4 and RK=0.
	/// </summary>
	public PuzzleXRayLayout06(){
		myLayoutID 						= 6;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is reset on every check and set again only when all eight values match.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 1 &&
			LE == 0 &&
			LH == 4 &&
			LK == 2 &&
			RS == 3 &&
			RE == 2 &&
			RH == 4 &&
			RK == 0){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check runs after the flag is settled.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// All eight handlers follow the same order: base handler, value shifts, then
	/// ValidateCurrentPositions.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//DECREMENT LEFT - H
		//INCREMENT RIGHT - H
		LH--;
		RH++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//INCREMENT LEFT - S
		//INCREMENT LEFT - S
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		LS+=2;
		// LS gains two while RH loses two, so their sum stays the same on this press.
		RH-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//INCREMENT LEFT - E
		//INCREMENT RIGHT - K
		LE++;
		RK++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//INCREMENT RIGHT - S
		//DECREMENT RIGHT - E
		//DECREMENT RIGHT - E
		RS++;
		// RE falls by two and RS rises by one.
		RE-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//INCREMENT LEFT - K
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		LK++;
		// RK falls by two on each press, and LK rises by one.
		RK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//DECREMENT LEFT - E
		//DECREMENT LEFT - E
		//DECREMENT LEFT - K
		LE-=2;
		// Both changes are on the left side.
		LK--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//INCREMENT LEFT - H
		//INCREMENT LEFT - H
		//DECREMENT RIGHT - E
		LH+=2;
		RE--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//INCREMENT RIGHT - S
		//INCREMENT RIGHT - S
		//DECREMENT LEFT - S
		RS+=2;
		LS--;
		ValidateCurrentPositions();
	}
}
