using UnityEngine;

public class PuzzleXRayLayout10 : PuzzleXRayLayout {
	/// <summary>
	/// Layout 10. The target is LS=3, LE=2, LH=3, LK=2, RS=1, RE=1, RH=2 and RK=1.
	/// </summary>
	public PuzzleXRayLayout10(){
		myLayoutID 						= 10;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is cleared first, then set only when every value matches.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 3 &&
			LE == 2 &&
			LH == 3 &&
			LK == 2 &&
			RS == 1 &&
			RE == 1 &&
			RH == 2 &&
			RK == 1){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check runs after the flag is settled.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// Each handler runs the base handler first, then the value shifts, then
	/// ValidateCurrentPositions.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//INCREMENT RIGHT - S
		//INCREMENT RIGHT - S
		//INCREMENT LEFT - K
		RS+=2;
		LK++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//INCREMENT LEFT - S
		//DECREMENT RIGHT - K
		LS++;
		RK--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//INCREMENT LEFT - K
		//INCREMENT LEFT - S
		//INCREMENT LEFT - S
		LK++;
		LS+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//DECREMENT LEFT - H
		//DECREMENT RIGHT - E
		LH--;
		RE--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//DECREMENT RIGHT - S
		//INCREMENT RIGHT - H
		RS--;
		RH++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//INCREMENT RIGHT - K
		//INCREMENT RIGHT - K
		//INCREMENT LEFT - H
		LH++;
		RK+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//INCREMENT LEFT - E
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		LE++;
		RH-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//DECREMENT RIGHT - E
		//DECREMENT LEFT - H
		RE--;
		LH--;
		ValidateCurrentPositions();
	}
}
