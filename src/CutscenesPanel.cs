/*
 * Lists cutscene buttons and enables only those the player has unlocked. Each button click goes to
 * the current cutscenes state with a fixed level index. Show refreshes this gating every time the
 * panel appears, and the back button returns through the same state.
 */
using GameState.LockedInStates;
using UnityEngine;
using UnityEngine.UI;

public class CutscenesPanel : BasePanel
{
    /// <summary>
    /// Gating goes by array position: only the first LastLevelUnlocked elements are enabled.
    /// </summary>
    public Button[] lvlButtons;

    /// <summary>
    /// Disables every button, then re-enables the first LastLevelUnlocked of them, capped at the
    /// array length. With 3 unlocked, elements 0 to 2 become clickable. A count of zero or less
    /// leaves them all disabled.
    /// </summary>
    void DisableButtons()
    {
        for (int i = 0; i < lvlButtons.Length; i++)
        {
            lvlButtons[i].interactable = false;
        }

        for (int i = 0; (i < Preferences.LastLevelUnlocked) && (i < lvlButtons.Length); i++)
        {
            lvlButtons[i].interactable = true;
        }
    }
    
    public override void Show()
    {
        this.DisableButtons();
    }

    public void OnBackButtonClick()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().Back();
    }

    /// <summary>
    /// There is one handler per button, and ButtonN passes LevelIndex.level_(N-1). All of them
    /// assume the current game state is a CutscenesState.
    /// </summary>
    public void OnButton1Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_0);
    }
    public void OnButton2Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_1);
    }
    public void OnButton3Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_2);
    }
    public void OnButton4Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_3);
    }
    public void OnButton5Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_4);
    }
    public void OnButton6Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_5);
    }
    public void OnButton7Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_6);
    }
    public void OnButton8Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_7);
    }
    public void OnButton9Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_8);
    }
    public void OnButton10Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_9);
    }
    public void OnButton11Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_10);
    }
    public void OnButton12Click()
    {
        GameFlowManager.Instance.GetCurrentStateAs<CutscenesState>().LoadCutscene(LevelIndex.level_11);
    }
}
