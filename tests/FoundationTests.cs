/*
 * Checks the game's basic building blocks against a live engine host: the SoundManager singleton,
 * level parameters and their seed, the start-up language choice, and a set of small MonoBehaviours
 * for visuals, cameras and UI. Objects come from Make, which records them so that Dispose destroys
 * whatever is still alive. MakeMainCamera switches other cameras off into a shared list, and
 * Dispose switches them back on only after the test objects are gone. Tests that change global
 * state (Preferences, the system language, the localization language, the random seed) save it
 * first and restore it in a finally block, so later tests in the shared "World" collection start
 * from the same values.
 */
using System.Linq;
using System.Reflection;
using I2.Loc;
using Lifeline.GameRequests.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The game's basic types: Singleton managers, the level parameters and shared seed, the shuffle,
/// the stored preferences and the start-up language choice.
/// </summary>
[Collection("World")]
public class FoundationTests : System.IDisposable
{
    /// <summary>
    /// Every object built through Make, in creation order; Dispose walks this list so no test
    /// leaves objects behind in the shared scene.
    /// </summary>
    private readonly System.Collections.Generic.List<GameObject> made = new System.Collections.Generic.List<GameObject>();

    private GameObject Make(string name, params System.Type[] components)
    {
        GameObject go = new GameObject(name, components);
        made.Add(go);
        return go;
    }

    /// <summary>
    /// Cameras that MakeMainCamera disabled; they stay off for the whole test so Camera.main keeps
    /// resolving to the test camera.
    /// </summary>
    private readonly System.Collections.Generic.List<Camera> switchedOff = new System.Collections.Generic.List<Camera>();

    public void Dispose()
    {
        foreach (GameObject go in made)
        {
            // Unity's overloaded equality makes an object that was already destroyed during the
            // test compare equal to null, so it is skipped here instead of being destroyed twice.
            if (go != null)
            {
                // DestroyImmediate removes the object at once, so the next test does not see it
                // even if no frame runs in between.
                Object.DestroyImmediate(go);
            }
        }
        // The cameras are re-enabled after the test camera is destroyed, so Camera.main goes back
        // to the rig's camera.
        switchedOff.ForEach(c => c.enabled = true);
    }

    /// <summary>
    /// Makes <paramref name="cam"/> Camera.main: the other enabled cameras (the player's head) are
    /// switched off into <paramref name="switchedOff"/>, for the caller to switch on again.
    /// </summary>
    internal static void MakeMainCamera(GameObject cam, System.Collections.Generic.List<Camera> switchedOff)
    {
        // Camera.main returns an enabled camera tagged MainCamera, so every other enabled camera
        // is switched off first; otherwise the lookup could still return the player's head camera.
        foreach (Camera other in Object.FindObjectsOfType<Camera>())
        {
            if (other.enabled)
            {
                other.enabled = false;
                switchedOff.Add(other);
            }
        }
        cam.AddComponent<Camera>();
        cam.tag = "MainCamera";
        // Fails at once if some other enabled MainCamera still wins the lookup.
        Assert.Same(cam, Camera.main.gameObject);
    }

    /// <summary>
    /// Places the camera before it becomes main and records the cameras it displaced in this
    /// instance's list, so Dispose can restore them.
    /// </summary>
    private Transform MainCamera(Vector3 position)
    {
        GameObject cam = Make("TestCamera");
        cam.transform.position = position;
        MakeMainCamera(cam, switchedOff);
        return cam.transform;
    }

    private static void Near(Vector3 expected, Vector3 actual)
    {
        // Compares within 1 mm and puts both vectors in the failure message, because exact float
        // equality would fail on rotation rounding.
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + " got " + actual);
    }
    [Fact]
    public void SoundManager_SingletonKeptAcrossSceneLoad_PlaysMusic_QueuesVoiceOvers_SwitchesLanguage()
    {
        SoundManager manager = Singleton<SoundManager>.Instance;
        Assert.NotNull(manager);
        // The first read of Instance builds a new object with this name, and there is exactly one.
        Assert.Equal("(singleton) SoundManager", manager.gameObject.name);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());

        // With the cached reference gone (first read after a scene put one there), the scene copy is
        // found instead of making a second one.
        typeof(Singleton<SoundManager>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Assert.Same(manager, Singleton<SoundManager>.Instance);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());

        // A control object without any keep-alive: the reload below must destroy it while the
        // manager survives.
        GameObject sceneObject = new GameObject("SceneOnly");
        // SceneManager.LoadScene completes on a later frame, which is why one frame is run before
        // checking.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        EngineHost.Frame();

        // Unity's == null is used because the C# reference still exists after the object is
        // destroyed; Assert.Null would not see it as gone.
        Assert.True(sceneObject == null);
        Assert.True(manager != null);
        Assert.Same(manager, Singleton<SoundManager>.Instance);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());

        // Music follows the stage; queued voice overs play in turn.
        int before = AkSoundEngine.PostedEvents.Count;
        GameObject player = LifelinePlayer.Instance.gameObject;
        manager.StartMusic(false);
        // The test expects stage Progress2 to set the music progression switch on the player's
        // object to PZ3.
        manager.UpdateMusicState(LevelStateTag.Progress2);
        Assert.Equal(AK.SWITCHES.MUSIC_PROGRESSION.SWITCH.PZ3.ToString(), AkSoundEngine.GetSwitch(AK.SWITCHES.MUSIC_PROGRESSION.GROUP.ToString(), player));
        manager.PlayVO("VO_First");
        manager.PlayVO("VO_Second");
        // StartMusic posts the in-game music event, and only the first queued line plays straight
        // away; the second waits.
        Assert.Equal(new object[] { AK.EVENTS.PLAY_INGAME_MUSIC, "VO_First" }, AkSoundEngine.PostedEvents.Skip(before).Select(e => e.Event));
        // Two frames are enough for the first line to end and the queue to move on to VO_Second.
        EngineHost.Frames(2);
        Assert.Equal("VO_Second", AkSoundEngine.PostedEvents.Last().Event);
        // The end of a line that was cut off, or played outside the queue, leaves the queue's
        // playing line in place: the line appended next waits for it.
        manager.PlayVO("VO_Old");
        manager.PlayVO("VO_Now", false, false);
        manager.PlayVO("VO_Next");
        EngineHost.Frame();
        manager.PlayVO("VO_Last");
        // VO_Last is held back behind VO_Next, which is still playing.
        Assert.Equal("VO_Next", AkSoundEngine.PostedEvents.Last().Event);
        // The numeric overload of PlayVO is called here; after its frame, VO_After still waits
        // behind VO_Last.
        manager.PlayVO(7u);
        EngineHost.Frame();
        manager.PlayVO("VO_After");
        Assert.Equal("VO_Last", AkSoundEngine.PostedEvents.Last().Event);
        // Frames let the queue drain before the music stops.
        EngineHost.Frames(3);
        manager.StopMusic();

        // Saved so the language can be switched back at the end and later tests hear the same
        // language.
        string language = Preferences.Language;
        manager.switchLanguage("French(Canada)");
        // The sound engine's current language follows the language string passed to
        // switchLanguage.
        Assert.Equal("French(Canada)", AkSoundEngine.GetCurrentLanguage());
        manager.switchLanguage(language);
    }

    [Fact]
    public void LevelParams_SeedsRandomAndRoundTripsThroughRoomHashtable()
    {
        // The stored seed is global, so it is restored in finally.
        long savedSeed = Preferences.RandomSeed;
        try
        {
            Preferences.RandomSeed = 424242;
            LevelParams master = new LevelParams(LevelSelection.HotelLibrary, 7, DifficultyType.Hard, DifficultyType.Easy, DifficultyType.Medium);
            // Eight draws taken right after construction; Random has been seeded from the stored
            // seed 424242.
            int[] masterDraws = Draw();
            // A second LevelParams built from the same stored seed reseeds Random, so the next
            // eight draws repeat masterDraws.
            new LevelParams(LevelSelection.Sandbox, 3);
            Assert.Equal(masterDraws, Draw());

            // The partner is rebuilt only from the room hashtable, so every field checked below
            // must go through getHashTable.
            LevelParams partner = new LevelParams(master.getHashTable());
            Assert.Equal(LevelSelection.HotelLibrary, partner.selectedLevel);
            Assert.Equal(424242, partner.GameSeed);
            Assert.Equal(7, partner.creatorUserId);
            Assert.Equal(new[] { DifficultyType.Hard, DifficultyType.Easy, DifficultyType.Medium }, new[] { partner.difficultyPuzzle1, partner.difficultyPuzzle2, partner.difficultyPuzzle3 });

            // The puzzles reseed from GameSeed, so the partner draws what the master drew.
            Random.InitState(partner.GameSeed);
            Assert.Equal(masterDraws, Draw());
        }
        finally
        {
            Preferences.RandomSeed = savedSeed;
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so each value lies in 0..999.
    /// </summary>
    private static int[] Draw()
    {
        return Enumerable.Range(0, 8).Select(i => Random.Range(0, 1000)).ToArray();
    }

    /// <summary>
    /// French with nothing stored maps to French(Canada), any other system language falls back to
    /// English(US), and a stored choice wins over the system language.
    /// </summary>
    [Theory]
    [InlineData(SystemLanguage.French, "", "French(Canada)")]
    [InlineData(SystemLanguage.German, "", "English(US)")]
    [InlineData(SystemLanguage.French, "English(US)", "English(US)")]
    public void InitializeLanguage_FromSystemLanguageUnlessChosen(SystemLanguage system, string stored, string expected)
    {
        // All three values are global and are put back in finally, whatever the outcome.
        SystemLanguage savedSystem = EngineHost.SystemLanguage;
        string savedPreference = Preferences.Language;
        string savedCurrent = LocalizationManager.CurrentLanguage;
        try
        {
            EngineHost.SystemLanguage = system;
            Preferences.Language = stored;
            // The current language is first set to the opposite of the expected one, so a passing
            // check proves InitializeLanguage set it rather than a leftover value.
            LocalizationManager.CurrentLanguage = expected == "English(US)" ? "French(Canada)" : "English(US)";

            Constants.InitializeLanguage();

            Assert.Equal(expected, Preferences.Language);
            Assert.Equal(expected, LocalizationManager.CurrentLanguage);
        }
        finally
        {
            EngineHost.SystemLanguage = savedSystem;
            Preferences.Language = savedPreference;
            LocalizationManager.CurrentLanguage = savedCurrent;
        }
    }

    [Fact]
    public void AlphaMaterialAnimation_PulsesBetweenMinimumAndFull_StopRestoresFaintTint()
    {
        GameObject glow = Make("Glow");
        Renderer renderer = glow.AddComponent<MeshRenderer>();
        // Reading renderer.material below makes a per-renderer copy of this shared material, so
        // the tint checks do not touch the shader's shared material.
        renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        AlphaMaterialAnimation pulse = glow.AddComponent<AlphaMaterialAnimation>();
        EngineHost.Frame(0.02f);
        // One frame before StartAnimation: the renderer is hidden and the tint is faint at 0.01
        // alpha.
        Assert.False(renderer.enabled);
        Assert.Equal(0.01f, renderer.material.GetColor("_TintColor").a, 4);

        pulse.StartAnimation();
        Assert.True(renderer.enabled);
        // peak records the first rise above 1; trough is collected only after that, so it measures
        // the fall that follows the overshoot.
        float peak = 0f, trough = 1f;
        bool roseAgain = false;
        float last = 0f;
        // Thirty 0.02 s frames, 0.6 s in all, is enough for a rise, a fall below minimumAlpha and
        // the start of a second rise.
        for (int i = 0; i < 30; i++)
        {
            EngineHost.Frame(0.02f);
            float a = renderer.material.GetColor("_TintColor").a;
            peak = Mathf.Max(peak, a);
            if (peak > 1f)
            {
                trough = Mathf.Min(trough, a);
            }
            // roseAgain becomes true once alpha goes up again after having fallen below
            // minimumAlpha.
            roseAgain |= trough < pulse.minimumAlpha && a > last;
            last = a;
        }
        Assert.True(peak > 1f);
        Assert.True(trough < pulse.minimumAlpha && trough > pulse.minimumAlpha / pulse.animationSpeed);
        Assert.True(roseAgain);

        pulse.StopAnimation();
        Assert.False(renderer.enabled);
        Assert.Equal(0.01f, renderer.material.GetColor("_TintColor").a, 4);
    }

    [Theory]
    [InlineData(10, 2.94f, 31f, 0.82f)]
    [InlineData(15, 2.94f, 31f, 0.82f)]
    [InlineData(-3, 5f, 0f, 2f)]
    public void FlameIntensity_SetsTheFireFromTheClampedLevel(int level, float lifetime, float rate, float lengthScale)
    {
        GameObject fire = Make("Fire");
        ParticleSystem ps = fire.AddComponent<ParticleSystem>();
        ParticleSystemRenderer psr = fire.AddComponent<ParticleSystemRenderer>();
        Flame_Intensity flame = fire.AddComponent<Flame_Intensity>();

        flame.ChangeFlame(level);

        Assert.Equal(lifetime, ps.startLifetime, 4);
        Assert.Equal(rate, ps.emission.rate.constant, 4);
        Assert.Equal(lengthScale, psr.lengthScale, 4);
    }

    [Fact]
    public void LookAtCamera_FacesTheCameraWithItsOffsets_UnlessInactive()
    {
        // With the camera 10 m along +X, facing it means a forward of Vector3.right.
        MainCamera(new Vector3(10f, 0f, 0f));
        LookAtCamera plain = Make("Sign").AddComponent<LookAtCamera>();
        LookAtCamera turned = Make("Turned").AddComponent<LookAtCamera>();
        // An extra 90° about Y turns the camera-facing forward from right to back.
        turned.yPlusRotation = 90f;
        LookAtCamera idle = Make("Idle").AddComponent<LookAtCamera>();
        // An inactive component leaves the identity rotation, so forward stays Vector3.forward.
        idle.isLacActive = false;

        EngineHost.Frames(2); // at least one physics step

        Near(Vector3.right, plain.transform.forward);
        Near(Vector3.back, turned.transform.forward);
        Near(Vector3.forward, idle.transform.forward);
    }

    [Fact]
    public void ControllerIconsLookAt_TurnsAwayFromTheCameraOneRadianPerFrame()
    {
        // The icon turns to face away from the camera, which means forward must end at
        // Vector3.left.
        MainCamera(new Vector3(10f, 0f, 0f));
        Transform icon = Make("Icon").AddComponent<ControllerIconsLookAt>().transform;

        EngineHost.Frame();
        // After one frame the icon has turned 1 rad (57.3°) from forward, so 90° − 57.3° = 32.7°
        // is left to go.
        Assert.Equal(90f - Mathf.Rad2Deg, Vector3.Angle(icon.forward, Vector3.left), 1);
        EngineHost.Frame();
        // The remaining 32.7° is less than one radian, so the second frame reaches Vector3.left
        // exactly.
        Near(Vector3.left, icon.forward);
    }

    [Fact]
    public void UIFollow_HalvesTheCameraAngles_OrFacesAwayFromIt()
    {
        GameObject head = Make("Head");
        head.transform.position = new Vector3(0f, 0f, -5f);
        // Angles 330 and 300 are −30° and −60°; halved, they give the −15° and −30° expected
        // below.
        head.transform.eulerAngles = new Vector3(330f, 300f, 0f);
        UIFollow half = Make("Half").AddComponent<UIFollow>();
        half.Camera = head;
        UIFollow away = Make("Away").AddComponent<UIFollow>();
        away.Camera = head;
        // With LookAt set, the object faces away from the head at (0, 0, −5), so forward becomes
        // +Z.
        away.LookAt = true;

        EngineHost.Frame();

        // Both sides go through Euler angles, so the expected angles are normalised to the same
        // 0..360 form (345, 330, 0).
        Assert.Equal(Quaternion.Euler(-15f, -30f, 0f).eulerAngles, half.transform.eulerAngles);
        Near(Vector3.forward, away.transform.forward);
    }

    [Fact]
    public void ReverseNormals_FlipsNormalsAndWindingOfEverySubMesh()
    {
        GameObject dome = Make("Dome");
        Mesh mesh = new Mesh();
        mesh.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up, Vector3.forward };
        // The normals differ per vertex, so a negation of each one shows in the assertion below.
        mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.forward, Vector3.right };
        mesh.subMeshCount = 2;
        mesh.SetTriangles(new[] { 0, 1, 2 }, 0);
        // The second sub-mesh holds two triangles, so the swap must be done per triangle and not
        // only for the first three indices.
        mesh.SetTriangles(new[] { 1, 2, 3, 0, 2, 3 }, 1);
        dome.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshCollider collider = dome.AddComponent<MeshCollider>();
        dome.AddComponent<ReverseNormals>();

        EngineHost.Frame();

        Assert.Equal(new[] { Vector3.down, Vector3.down, Vector3.back, Vector3.left }, mesh.normals);
        // Each triangle's first two indices are swapped: (0,1,2) becomes (1,0,2), which reverses
        // the winding.
        Assert.Equal(new[] { 1, 0, 2 }, mesh.GetTriangles(0));
        Assert.Equal(new[] { 2, 1, 3, 2, 0, 3 }, mesh.GetTriangles(1));
        // The collider keeps the same Mesh instance that was edited.
        Assert.Same(mesh, collider.sharedMesh);
    }

    [Theory]
    [InlineData(DepthTextureMode.None, DepthTextureMode.Depth)]
    [InlineData(DepthTextureMode.DepthNormals, DepthTextureMode.DepthNormals)]
    public void EnableCameraDepthInForward_TurnsDepthOnOnlyWhenOff(DepthTextureMode before, DepthTextureMode after)
    {
        // Only None changes, to Depth; a mode that is already set, such as DepthNormals, is left
        // as it was.
        GameObject go = Make("Eye", typeof(Camera));
        go.GetComponent<Camera>().depthTextureMode = before;
        go.AddComponent<EnableCameraDepthInForward>();
        EngineHost.Frame();
        Assert.Equal(after, go.GetComponent<Camera>().depthTextureMode);
    }

    [Fact]
    public void BuildPropertiesDisplay_WritesTheBuildDetailsAsRichText()
    {
        GameObject label = Make("BuildLabel", typeof(UnityEngine.UI.Text));
        UnityEngine.UI.Text text = label.GetComponent<UnityEngine.UI.Text>();
        // Rich text is turned off first, so the assertion below proves the component turned it on.
        text.supportRichText = false;
        label.AddComponent<BuildPropertiesDisplay>();

        Assert.True(text.supportRichText);
        Assert.Contains("<b>Version:</b> " + BuildProperties.BuildVersion + "\n", text.text);
        Assert.Contains("<b>Build Type:</b> " + BuildProperties.IsDevelopmentBuild, text.text);
        Assert.Contains("<b>Build Date</b>: " + BuildProperties.BuildDate, text.text);
        // The configuration line ends with a closing color tag, so the text has an opening color
        // tag earlier.
        Assert.Contains("<b>Build Configuration:</b> " + BuildProperties.BuildConfigurationName + "</color>", text.text);
    }

    [Fact]
    public void CreditsPanel_StartsOneHeightBelowAndScrollsUpToZero()
    {
        GameObject content = Make("Content", typeof(RectTransform));
        RectTransform rect = content.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(300f, 200f);
        GameObject panelObject = Make("Credits");
        // A component added to an inactive object gets no Awake or OnEnable, so contentPanel and
        // speed are in place before it starts when the object is turned on.
        panelObject.SetActive(false);
        CreditsPanel panel = panelObject.AddComponent<CreditsPanel>();
        panel.contentPanel = rect;
        panel.speed = 0.5f;

        panelObject.SetActive(true);
        // On enable the content starts one height (200) below zero.
        Assert.Equal(-200f, rect.anchoredPosition.y);

        // A speed of 0.5 moves the content 0.5 × 200 = 100 units per second, so after 1 s it sits
        // at −100.
        EngineHost.RunSeconds(1f, 0.02f);
        Assert.Equal(-100f, rect.anchoredPosition.y, 0);
        EngineHost.RunSeconds(2f, 0.02f);
        // Two more seconds would carry it past zero, but it stops at or just under zero, within
        // one 0.02 s step (2 units).
        Assert.InRange(rect.anchoredPosition.y, -2.01f, 0f);
    }

    [Fact]
    public void GetOrAddComponent_ReturnsTheExistingOne_OrAddsOne()
    {
        GameObject go = Make("Holder");
        Transform t = go.transform;
        // An existing component is returned as is, not added a second time.
        Assert.Same(t, t.GetOrAddComponent<Transform>());
        TransitionHelper added = t.GetOrAddComponent<TransitionHelper>();
        Assert.NotNull(added);
        Assert.Same(added, t.GetOrAddComponent<TransitionHelper>());
        Assert.Single(go.GetComponents<TransitionHelper>());
    }
}
