// The scene, made in code as Unity's scene file would: the objects, their components and fields,
// the animator clips with the times of their events, and the UnityEvents those events call.
using System;
using System.Linq;
using System.Reflection;
using Alledor;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;

public static class Scene
{
    /// <summary>
    /// Player.Load runs this for level 0. Every later level load destroys all objects and runs it
    /// again, so it must build the whole scene each time and keep nothing from the last run.
    /// </summary>
    public static void Build()
    {
        // Each MonoBehaviour added here joins the player's list in the order of these lines, so
        // Awake, Start and Update reach them in that order, with GameManager first.
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();

        var postProcessManager = new GameObject("PostProcessManager").AddComponent<PostProcessManager>();
        var volume = postProcessManager.gameObject.AddComponent<PostProcessVolume>();
        volume.profile = new PostProcessProfile();
        volume.profile.AddSettings<Vignette>();
        volume.profile.AddSettings<LensDistortion>();
        volume.profile.AddSettings<ColorGrading>();
        volume.profile.AddSettings<Grain>();
        Set(postProcessManager, "m_postProcessVolume", volume);

        var uiManager = new GameObject("UIManager").AddComponent<UIManager>();
        // UIManager picks a panel by (int)PanelType, so each panel's place in this array must
        // equal its enum value. Pause and Lose use plain Panel.
        Set(uiManager, "m_panels", new[] { Panel<MainPanel>("Main"), Panel<GamePanel>("Game"), Panel<Panel>("Pause"), Panel<EndPanel>("End"), Panel<Panel>("Lose") });

        var audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();
        Set(audioManager, "m_ambientClips", Clips<AmbientSFXType>());
        Set(audioManager, "m_clownClips", Clips<ClownSFXType>());
        Set(audioManager, "m_casualClips", Clips<CasualSFXType>());
        Set(audioManager, "m_playerClips", Clips<PlayerSFXType>());
        Set(audioManager, "m_sumClip", new AudioClip { name = "Sum" });
        // Heartbeat and clock loop and play their own clip through Play. The ambient and voice
        // sources only serve one-shots of other clips.
        Set(audioManager, "m_ambientSource", Source("Ambient", false));
        Set(audioManager, "m_voiceSource", Source("Voice", false));
        Set(audioManager, "m_heartbeatSource", Source("Heartbeat", true));
        Set(audioManager, "m_clockSource", Source("Clock", true));

        // The clown's clips call UnityEvents by index: ShootCasual 0, Threaten 1, Play 2 to 4,
        // ShootPlayer 5 and 6.
        var clown = Character<ClownEvents>("Clown",
            Event(gameManager.ShootOnCasual, postProcessManager.SaturationEffect),
            Event(gameManager.ThreatOnPlayer, postProcessManager.VignetteEffect),
            Event(gameManager.SetupFrame, postProcessManager.GrainEffect),
            Event(gameManager.CanPlay),
            Event(gameManager.StartTimer),
            Event(gameManager.PreShootPlayer, postProcessManager.LensDistortionEffect),
            Event(gameManager.ShootOnPlayer));
        Animator clownAnimator = clown.GetComponent<Animator>();
        // Each entry is a time in seconds, a method and an argument. At that time, on scaled time,
        // the Animator sends TriggerUnityEvent with the index to every component of the clown. For
        // example, ShootCasual reaches UnityEvents[0] 0.2 s after its trigger.
        clownAnimator.clips["ShootCasual"] = new (float, string, object)[] { (0.2f, "TriggerUnityEvent", 0) };
        clownAnimator.clips["Threaten"] = new (float, string, object)[] { (1f, "TriggerUnityEvent", 1) };
        // Play fires index 2 at once, inside the SetTrigger call. It fires index 3 after 1.5 s and
        // index 4 after 1.5 s more, since each wait is the gap since the previous event.
        clownAnimator.clips["Play"] = new (float, string, object)[] { (0f, "TriggerUnityEvent", 2), (1.5f, "TriggerUnityEvent", 3), (3f, "TriggerUnityEvent", 4) };
        clownAnimator.clips["ShootPlayer"] = new (float, string, object)[] { (0.5f, "TriggerUnityEvent", 5), (2f, "TriggerUnityEvent", 6) };

        var casual = Character<CasualEvents>("Casual");

        var player = Character<PlayerEvents>("Player", Event(gameManager.DiceThrown));
        // ThrowDice calls DiceThrown, the player's only event, 0.4 s after the trigger.
        player.GetComponent<Animator>().clips["ThrowDice"] = new (float, string, object)[] { (0.4f, "TriggerUnityEvent", 0) };

        var brain = new GameObject("Brain").AddComponent<CinemachineBrain>();
        var menuCam = new GameObject("MenuCam").AddComponent<CinemachineVirtualCamera>();
        var resizer = menuCam.gameObject.AddComponent<VCamera2DResizer>();
        Set(resizer, "camera", menuCam);
        Set(resizer, "largestResizeMode", VCamera2DResizer.ResizeMode.Zoom);
        Set(resizer, "narrowResizeMode", VCamera2DResizer.ResizeMode.Zoom);
        var fpsCam = new GameObject("FPSCam").AddComponent<CinemachineVirtualCamera>();
        fpsCam.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();

        Transform deathCam = new GameObject("DeathPose").transform;
        deathCam.position = new Vector3(0f, 0.3f, -1f);
        deathCam.rotation = new Quaternion(0.38f, 0f, 0f, 0.92f);
        Transform frame = new GameObject("Frame").transform;
        frame.position = new Vector3(0f, 1.5f, 2f);
        Transform frameBase = new GameObject("FrameBase").transform;
        frameBase.position = new Vector3(0f, 4f, 2f);
        frameBase.rotation = new Quaternion(0f, 0f, 0.26f, 0.97f);

        var diceBase = new GameObject("DiceBase").transform;
        var dicePrefab = new GameObject("Dice").AddComponent<Dice>();
        Set(dicePrefab, "m_textMeshFace", dicePrefab.gameObject.AddComponent<TextMeshPro>());
        // Asset takes Dice out of the frame loop, so the template never wakes or updates. It must
        // come after the Dice component is added, because MonoBehaviours added later would still
        // join. Copies made by Instantiate each get their own m_textMeshFace, since references
        // inside a copy are remapped.
        Player.Asset(dicePrefab.gameObject);

        var room = new GameObject("Room");
        new GameObject("Walls").transform.parent = room.transform;
        new GameObject("Table").transform.parent = room.transform;
        GameObjectUtils.SetStaticRecursively(room);

        Set(gameManager, "m_clownEvents", clown);
        Set(gameManager, "m_casualEvents", casual);
        Set(gameManager, "m_playerEvents", player);
        Set(gameManager, "m_cinemachineBrain", brain);
        Set(gameManager, "m_cinemachineMenuCam", menuCam);
        Set(gameManager, "m_cinemachineFPSCam", fpsCam);
        Set(gameManager, "m_deathCamTransform", deathCam);
        Set(gameManager, "m_frameTransform", frame);
        Set(gameManager, "m_frameBaseTransform", frameBase);
        Set(gameManager, "m_textMeshSum", Text("Sum", true));
        Set(gameManager, "m_textMeshNumToGet", Text("Goal", true));
        Set(gameManager, "m_dicePrefab", dicePrefab);
        Set(gameManager, "m_diceBaseTransform", diceBase);
        // Text hides these two at build time. SetActive logs only a change, so each logs "hidden"
        // once.
        Set(gameManager, "m_textMeshTimer", Text("Timer", false));
        Set(gameManager, "m_textMeshPLAY", Text("PLAY", false));
    }

    // Sets a serialized field, as Unity does from the scene file.
    private static void Set(object target, string field, object value)
    {
        // GetField with NonPublic does not see a private field of a base class, so the loop climbs
        // BaseType until a class declares the name. A name that no class declares ends at a null
        // type and throws NullReferenceException, and public fields are never found.
        Type type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic) == null) type = type.BaseType;
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// Set finds m_canvasGroup on T or any of its base classes, so a Panel subclass gets it too.
    /// </summary>
    private static Panel Panel<T>(string name) where T : Panel, new()
    {
        var panel = new GameObject(name).AddComponent<T>();
        Set(panel, "m_canvasGroup", panel.gameObject.AddComponent<CanvasGroup>());
        return panel;
    }

    /// <summary>
    /// Enum.GetNames lists names by value, so the clip at position i is named after the member with
    /// the i-th value. AudioManager's (int)type index matches that position only when the members
    /// are numbered 0, 1, 2 and so on.
    /// </summary>
    private static AudioClip[] Clips<T>() where T : Enum
    {
        return Enum.GetNames(typeof(T)).Select(_name => new AudioClip { name = _name }).ToArray();
    }

    private static AudioSource Source(string name, bool loop)
    {
        var source = new GameObject(name).AddComponent<AudioSource>();
        source.loop = loop;
        source.clip = new AudioClip { name = name };
        return source;
    }

    /// <summary>
    /// T is added before the Animator, and GetComponent returns the first match, so the result is
    /// T. events[i] becomes UnityEvents[i], the index that the clips send.
    /// </summary>
    private static T Character<T>(string name, params UnityEvent[] events) where T : MonoBehaviour, new()
    {
        var character = new GameObject(name);
        Set(character.AddComponent<T>(), "m_animator", character.AddComponent<Animator>());
        if (events.Length > 0) character.AddComponent<AnimationEvent>().UnityEvents = events;
        return character.GetComponent<T>();
    }

    /// <summary>
    /// Listeners run in the order given, so the first clown event calls ShootOnCasual before
    /// SaturationEffect.
    /// </summary>
    private static UnityEvent Event(params Action[] calls)
    {
        var unityEvent = new UnityEvent();
        foreach (Action call in calls) unityEvent.AddListener(call);
        return unityEvent;
    }

    private static TextMeshPro Text(string name, bool shown)
    {
        var text = new GameObject(name).AddComponent<TextMeshPro>();
        text.gameObject.SetActive(shown);
        return text;
    }
}
