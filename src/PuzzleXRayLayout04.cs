using UnityEngine;

/// <summary>
/// Layout 4. The target is LS=4, LE=0, LH=0, LK=2, RS=0, RE=0, RH=3 and RK=3.
/// </summary>
public class PuzzleXRayLayout04 : PuzzleXRayLayout {
	public PuzzleXRayLayout04(){
		myLayoutID 						= 4;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is cleared first, so it is only true when the current values match every target
		// exactly.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 4 &&
			LE == 0 &&
			LH == 0 &&
			LK == 2 &&
			RS == 0 &&
			RE == 0 &&
			RH == 3 &&
			RK == 3){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base call runs after the flag is set, so it sees this check's result.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// Each handler runs the base handler first, then shifts two values, then calls
	/// ValidateCurrentPositions.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//INCREMENT RIGHT - E
		//DECREMENT LEFT - H
		RE++;
		LH--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//INCREMENT LEFT - K
		//DECREMENT RIGHT - E
		LK++;
		RE--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//INCREMENT LEFT - E
		//DECREMENT RIGHT - S
		LE++;
		RS--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//INCREMENT LEFT - S
		//DECREMENT RIGHT - H
		LS++;
		// RH moves by two on this press, so its parity changes only through presses that move it
		// by one.
		RH-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//INCREMENT RIGHT - K
		//DECREMENT LEFT - S
		LS-=2;
		RK++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//INCREMENT RIGHT - H
		//INCREMENT LEFT - H
		LH+=2;
		RH++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//INCREMENT RIGHT - S
		//DECREMENT LEFT - K
		LK-=2;
		RS++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//DECREMENT LEFT - E
		//DECREMENT LEFT - E
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		LE-=2;
		RK-=2;
		ValidateCurrentPositions();
	}
}
