/*
 * xUnit tests that drive the whole game frame by frame through Player and read the Console as a
 * log of what the game shows and plays. Private state is read by reflection through Get. Each test
 * gets a new class instance: the constructor redirects the Console, subscribes to GameManager's
 * state events, loads the scene and runs one frame, and Dispose undoes the redirect and the
 * subscriptions. Tests run one at a time because the Console, the static events,
 * GameManager.Instance and Time.timeScale are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alledor;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the scene as the program does and plays it through the stand-in player; the
/// console, the game's screen and speaker, is read back.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Holds every line written during one test, including the lines written while the scene loads.
    /// </summary>
    private readonly StringWriter m_console = new StringWriter();
    /// <summary>
    /// Every state passed to OnGameStateEnter, in order.
    /// </summary>
    private readonly List<GameState> m_entered = new List<GameState>();
    private readonly List<GameState> m_exited = new List<GameState>();
    /// <summary>
    /// Read when the fields are initialised, before the constructor redirects the Console, so
    /// Dispose can put back the real writer.
    /// </summary>
    private readonly TextWriter m_out = Console.Out;

    public GameTests()
    {
        // Redirect and subscribe before loading, so the first MainScreen entry and the exit from
        // None are already recorded when the test body starts.
        Console.SetOut(m_console);
        GameManager.OnGameStateEnter += m_entered.Add;
        GameManager.OnGameStateExit += m_exited.Add;
        Player.Load(Scene.Build);
        Player.Step(0.02f);
    }

    public void Dispose()
    {
        // Removing the same method-group delegates matches them by method and target, so the next
        // test's lists don't keep growing from these static events.
        GameManager.OnGameStateEnter -= m_entered.Add;
        GameManager.OnGameStateExit -= m_exited.Add;
        Console.SetOut(m_out);
    }

    /// <summary>
    /// Re-read on every use, because a restart replaces the instance.
    /// </summary>
    private static GameManager Game => GameManager.Instance;

    private static T Get<T>(object target, string field)
    {
        // GetField with NonPublic doesn't return private fields that are declared on a base class,
        // so the loop climbs the hierarchy until some type declares the field. The field must
        // exist somewhere in the chain, and T must be its exact type.
        Type type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
        return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static void Play(float seconds)
    {
        // Steps of 0.05 s until the sum reaches the target, so Play(1.5f) runs about 30 frames;
        // float rounding of t can add one more.
        for (float t = 0f; t < seconds; t += 0.05f) Player.Step(0.05f);
    }

    private static void Press(KeyCode key)
    {
        // One short frame with the key down, so a press lasts exactly one frame.
        Player.Step(0.02f, key);
    }

    /// <summary>
    /// Built afresh from the whole log on each read. The log ends with a newline, so the last
    /// element is empty. For "a\nb\n" the result is ["a","b",""], and Length - 1 = 2 is the index
    /// the next written line will take.
    /// </summary>
    private string[] Lines => m_console.ToString().Split(Environment.NewLine);

    // Each line is on the console, in this order, after the lines already on it before the call.
    private void AssertInOrder(int from, params string[] lines)
    {
        int at = from;
        foreach (string line in lines)
        {
            // The search resumes at the previous match rather than after it, so two identical
            // expected lines can match the same console line.
            at = Array.IndexOf(Lines, line, at);
            Assert.True(at >= 0, "missing, or out of order: " + line);
        }
    }

    /// <summary>
    /// Indexed by the enum's integer value, so the order of m_panels must follow PanelType.
    /// </summary>
    private static Panel PanelOf(PanelType type) => Get<Panel[]>(UIManager.Instance, "m_panels")[(int)type];

    /// <summary>
    /// A panel that is active but still fading has alpha below 1 and counts as not shown.
    /// </summary>
    private static bool Shown(PanelType type) => PanelOf(type).gameObject.activeSelf && Get<CanvasGroup>(PanelOf(type), "m_canvasGroup").alpha == 1f;

    private static int Goal => Get<int>(Game, "m_numToGet");

    private static float HeartbeatPitch => Get<AudioSource>(AudioManager.Instance, "m_heartbeatSource").pitch;

    private static CinemachineBasicMultiChannelPerlin Noise => Get<CinemachineBasicMultiChannelPerlin>(Game, "m_noiseSettings");

    // From the main screen through the intro to the running timer.
    private void StartRound()
    {
        // Mouse0 leaves the main screen. The 23 s cover the whole intro, which ends with "Timer:
        // 00:59" (see LeftButtonStartsIntroThenPlay).
        Press(KeyCode.Mouse0);
        Play(23f);
        Assert.True(Get<bool>(Game, "m_canThrow"));
    }

    [Fact]
    public void MainScreenShowsGoalAndSum()
    {
        Play(0.6f);
        // InRange is inclusive at both ends.
        Assert.InRange(Goal, 11, 28);
        AssertInOrder(0, "Goal: GOAL : GET " + Goal + " MORE = DEATH", "Sum: SUM 0", "Main shown", "sound: Whispers");
        Assert.True(Shown(PanelType.Main));
        // The menu camera's priority of 11 beats the FPS camera's 10, so the menu camera is live.
        // Starting a round raises the FPS camera to 11.
        Assert.Equal(11, Get<CinemachineVirtualCamera>(Game, "m_cinemachineMenuCam").Priority);
        Assert.Equal(10, Get<CinemachineVirtualCamera>(Game, "m_cinemachineFPSCam").Priority);
        Assert.False(Cursor.visible);
        Assert.Equal(new[] { GameState.MainScreen }, m_entered);
        Assert.Equal(new[] { GameState.None }, m_exited);
    }

    [Fact]
    public void LeftButtonStartsIntroThenPlay()
    {
        Press(KeyCode.Mouse0);
        // The state changes within the same frame as the click, before any Play.
        Assert.Equal(GameState.InGame, Game.GameState);
        Assert.Equal(GameState.MainScreen, m_exited.Last());
        Assert.Equal(11, Get<CinemachineVirtualCamera>(Game, "m_cinemachineFPSCam").Priority);
        Play(4f);
        // Four seconds into the intro, the camera shake and the heartbeat are already raised.
        // TimeOut and ReachingTheGoal check how they change later.
        Assert.True(Noise.m_AmplitudeGain > 1f);
        Assert.Equal(1.5f, HeartbeatPitch);
        Play(19f);
        Assert.False(PanelOf(PanelType.Main).gameObject.activeSelf);
        Assert.True(Shown(PanelType.Game));
        AssertInOrder(0, "Game shown", "Clown: Clap True", "sound: Clap", "Clown: Clap False", "sound: Fart", "Clown: ShootCasual",
            "sound: Scream", "Casual: Die", "sound: Piano", "sound: Breath", "Casual: Laugh", "Clown: Threaten", "sound: Fear",
            "sound: Suspens", "Clown: Play", "PLAY: PLAY", "Timer: 00:59");
        // The frame is back at its base position once the intro ends.
        Assert.Equal(Get<Vector3>(Game, "m_frameBasePos"), Get<Transform>(Game, "m_frameTransform").position);
    }

    [Fact]
    public void DiceAddAndSubtractUntilTheGoal()
    {
        StartRound();
        // Thrown dice become children of this transform. Enumerating a Transform yields its
        // children, hence Cast<Transform>().
        Transform diceBase = Get<Transform>(Game, "m_diceBaseTransform");

        Press(KeyCode.Q);
        Play(1.5f);
        Dice dice = diceBase.Cast<Transform>().Single().GetComponent<Dice>();
        string face = Get<TextMeshPro>(dice, "m_textMeshFace").text;
        // Q throws a negative die and E a positive one.
        Assert.Matches("^-[1-6]$", face);
        // The sum starts at 0, so it equals the first face. For example, "-4" gives "SUM -4",
        // which stays below any goal from 11 to 28.
        AssertInOrder(0, "Player: ThrowDice", "sound: DiceHit", "Dice: " + face, "sound: DiceStop", "Sum: SUM " + face, "sound: Sum");

        // Below the goal the round goes on and the next die may be thrown.
        Assert.Equal(GameState.InGame, Game.GameState);
        Press(KeyCode.E);
        Play(1.5f);
        // The first die stays in place, so a second throw makes two children.
        Assert.Equal(2, diceBase.Cast<Transform>().Count());
        Assert.Matches("^\\+[1-6]$", Get<TextMeshPro>(diceBase.Cast<Transform>().Last().GetComponent<Dice>(), "m_textMeshFace").text);
    }

    [Fact]
    public void OneDieAtATime()
    {
        StartRound();
        Press(KeyCode.E);
        Press(KeyCode.E);
        Press(KeyCode.Q);
        Play(1.5f);
        // Three presses in consecutive frames, before the first die settles, produce a single
        // throw.
        Assert.Single(Lines, "Player: ThrowDice");
    }

    [Fact]
    public void ReachingTheGoalWins()
    {
        StartRound();
        // The index where the first line after this point will land; see Lines.
        int from = Lines.Length - 1;
        // The sum is 0, so recording Goal lands exactly on the goal.
        Game.RecordDice(Goal);
        Play(1f);
        Assert.Equal(GameState.EndScreen, Game.GameState);
        AssertInOrder(from, "Sum: SUM " + Goal, "sound stops: Clock", "Clown: Disbelief", "sound: Bell", "End shown");
        // The clock stops with the win, so no timer line is written after it.
        Assert.DoesNotContain(Lines.Skip(from), line => line.StartsWith("Timer:"));
        // The heartbeat pitch and camera shake are back to 1.
        Assert.Equal(1f, HeartbeatPitch);
        Assert.Equal(1f, Noise.m_AmplitudeGain);
        Assert.True(Shown(PanelType.End));
    }

    [Fact]
    public void PassingTheGoalGetsThePlayerShot()
    {
        StartRound();
        int from = Lines.Length - 1;
        // One more than the goal overshoots. The 4 s let the shooting sequence reach the lose
        // screen.
        Game.RecordDice(Goal + 1);
        Play(4f);
        Assert.Equal(GameState.LoseScreen, Game.GameState);
        Assert.Equal(0.09f, Get<TextMeshPro>(Game, "m_textMeshSum").color.g, 2);
        AssertInOrder(from, "sound stops: Clock", "sound: Metal", "Clown: ShootPlayer", "sound: Stress", "sound: Fear2",
            "sound stops: Heartbeat", "Lose shown");
        Assert.DoesNotContain(Lines.Skip(from), line => line.StartsWith("Timer:"));
        Transform death = Get<Transform>(Game, "m_deathCamTransform");
        // The live camera has moved to the death camera's position.
        Assert.Equal(death.position, Get<CinemachineBrain>(Game, "m_cinemachineBrain").transform.position);
        Assert.True(Shown(PanelType.Lose));
    }

    [Fact]
    public void TimeOutGetsThePlayerShot()
    {
        StartRound();
        float pitch = HeartbeatPitch;
        Play(10.5f);
        // After 10.5 s the heartbeat pitch is 0.1 higher and the shake gain is 1.75.
        Assert.Equal(pitch + 0.1f, HeartbeatPitch, 3);
        Assert.Equal(1.75f, Noise.m_AmplitudeGain, 3);
        // In total this covers more than the 59 s timer.
        Play(50f);
        AssertInOrder(0, "Timer: 00:59", "Timer: 00:10", "Timer: 00:09", "Timer: 00:00", "sound stops: Clock", "sound: Anvil", "Clown: ShootPlayer");
        Play(3f);
        Assert.Equal(GameState.LoseScreen, Game.GameState);
    }

    [Fact]
    public void PauseStopsTimeAndResumes()
    {
        StartRound();
        string timer = Get<TextMeshPro>(Game, "m_textMeshTimer").text;
        Press(KeyCode.P);
        Play(5f);
        // Play keeps stepping frames, but with timeScale at 0 the timer text doesn't change.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown(PanelType.Pause));
        Assert.Equal(timer, Get<TextMeshPro>(Game, "m_textMeshTimer").text);
        Press(KeyCode.Escape);
        Play(2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(PanelOf(PanelType.Pause).gameObject.activeSelf);
        Assert.NotEqual(timer, Get<TextMeshPro>(Game, "m_textMeshTimer").text);

        // Reaching the end while paused unpauses.
        Press(KeyCode.P);
        // No frame runs between this call and the checks, so RecordDice itself clears the pause.
        Game.RecordDice(Goal);
        Assert.False(Game.isPaused);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseFreezesTheIntro()
    {
        Press(KeyCode.Mouse0);
        Press(KeyCode.P);
        // A pause right after the click holds the intro for 30 s of frames. Once resumed, Fart
        // plays within 4 s.
        Play(30f);
        Assert.DoesNotContain("sound: Fart", Lines);
        Press(KeyCode.P);
        Play(4f);
        Assert.Contains("sound: Fart", Lines);
    }

    [Fact]
    public void RestartReloadsTheMainScreen()
    {
        StartRound();
        GameManager old = Game;
        Game.RecordDice(Goal);
        // Taken after the win, so only lines written by the reload are checked.
        int from = Lines.Length - 1;
        Press(KeyCode.R);
        // One more frame lets the reloaded scene start.
        Player.Step(0.02f);
        // Unity's overloaded == treats a destroyed object as equal to null, even though the
        // reference is kept.
        Assert.True(old == null);
        Assert.NotSame(old, Game);
        Assert.Equal(GameState.MainScreen, Game.GameState);
        AssertInOrder(from, "Goal: GOAL : GET " + Goal + " MORE = DEATH", "Sum: SUM 0", "Main shown");
    }

    [Fact]
    public void FirstSingletonWins()
    {
        GameManager first = Game;
        // A second GameManager is destroyed on its first frame, and Instance keeps the first one.
        GameManager second = new GameObject("GameManager").AddComponent<GameManager>();
        Player.Step(0.02f);
        Assert.Same(first, Game);
        Assert.True(second == null);
    }

    [Fact]
    public void PanelReopenedWhileClosingStaysShown()
    {
        // Reopening 0.2 s into a fade-out still ends fully shown after 1 s.
        UIManager.ClosePanel(PanelType.Main, true);
        Play(0.2f);
        UIManager.OpenPanel(PanelType.Main, true);
        Play(1f);
        Assert.True(Shown(PanelType.Main));
    }

    [Fact]
    public void MoodsRampThenBreathe()
    {
        PostProcessProfile profile = Get<PostProcessProfile>(PostProcessManager.Instance, "m_postProcessProfile");
        profile.TryGetSettings(out ColorGrading colorGrading);
        profile.TryGetSettings(out Grain grain);
        profile.TryGetSettings(out Vignette vignette);
        profile.TryGetSettings(out LensDistortion lensDistortion);
        PostProcessManager.Instance.SaturationEffect();
        PostProcessManager.Instance.GrainEffect();
        PostProcessManager.Instance.LensDistortionEffect();
        // After 0.5 s all three effects are at 0.36. Grain then rises to about 0.41 and falls back
        // to 0.36.
        Play(0.5f);
        Assert.Equal(0.36f, colorGrading.saturation.value, 3);
        Assert.Equal(0.36f, grain.intensity.value, 3);
        Assert.Equal(0.36f, lensDistortion.intensity.value, 3);
        Play(1.5f);
        Assert.Equal(0.41f, grain.intensity.value, 2);
        Play(1.5f);
        Assert.Equal(0.36f, grain.intensity.value, 2);

        PostProcessManager.Instance.VignetteEffect();
        Play(2f);
        // The vignette reaches about 0.55 after 2 s.
        Assert.Equal(0.55f, vignette.intensity.value, 2);
    }

    [Fact]
    public void FramingKeepsTheTargetWidth()
    {
        CinemachineVirtualCamera menuCam = Get<CinemachineVirtualCamera>(Game, "m_cinemachineMenuCam");
        // At 1920x1080 a size of 5 gives a half-width of 5 × 16/9 ≈ 8.89 units.
        Assert.Equal(5f, menuCam.m_Lens.OrthographicSize);
        try
        {
            // The half-width is kept: in portrait 8.89 / (1080/1920) ≈ 15.8, and at 2520x1080 it
            // is 8.89 / 2.33 ≈ 3.81.
            Screen.SetResolution(1080, 1920, true);
            Player.Step(0.02f);
            Assert.Equal(15.8f, menuCam.m_Lens.OrthographicSize, 1);
            Screen.SetResolution(2520, 1080, true);
            Player.Step(0.02f);
            Assert.Equal(3.81f, menuCam.m_Lens.OrthographicSize, 2);
        }
        finally
        {
            // Restored even when an assert fails, so later tests see 16:9 and a size of 5.
            Screen.SetResolution(1920, 1080, true);
        }
    }

    [Fact]
    public void StaticMarkingReachesEveryChild()
    {
        var root = new GameObject("Root");
        var child = new GameObject("Child");
        var grandChild = new GameObject("GrandChild");
        child.transform.parent = root.transform;
        grandChild.transform.parent = child.transform;
        // Only the root is passed in; the call must reach children and grandchildren.
        GameObjectUtils.SetStaticRecursively(root);
        Assert.True(root.isStatic && child.isStatic && grandChild.isStatic);
    }
}
