/*
 * Boots the game in the shared test world and checks its first steps. The start scene's Startup
 * creates each manager once, replaces a default player name and seed, saves the seed and picks a
 * language on a first run, then keeps them on a later run. LoadingState shows the splash after a
 * delay, and its start button leads to onboarding or the main menu. The back key requests quit.
 * Tests in the "World" collection share one world and run one after another, so engine settings
 * that a test changes are put back before it ends.
 */
using System.IO;
using System.Reflection;
using GameState.LockedInStates;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot to the splash: Startup's work when the start scene loads, then LoadingState's splash and
/// the way on from it.
/// </summary>
[Collection("World")]
public class BootTests
{
    [Fact]
    public void Startup_NumbersDefaultNameOnWindows_SavesNewSeed_SetsLanguage_CreatesManagers_OnlyOnce()
    {
        // The start scene's Startup already made the managers, one each.
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<UIManager>());
        Assert.Single(Object.FindObjectsOfType<GameManager>());
        Assert.Single(Object.FindObjectsOfType<LifelinePlayer>());
        Assert.Single(Object.FindObjectsOfType<DebugManager>());
        Assert.Single(Object.FindObjectsOfType<GameFlowManager>());

        // An English Windows player with a default name, a known seed and no language starts the game.
        RuntimePlatform platform = EngineHost.Platform;
        SystemLanguage language = EngineHost.SystemLanguage;
        EngineHost.Platform = RuntimePlatform.WindowsPlayer;
        EngineHost.SystemLanguage = SystemLanguage.English;
        // A myPlayer name, a negative seed and an empty language are the inputs Startup must
        // replace; each assertion after the block checks one of these replacements.
        Preferences.PlayerName = "myPlayer";
        Preferences.RandomSeed = -5;
        Preferences.Language = "";
        GameObject startup = new GameObject("Startup");
        // IsInitialized is a private static flag on Startup, reached by reflection. Clearing it
        // makes this component act as at the first scene load, while the later Startup, run
        // without the reset, acts as a repeat load.
        FieldInfo initialized = typeof(Startup).GetField("IsInitialized", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            // As at the game's first scene load.
            initialized.SetValue(null, false);
            // No frame runs between this call and the assertions below, so everything they check
            // is done while the component is being added.
            startup.AddComponent<Startup>();
        }
        finally
        {
            EngineHost.Platform = platform;
            EngineHost.SystemLanguage = language;
            Object.Destroy(startup);
        }

        // Substring(6) takes the digits after "Player". For example, Player4217 gives 4217, which
        // must lie in 3001..5999.
        Assert.Matches("^Player[0-9]{4}$", Preferences.PlayerName);
        Assert.InRange(int.Parse(Preferences.PlayerName.Substring(6)), 3001, 5999);
        // The negative seed has been replaced by one in 0..int.MaxValue-1. It also appears in
        // PlayerPrefs.txt under the persistent data path, so it was written to disk and not only
        // held in memory.
        Assert.InRange(Preferences.RandomSeed, 0, int.MaxValue - 1);
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"));
        Assert.Contains(Preferences.RandomSeed.ToString(), saved);
        // With no saved language and English as the system language, the choice is English(US),
        // both in the stored preference and in the localization manager.
        Assert.Equal("English(US)", Preferences.Language);
        Assert.Equal("English(US)", LocalizationManager.CurrentLanguage);
        // Still the same managers.
        Assert.Single(Object.FindObjectsOfType<GameManager>());

        // A later scene load's Startup keeps the saved name and seed.
        string name = Preferences.PlayerName;
        long seed = Preferences.RandomSeed;
        // Only the platform is set again. IsInitialized keeps the value the first Startup left,
        // and the name and seed are not reset, so the equal values afterwards show that a repeat
        // load keeps them.
        EngineHost.Platform = RuntimePlatform.WindowsPlayer;
        GameObject again = new GameObject("Startup");
        try
        {
            again.AddComponent<Startup>();
        }
        finally
        {
            EngineHost.Platform = platform;
            Object.Destroy(again);
        }
        Assert.Equal(name, Preferences.PlayerName);
        Assert.Equal(seed, Preferences.RandomSeed);
    }

    [Fact]
    public void LoadingState_ShowsSplashAfterASecond_StartGoesToOnboardingThenMainMenu()
    {
        GameFlowManager flow = GameFlowManager.Instance;
        UIManager ui = UIManager.Instance;
        // The player's tutorial flag is read here and written back at the end of the test.
        bool finishedTutorial = Preferences.GetHasFinishedTutorial();
        // Switching the UI to Game gives a known panel, so the check 0.5 s after the swap can show
        // that the splash has not appeared yet.
        EngineHost.RunSeconds(1.1f);
        ui.SwitchToState(UIManager.UIState.Game);

        Preferences.SetHasFinishedTutorial(false);
        flow.SwapToState(new LoadingState());
        // At 0.5 s after the swap the UI is still on Game, and by 1.1 s it is on Splash, which
        // places the splash delay between those two times.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(UIManager.UIState.Game, ui.GetCurrentState());
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(UIManager.UIState.Splash, ui.GetCurrentState());
        SplashPanel splash = (SplashPanel)ui.GetPanelForState(UIManager.UIState.Splash);
        Assert.True(splash.gameObject.activeInHierarchy);

        // Invoking onClick runs the button's listeners directly, with no pointer input. With the
        // tutorial unfinished, start leads to OnboardingState.
        splash.startButton.onClick.Invoke();
        Assert.True(flow.IsInState<OnboardingState>());
        Assert.Equal(UIManager.UIState.Onboarding, ui.GetCurrentState());

        // A player who finished the tutorial goes straight to the main menu.
        Preferences.SetHasFinishedTutorial(true);
        // A fresh LoadingState again needs the full delay. The same SplashPanel reference still
        // works afterwards, so the panel is reused, not recreated.
        flow.SwapToState(new LoadingState());
        EngineHost.RunSeconds(1.1f);
        splash.startButton.onClick.Invoke();
        Assert.True(flow.IsInState<MainMenuState>());
        Assert.Equal(UIManager.UIState.MainMenu, ui.GetCurrentState());
        Preferences.SetHasFinishedTutorial(finishedTutorial);
    }

    [Fact]
    public void BackKey_PressedForAFrame_AsksTheApplicationToQuit()
    {
        // The first frame, with no input, shows that no quit is requested on its own. PressKey
        // makes Escape read as pressed on the next frame, and that single frame is enough for the
        // quit request.
        EngineHost.Frame();
        Assert.False(EngineHost.QuitRequested);
        Input.PressKey(KeyCode.Escape);
        EngineHost.Frame();
        Assert.True(EngineHost.QuitRequested);
    }
}
