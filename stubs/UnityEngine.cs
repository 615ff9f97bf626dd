// Stand-in for the Unity engine (UnityEngine, UnityEngine.Events): only the members that the game
// calls. The console is the screen and the speaker. Player.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed) && (a is null || b is null);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destruction takes effect at once here. Unity's Object.Destroy waits until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.Cast<Transform>().ToList()) Destroy(child.gameObject);
                go.transform.parent = null;
                go.components.ForEach(c => c.destroyed = true);
                Player.objects.Remove(go);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        /// <summary>Copies the original's object with its children and components; references
        /// inside the copy point to the copy.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            Copy(original is Component c ? c.gameObject : original as GameObject, parent, map);
            foreach (Component copy in map.Values.OfType<Component>())
                for (Type t = copy.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(copy) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(copy, mapped);
            return (T)map[original];
        }

        private static void Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { isStatic = original.isStatic, activeSelf = original.activeSelf };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.position = original.transform.position;
            go.transform.rotation = original.transform.rotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.MemberwiseClone();
                map[c] = go.Add(copy);
                // Copies wake at the next Step here, whereas Unity runs Awake on an active copy
                // inside Instantiate.
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
            }
            foreach (Transform child in original.transform) Copy(child.gameObject, go.transform, map);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool isStatic;
        public bool activeSelf { get; internal set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Player.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            if (value != activeSelf) Console.WriteLine(name + (value ? " shown" : " hidden"));
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Player.behaviours.Add(mb);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the named method on every component that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no component has is skipped silently. Unity's default SendMessage logs
            // an error when nothing receives it.
            foreach (Component c in components.ToList()) c.Call(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Call(string methodName, object value = null)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// The routine starts even on an inactive object, where Unity refuses to start it and logs
        /// an error. It also keeps running when its object is deactivated.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Player.Run(this, routine);
        public void StopCoroutine(Coroutine routine) => Player.coroutines.Remove(routine);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);

        public Transform parent
        {
            get => m_parent;
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                value?.m_children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => m_children.GetEnumerator();
    }

    public sealed class Coroutine
    {
        internal Component owner;
        internal IEnumerator routine;
        internal float wait;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale = 1f;
    }

    public enum KeyCode { None, A, E, P, Q, R, Escape, Mouse0 }

    public static class Input
    {
        internal static KeyCode[] down = new KeyCode[0];
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => down.Contains(KeyCode.Mouse0 + button);
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => s_random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        /// <summary>
        /// The tolerance never falls below 1e-6 here. Unity's scales down with small values, to a
        /// few float epsilons, so values near zero that are equal here can differ in Unity.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static void SetResolution(int width, int height, bool fullscreen) => (Screen.width, Screen.height) = (width, height);
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }

        /// <summary>Loads the level at the end of the frame, as Unity does.</summary>
        public static void LoadLevel(int index) => Player.pendingLevel = index;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector2Int
    {
        public int x { get; set; }
        public int y { get; set; }
        public Vector2Int(int x, int y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);
        /// <summary>
        /// Unlike Unity's Quaternion.Lerp, this neither clamps t nor normalizes the result.
        /// </summary>
        internal static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
        internal static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>A named blank placeholder: the game ships no sound.</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Volume and pitch are ignored and nothing is heard. The line only names the clip, which
        /// Unity would play over this source at that volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine("sound: " + clip.name);

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip.name);
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("sound stops: " + gameObject.name);
        }
    }

    /// <summary>The clips are the scene's data: a trigger's clip fires its events at their times
    /// (scaled time) by SendMessage on this object.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, (float time, string function, object parameter)[]> clips = new Dictionary<string, (float, string, object)[]>();

        /// <summary>
        /// The clip starts within this call, and an event at time 0 fires before it returns.
        /// Unity's Animator acts on a trigger only in its next update, through the controller's
        /// transitions.
        /// </summary>
        public void SetTrigger(string name)
        {
            Console.WriteLine(gameObject.name + ": " + name);
            if (clips.TryGetValue(name, out var events)) Player.Run(this, PlayClip(events));
        }

        /// <summary>
        /// This only logs; no clip here reacts to a bool.
        /// </summary>
        public void SetBool(string name, bool value) => Console.WriteLine(gameObject.name + ": " + name + " " + value);

        private IEnumerator PlayClip((float time, string function, object parameter)[] events)
        {
            float time = 0f;
            foreach (var e in events.OrderBy(e => e.time))
            {
                if (e.time > time) yield return new WaitForSeconds(e.time - time);
                time = e.time;
                gameObject.SendMessage(e.function, e.parameter);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class Header : Attribute
    {
        public Header(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action m_calls;
        public void AddListener(Action call) => m_calls += call;
        public void Invoke() => m_calls?.Invoke();
    }
}
