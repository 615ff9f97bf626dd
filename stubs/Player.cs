// Stand-in for the Unity player: loads a level from a builder, as Unity loads a scene file, plays
// its frames (Awake, Start, coroutines, Update, tweens) and, in real time, reads the keyboard.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DG.Tweening;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int? pendingLevel;
        private static Action s_level;

        /// <summary>Makes the builder level 0 and loads it, as a fresh start of the player.</summary>
        public static void Load(Action build)
        {
            s_level = build;
            Time.timeScale = 1f;
            LoadLevel(0);
        }

        /// <summary>Every object is destroyed and the level is built again.</summary>
        private static void LoadLevel(int index)
        {
            pendingLevel = null;
            objects.ToList().ForEach(Object.Destroy);
            behaviours.Clear();
            coroutines.Clear();
            Tween.active.Clear();
            Application.loadedLevel = index;
            s_level();
        }

        /// <summary>Keeps the object out of play, as Unity keeps a prefab as an asset.</summary>
        public static void Asset(GameObject prefab) => behaviours.RemoveAll(b => b.gameObject == prefab);

        internal static Coroutine Run(Component owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            if (Advance(coroutine)) coroutines.Add(coroutine);
            return coroutine;
        }

        // Runs the routine to its next yield; false once it has ended.
        private static bool Advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext()) return false;
            coroutine.wait = coroutine.routine.Current is WaitForSeconds w ? w.seconds : 0f;
            return true;
        }

        /// <summary>Plays one frame of the given length; keys are those pressed in it (Mouse0 for
        /// the left button).</summary>
        public static void Step(float seconds, params KeyCode[] keys)
        {
            Input.down = keys;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            behaviours.RemoveAll(b => b.destroyed);
            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour b in live)
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    b.Call("Awake");
                }
            foreach (MonoBehaviour b in live)
                if (b.awoken && !b.started && Enabled(b))
                {
                    b.started = true;
                    b.Call("Start");
                }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c) || !c.owner.destroyed && (c.wait -= Time.deltaTime) > 0f) continue;
                if (c.owner.destroyed || !Advance(c)) coroutines.Remove(c);
            }
            foreach (MonoBehaviour b in live)
                if (b.started && Enabled(b)) b.Call("Update");
            Tween.StepAll();
            if (pendingLevel is int level) LoadLevel(level);
        }

        private static bool Enabled(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Plays in real time. Enter is the left mouse button, Esc and letters their keys;
        /// piped input acts a character a key.</summary>
        public static void Run()
        {
            var keys = new ConcurrentQueue<char>();
            new Thread(() =>
            {
                for (int c; (c = Console.IsInputRedirected ? Console.In.Read() : Console.ReadKey(true).KeyChar) >= 0;) keys.Enqueue((char)c);
            }) { IsBackground = true }.Start();
            Stopwatch clock = Stopwatch.StartNew();
            for (double last = 0; ; Thread.Sleep(15))
            {
                double now = clock.Elapsed.TotalSeconds;
                Step((float)(now - last), keys.TryDequeue(out char c) ? Key(c) : KeyCode.None);
                last = now;
            }
        }

        private static KeyCode Key(char c) =>
            c == '\r' || c == '\n' ? KeyCode.Mouse0 :
            c == '\x1b' ? KeyCode.Escape :
            char.IsLetter(c) && Enum.TryParse(char.ToUpperInvariant(c).ToString(), out KeyCode key) ? key : KeyCode.None;
    }
}
