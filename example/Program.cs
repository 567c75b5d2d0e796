// The start: boots the game as Unity would (GameWorld), runs frames printing the game's log, and
// plays the player's part with the hand controller: when the Splash panel (and then the tutorial's
// end) shows, it aims the controller at the panel's button and clicks. Stops once the main menu
// shows with the video catalogue read (exit code 0), or after a frame limit (exit code 1).
using GameState.LockedInStates;
using UnityEngine;
using UnityEngine.UI;
using Videos;

public static class Program
{
    private const int FrameLimit = 60 * 30;

    public static int Main()
    {
        GameWorld.Boot();
        UIManager.UIState pressedIn = UIManager.UIState.Count;
        while (Time.frameCount < FrameLimit)
        {
            UIManager.UIState state = UIManager.Instance.GetCurrentState();
            if (state == UIManager.UIState.MainMenu && GameFlowManager.Instance.IsInState<MainMenuState>()
                && VideoManager.GetNumberOfVideos(true) > 0)
            {
                System.Console.WriteLine("Example: main menu reached after " + Time.frameCount + " frames ("
                    + Time.time.ToString("0.0") + " s); video catalogue: " + VideoManager.GetNumberOfVideos(true)
                    + " story and " + VideoManager.GetNumberOfVideos(false) + " failure videos");
                return Finish(0);
            }
            // The panel the player sees (FindObjectOfType finds live, active objects only).
            BasePanel panel = Object.FindObjectOfType<BasePanel>();
            if (state != pressedIn && panel != null
                && (state == UIManager.UIState.Splash || state == UIManager.UIState.Onboarding))
            {
                Button button = panel.GetComponentInChildren<Button>();
                System.Console.WriteLine("Example: the player clicks " + button.name + " on the " + state + " panel");
                Click(button);
                pressedIn = state;
            }
            EngineHost.Frame();
        }
        System.Console.WriteLine("Example: the main menu did not show within " + FrameLimit + " frames");
        return Finish(1);
    }

    /// <summary>Stops the backend stand-in and removes this run's persistent data folder.</summary>
    private static int Finish(int exitCode)
    {
        GameWorld.Backend.Stop();
        System.IO.Directory.Delete(EngineHost.PersistentDataPath, true);
        return exitCode;
    }

    /// <summary>
    /// The player points the controller at the button (the controller's pose is the device's) and
    /// clicks the touchpad in its centre: touch, then release with a click.
    /// </summary>
    private static void Click(Button button)
    {
        Transform controller = ControllerLogic.Instance.transform;
        controller.rotation = Quaternion.LookRotation(button.transform.position - controller.position);
        GvrController.IsTouching = true;
        GvrController.TouchPos = new Vector2(0.5f, 0.5f);
        GvrController.TouchDown = true;
        EngineHost.Frame();
        GvrController.IsTouching = false;
        GvrController.TouchUp = true;
        GvrController.ClickButtonUp = true;
        EngineHost.Frame();
    }
}
