using System;
using System.Linq;
using GameState.LockedInStates;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("World")]
public class FlowTests
{
    static GameFlowManager Flow { get { return GameFlowManager.Instance; } }
    static UIManager UI { get { return UIManager.Instance; } }

    [Fact]
    public void Probe()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        Console.Error.WriteLine("state " + Flow.CurrentState + " ui " + UI.GetCurrentState() + " tut " + Preferences.GetHasFinishedTutorial());
        EngineHost.RunSeconds(1.2f);
        Console.Error.WriteLine("state " + Flow.CurrentState + " ui " + UI.GetCurrentState() + " ms " + sw.ElapsedMilliseconds);
        sw.Restart();
        EngineHost.RunSeconds(60f);
        Console.Error.WriteLine("60s ms " + sw.ElapsedMilliseconds);
    }
}
