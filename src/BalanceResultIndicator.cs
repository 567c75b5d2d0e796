/*
 * Slides the indicator along local y with iTween over two seconds, mapping a value from 0 to 200
 * linearly between zeroPosition and maximumPosition.
 */
using UnityEngine;
using System.Collections;

public class BalanceResultIndicator : MonoBehaviour {
	
	public float zeroPosition;
	public float maximumPosition;
	public float currentValue;
	
	public bool invertIndicator;
	
	public bool UpdateDebugMode;
	
	
	public void InitIndicator(){
		currentValue	= 0f;
		
		Hashtable motionVals  		 	= new Hashtable();
		motionVals.Add("time",2.0);
		motionVals.Add("y",zeroPosition);
		motionVals.Add("islocal",true);	
					
		iTween.MoveTo(gameObject,motionVals);
	}
	
	void Update(){
		// Inspector toggle that clears itself, so currentValue is re-applied exactly once.
		if(UpdateDebugMode){
			UpdateDebugMode=false;
			UpdateIndicator(currentValue);
		}
	}
	
	public void UpdateIndicator(float newValue){
		if(newValue>200f){
			newValue=200f;
		}		
		
		// Distance moved per unit of value; with zero 0 and maximum -4 this gives 0.02, so a value
		// of 100 lands at -2.
		float zeroToMaxVisibleDistance	= (zeroPosition - maximumPosition)/200f;
		
		currentValue	= newValue;
		float position	= zeroPosition - newValue * zeroToMaxVisibleDistance;
		
		
		Hashtable motionVals  		 	= new Hashtable();
		motionVals.Add("time",2.0);
		motionVals.Add("y",position);
		motionVals.Add("islocal",true);	
					
		iTween.MoveTo(gameObject,motionVals);
	}
	
}
