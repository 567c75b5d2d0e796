/*
 * Level-select panel for the story campaign. Show enables level buttons up to the saved last
 * unlocked level, reveals the test and unlock buttons only in the editor or special builds, and
 * fills best-time labels for unlocked levels. Each button handler builds LevelParams and asks the
 * current StoryCampaignState to load that level, go back or open cutscenes. If the top state is
 * not a StoryCampaignState, a fresh one is swapped in first so the call still has a target.
 */
using UnityEngine;
using UnityEngine.UI;
using GameState.LockedInStates;

public class StoryCampaignPanel : BasePanel
{
	/// <summary>
	/// Index i is treated as level i: buttons 0 through LastLevelUnlocked become clickable, the
	/// rest stay disabled.
	/// </summary>
	public Button[] lvlButtons;

	/// <summary>
	/// Shown only in the editor or development builds; loads the sandbox level.
	/// </summary>
	public Button testButton;
	/// <summary>
	/// Raises the saved unlock level so every level button can be pressed.
	/// </summary>
	public Button unlockButton;

    /// <summary>
    /// One caption and time label per level, serializable so pairs can be filled in the Inspector;
    /// array index matches level index.
    /// </summary>
    [System.Serializable]
    public class BestTimeElement
    {
        public Text caption, timeLabel;
    }

    public BestTimeElement[] bestTimeTexts;

    /// <summary>
    /// Disables every button, then re-enables the first LastLevelUnlocked+1, capped by the array
    /// length. For example, LastLevelUnlocked 2 with 12 buttons enables indices 0, 1 and 2; a value
    /// of -1 would leave all disabled.
    /// </summary>
    void DisableButtons()
	{
		for (int i = 0; i < lvlButtons.Length; i++)
		{
			lvlButtons[i].interactable = false;
		}

		for (int i = 0; i < Preferences.LastLevelUnlocked+1 && i < lvlButtons.Length; i++)
		{
			lvlButtons[i].interactable = true;
		}
	}

	public override void Show()
	{
		// Refreshed on every Show so newly unlocked levels appear without rebuilding the panel.
		DisableButtons();

		if(testButton)
		{
			testButton.gameObject.SetActive(Application.isEditor || Debug.isDebugBuild);
		}
		
		if(unlockButton)
		{
			// Unlike the test button, this one also appears in release builds when
			// BuildProperties.EnableStatistics is set.
			unlockButton.gameObject.SetActive(Application.isEditor || Debug.isDebugBuild || BuildProperties.EnableStatistics);
		}

        // Both labels start hidden each time, so a locked level or one with no saved time shows
        // nothing.
        for (int i = 0; i < bestTimeTexts.Length; i++)
        {
            bestTimeTexts[i].caption.enabled = false;
            bestTimeTexts[i].timeLabel.enabled = false;

            if (i <= Preferences.LastLevelUnlocked)
            {
                // Null means no best time has been saved for this level.
                float? bestTime = Preferences.GetBestTimeForLevel(i);
                if (bestTime.HasValue)
                {
                    bestTimeTexts[i].caption.enabled = true;
                    bestTimeTexts[i].timeLabel.enabled = true;

                    // Splits seconds into two-digit minutes and seconds, truncating fractions:
                    // 125.7 gives 02:05. Times of 100 minutes or more print three minute digits.
                    bestTimeTexts[i].timeLabel.text = string.Format("{0:00}:{1:00}", (int)(bestTime.Value / 60), (int)(bestTime.Value % 60));
                }
            }
        }
    }

	/// <summary>
	/// Returns from the campaign screen through the state's Back.
	/// </summary>
	public void OnBackToMainMenuButtonClick()
	{
		GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();

		if(curState != null)
		{
			curState.Back();
		}
		else
		{
			// Replaces the top state with a new StoryCampaignState so Back has a state to act on;
			// the same fallback pattern is used by every handler below.
			GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
			GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().Back();
		}
	}
	
	/// <summary>
	/// Opens the cutscenes state from the campaign state.
	/// </summary>
	public void OnCutscenesButtonClick()
	{
		GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
		
		if(curState != null)
		{
			curState.GoToCutscenesState();
		}
		else
		{
			GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
			GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().GoToCutscenesState();
		}
	}

	public void OnTestButtonClick()
	{
		// Sandbox level with all three difficulty values Easy, loaded as level_0; the -1 argument
		// is passed unchanged, as in every level button.
		LevelParams levelParams = new LevelParams(LevelSelection.Sandbox, -1, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Easy);

		GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
		if (curState != null)
		{
			curState.LoadGame(levelParams, LevelIndex.level_0);
		}
		else
		{
				GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
				GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_0);
		}
	}

	public void OnUnlockButtonClick()
	{
		// Sets the saved unlock level to 12 and refreshes the buttons; since indices 0 to 12 are
		// enabled, this covers up to 13 buttons.
		Preferences.LastLevelUnlocked = 12;
		
		DisableButtons();
	}

	/// <summary>
	/// Level buttons 1 to 12 load level_0 to level_11 in order, each with its own LevelSelection
	/// and three difficulty values; apart from those values every handler repeats the same
	/// load-or-swap steps.
	/// </summary>
	public void OnButton1Click()
	{
		// PoliceState with all three difficulties Easy.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.PoliceState, -1, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Easy);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_0);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_0);
        }
    }
	
	public void OnButton2Click()
	{
		// ChildrensDrawing with all Easy, loaded as level_1.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.ChildrensDrawing, -1, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Easy);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_1);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_1);
        }
	}
	
	public void OnButton3Click()
	{
		// DestroyedBuilding with the third difficulty raised to Medium.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.DestroyedBuilding, -1, DifficultyType.Easy, DifficultyType.Easy, DifficultyType.Medium);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_2);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_2);
        }
	}
	
	public void OnButton4Click()
	{
		// AdvertisingComplex with the second and third difficulties Medium.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.AdvertisingComplex, -1, DifficultyType.Easy, DifficultyType.Medium, DifficultyType.Medium);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_3);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_3);
        }
	}

	public void OnButton5Click()
	{
		// PoliceState returns here with every difficulty Medium.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.PoliceState, -1, DifficultyType.Medium, DifficultyType.Medium, DifficultyType.Medium);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_4);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_4);
        }
	}

	public void OnButton6Click()
	{
		// AdvertisingComplex with the last two difficulties Hard.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.AdvertisingComplex, -1, DifficultyType.Medium, DifficultyType.Hard, DifficultyType.Hard);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_5);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_5);
        }
	}

	public void OnButton7Click()
	{
		// DestroyedBuilding with Medium, Medium, Hard.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.DestroyedBuilding, -1, DifficultyType.Medium, DifficultyType.Medium, DifficultyType.Hard);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_6);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_6);
        }
	}

	public void OnButton8Click()
	{
		// ChildrensDrawing with all Medium, loaded as level_7.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.ChildrensDrawing, -1, DifficultyType.Medium, DifficultyType.Medium, DifficultyType.Medium);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_7);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_7);
        }
	}

	public void OnButton9Click()
	{
		// PoliceState with all three difficulties Hard.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.PoliceState, -1, DifficultyType.Hard, DifficultyType.Hard, DifficultyType.Hard);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_8);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_8);
        }
	}

	public void OnButton10Click()
	{
		// Same LevelSelection and difficulties as button 8; only the level index differs, level_9.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.ChildrensDrawing, -1, DifficultyType.Medium, DifficultyType.Medium, DifficultyType.Medium);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_9);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_9);
        }
	}

	public void OnButton11Click()
	{
		// DestroyedBuilding with all Hard, loaded as level_10.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.DestroyedBuilding, -1, DifficultyType.Hard, DifficultyType.Hard, DifficultyType.Hard);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_10);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_10);
        }
	}

	public void OnButton12Click()
	{
		// AdvertisingComplex with all Hard, loaded as level_11, the last level button.
		LevelParams levelParams = new LevelParams(/*smallest*/ LevelSelection.AdvertisingComplex, -1, DifficultyType.Hard, DifficultyType.Hard, DifficultyType.Hard);
		
        GameState.LockedInStates.StoryCampaignState curState = GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>();
        if (curState != null)
        {
            curState.LoadGame(levelParams, LevelIndex.level_11);
        }
        else
        {
            GameFlowManager.Instance.SwapTopState(new GameState.LockedInStates.StoryCampaignState());
            GameFlowManager.Instance.GetCurrentStateAs<GameState.LockedInStates.StoryCampaignState>().LoadGame(levelParams, LevelIndex.level_11);
        }
	}
}
