// Stand-in for the Unity engine, which is not to be had here: only the members the mission
// scripts call, and a plain scene loop (Engine) that calls their messages as Unity does: Awake and
// OnEnable when a scene loads or an object becomes active, Start before the first frame, then each
// frame the coroutines in scaled time and LateUpdate, and OnDisable when a scene unloads. Nothing is
// rendered; sound and vibration write a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public class Object {
        public virtual string name { get; set; }
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public void SetActive(bool value) {
            activeSelf = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Depth first, on active objects only, as Unity searches.
        public T GetComponentInChildren<T>() {
            if (!activeInHierarchy) return default;
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++) {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation;

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                Engine.Refresh(gameObject);
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion {
        public float x, y, z, w;
    }

    public class Behaviour : Component {
        bool isEnabled = true;
        internal bool awoken, onEnabled, started;

        public bool enabled {
            get => isEnabled;
            set { isEnabled = value; Engine.Sync(this); }
        }
    }

    public class MonoBehaviour : Behaviour {
        internal readonly List<(IEnumerator routine, double resumeAt, int frame)> routines = new List<(IEnumerator, double, int)>();

        // Runs the routine to its first yield at once, as Unity does.
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
        public void StopCoroutine(IEnumerator routine) => routines.RemoveAll(r => r.routine == routine);
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The loop Unity runs; the host (the start, the tests) drives it frame by frame.</summary>
    public static class Engine {
        public const float frameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static bool loaded;
        static int frameCount;

        public static void Run(float seconds) {
            for (int i = 0; i < Math.Round(seconds / frameTime); i++) Frame();
        }

        /// <summary>One frame: Start where due, then the host's update (such as a button press),
        /// coroutines, LateUpdate, and at the end a scene load that was asked for. An exception in
        /// any of them is logged and the loop goes on, as in Unity.</summary>
        public static void Frame(Action update = null) {
            frameCount++;
            Time.time += frameTime * Time.timeScale;
            foreach (Behaviour b in Behaviours().Where(b => b.onEnabled && !b.started)) {
                b.started = true;
                Send(b, "Start");
            }
            if (update != null) Guard(update);
            foreach (MonoBehaviour m in Behaviours().OfType<MonoBehaviour>()) {
                var due = m.routines.Where(r => r.frame < frameCount && r.resumeAt <= Time.time).ToList();
                m.routines.RemoveAll(due.Contains);
                due.ForEach(r => Step(m, r.routine));
            }
            foreach (Behaviour b in Behaviours().Where(b => b.onEnabled)) Send(b, "LateUpdate");
            Input.pressed.Clear();
            SceneManagement.SceneManager.CarryOutLoad();
        }

        // Unloading calls OnDisable on what is enabled; loading calls Awake, then OnEnable.
        internal static void SetLoaded(bool value) {
            loaded = value;
            Behaviours().ForEach(Sync);
            if (!loaded) objects.Clear();
        }

        internal static void Refresh(GameObject root) {
            root.components.OfType<Behaviour>().ToList().ForEach(Sync);
            for (int i = 0; i < root.transform.childCount; i++) Refresh(root.transform.GetChild(i).gameObject);
        }

        internal static void Sync(Behaviour b) {
            bool active = loaded && b.gameObject.activeInHierarchy;
            if (active && !b.awoken) {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (active && b.enabled && !b.onEnabled) {
                b.onEnabled = true;
                Send(b, "OnEnable");
            }
            else if (!(active && b.enabled) && b.onEnabled) {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour m) m.routines.Clear();
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine) {
            bool running = false;
            Guard(() => running = routine.MoveNext());
            if (running) owner.routines.Add((routine, routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time, frameCount));
        }

        // Messages are found by name, private or public.
        static void Send(Behaviour b, string message) {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            Guard(() => method?.Invoke(b, null));
        }

        static void Guard(Action action) {
            try { action(); }
            catch (Exception e) { Debug.Log(e is TargetInvocationException call ? call.InnerException : e); }
        }

        static List<Behaviour> Behaviours() => objects.SelectMany(o => o.components).OfType<Behaviour>().ToList();
    }

    public static class Time {
        public static float timeScale = 1;
        internal static double time;
    }

    public enum KeyCode { Escape }

    public static class Input {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>The host presses a key; GetKeyDown is true for it in the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class PlayerPrefs {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Handheld {
        public static void Vibrate() => Debug.Log("Handheld: vibrate");
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;

        public void Play() => Debug.Log("Sound: play " + clip?.name + (loop ? " (loop)" : ""));
        public void PlayOneShot(AudioClip oneShot) => Debug.Log("Sound: play " + oneShot?.name + " once");
        public void Stop() => Debug.Log("Sound: stop " + clip?.name);
        public void Pause() => Debug.Log("Sound: pause " + clip?.name);
        public void UnPause() => Debug.Log("Sound: resume " + clip?.name);
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class SerializeField : Attribute { }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex;
    }

    public static class SceneManager {
        /// <summary>What builds each scene, by build index; the host fills it in.</summary>
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static int? pending;
        static int active = -1;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        // Carried out at the end of the frame, as in Unity.
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void CarryOutLoad() {
            if (pending is not int index) return;
            pending = null;
            Engine.SetLoaded(false);
            active = index;
            scenes[index]();
            Engine.SetLoaded(true);
        }
    }
}
