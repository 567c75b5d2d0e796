using UnityEngine;

public class PuzzleXRayLayout09 : PuzzleXRayLayout {
	/// <summary>
	/// Layout 9. The target is LS=1, LE=0, LH=0, LK=1, RS=0, RE=3, RH=3 and RK=1.
	/// </summary>
	public PuzzleXRayLayout09(){
		myLayoutID 						= 9;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is cleared before the test, so any mismatch leaves it false.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 1 &&
			LE == 0 &&
			LH == 0 &&
			LK == 1 &&
			RS == 0 &&
			RE == 3 &&
			RH == 3 &&
			RK == 1){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check runs after the flag is decided.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// Left button 1 and right button 2 apply the same shift: RH-=2 and RK-=2.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		RH-=2;
		RK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//DECREMENT LEFT - K
		//INCREMENT RIGHT - E
		LK--;
		RE++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//DECREMENT LEFT - S
		//DECREMENT LEFT - S
		//DECREMENT LEFT - K
		//DECREMENT LEFT - K
		LS-=2;
		LK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//INCREMENT RIGHT - E
		//INCREMENT RIGHT - E
		//INCREMENT RIGHT - K
		RE+=2;
		RK++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//INCREMENT RIGHT - H
		//INCREMENT RIGHT - H
		//DECREMENT LEFT - K
		RH+=2;
		LK--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		RH-=2;
		RK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//INCREMENT LEFT - S
		//DECREMENT RIGHT - K
		//DECREMENT RIGHT - K
		LS++;
		RK-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//INCREMENT LEFT - H
		//INCREMENT RIGHT - S
		LH++;
		RS++;
		ValidateCurrentPositions();
	}
}
