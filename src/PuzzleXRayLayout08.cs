using UnityEngine;

public class PuzzleXRayLayout08 : PuzzleXRayLayout {
	/// <summary>
	/// Layout 8. The target is LS=1, LE=1, LH=3, LK=0, RS=4, RE=1, RH=3 and RK=1.
	/// </summary>
	public PuzzleXRayLayout08(){
		myLayoutID 						= 8;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is reset first and set only when all eight values match exactly.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 1 &&
			LE == 1 &&
			LH == 3 &&
			LK == 0 &&
			RS == 4 &&
			RE == 1 &&
			RH == 3 &&
			RK == 1){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check sees the flag as it has just been set.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// Each handler calls the base handler before changing any value.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//INCREMENT LEFT - K
		//DECREMENT RIGHT - S
		LK++;
		RS--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		RH-=2;
		RK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//INCREMENT LEFT - H
		//INCREMENT LEFT - H
		//INCREMENT RIGHT - E
		LH+=2;
		RE++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//DECREMENT LEFT - E
		//INCREMENT LEFT - S
		LE--;
		LS++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//DECREMENT LEFT - K
		//INCREMENT LEFT - H
		LK--;
		LH++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//INCREMENT RIGHT - H
		//DECREMENT RIGHT - E
		//DECREMENT RIGHT - E
		RH++;
		RE-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//DECREMENT LEFT - E
		//DECREMENT LEFT - E
		//INCREMENT RIGHT - K
		LE-=2;
		RK++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//INCREMENT RIGHT - S
		//INCREMENT RIGHT - S
		//DECREMENT LEFT - K
		RS+=2;
		LK--;
		ValidateCurrentPositions();
	}
}
