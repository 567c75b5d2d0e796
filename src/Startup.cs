/*
 * On the first Awake only, normalises the player name, refreshes the random seed, sets language
 * and screen sleep, then reads each manager's Instance in a fixed order.
 */
using UnityEngine;

/// <summary>
/// Runs once, at the first scene load, before other start-up code reads player preferences or
/// touches the managers.
/// </summary>
public class Startup : MonoBehaviour {

	static bool IsInitialized = false;

	void Awake(){
		// Runs before the guard, so it applies on every Awake, not only the first.
		PlayMakerGUI.EnableStateLabels = false;
		if (IsInitialized)
			return;
		IsInitialized = true;
		string playerName = Preferences.PlayerName;
		if (playerName.ToLower().Contains("player")) {
			Preferences.PlayerName = playerName;
			PlayerPrefs.Save();
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
				// Random.Range with int bounds excludes its upper bound, giving 3001 to 5999.
				Preferences.PlayerName = "Player" + Random.Range(3001, 6000);
			}
		}
		if (Preferences.RandomizeSeed) {
			Preferences.RandomSeed = Random.Range(0,int.MaxValue);
			PlayerPrefs.Save();
		}

		Logger.Log("DataPath:"+Application.persistentDataPath, Logger.LogMessageType.Normal);
		Constants.InitializeLanguage ();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Each empty if only reads Instance, so the getters run in exactly this order.
		if(SoundManager.Instance){
		}
		if (UIManager.Instance) {
		}
		if (GameManager.Instance) {
		}
		if (LifelinePlayer.Instance) {
		}
		if (DebugManager.Instance) {
		}	
		if (GameState.LockedInStates.GameFlowManager.Instance) {
		}
	}
}
