using UnityEngine;

public class PuzzleXRayLayout07 : PuzzleXRayLayout {
	/// <summary>
	/// Layout 7. The target is LS=0, LE=1, LH=3, LK=1, RS=4, RE=0, RH=2 and RK=3.
	/// </summary>
	public PuzzleXRayLayout07(){
		myLayoutID 						= 7;
	}

	public override void CheckIfLayoutIsCompleted(){
		// The flag is cleared first, so a layout that was solved and then left reports as not
		// solved.
		pXRayMaster.isLayoutCompleted	= false;
		if(	LS == 0 &&
			LE == 1 &&
			LH == 3 &&
			LK == 1 &&
			RS == 4 &&
			RE == 0 &&
			RH == 2 &&
			RK == 3){
				
			pXRayMaster.isLayoutCompleted	= true;
		}
		// The base check runs after the flag is decided.
		base.CheckIfLayoutIsCompleted();
	}
	
	/// <summary>
	/// The base handler runs first, then the values shift, then ValidateCurrentPositions.
	/// </summary>
	public override void OnLeftRibButton1Pressed(int buttonID){
		base.OnLeftRibButton1Pressed(buttonID);
		//INCREMENT LEFT - E
		//INCREMENT RIGHT - S
		LE++;
		RS++;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton2Pressed(int buttonID){
		base.OnLeftRibButton2Pressed(buttonID);
		//INCREMENT LEFT - H
		//INCREMENT LEFT - H
		//DECREMENT LEFT - K
		LH+=2;
		LK--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton3Pressed(int buttonID){
		base.OnLeftRibButton3Pressed(buttonID);
		//DECREMENT RIGHT - E
		//DECREMENT RIGHT - K
		RE--;
		RK--;
		ValidateCurrentPositions();
	}
	
	public override void OnLeftRibButton4Pressed(int buttonID){
		base.OnLeftRibButton4Pressed(buttonID);
		//DECREMENT RIGHT - H
		//DECREMENT RIGHT - H
		//INCREMENT LEFT - S
		RH-=2;
		LS++;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton1Pressed(int buttonID){
		base.OnRightRibButton1Pressed(buttonID);
		//INCREMENT LEFT - E
		//DECREMENT RIGHT - E
		//DECREMENT RIGHT - E
		LE+=2;
		// LE gains two and RE loses two, so their sum is unchanged by this press.
		RE-=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton2Pressed(int buttonID){
		base.OnRightRibButton2Pressed(buttonID);
		//INCREMENT LEFT - K
		//DECREMENT RIGHT - K
		RK--;
		LK+=2;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton3Pressed(int buttonID){
		base.OnRightRibButton3Pressed(buttonID);
		//INCREMENT LEFT - H
		//DECREMENT RIGHT - H
		LH++;
		RH--;
		ValidateCurrentPositions();
	}
	
	public override void OnRightRibButton4Pressed(int buttonID){
		base.OnRightRibButton4Pressed(buttonID);
		//DECREMENT LEFT - S
		//DECREMENT RIGHT - S
		//DECREMENT RIGHT - S
		LS--;
		// RS falls by two on each press, so its parity is fixed unless another button moves it by
		// one.
		RS-=2;
		ValidateCurrentPositions();
	}
}
