// Stand-in for the Unity engine, which can't be had here: only the members the game's scripts
// call, under Unity's names, and Engine, the host's side (frames, a fresh scene). Nothing is drawn,
// played or simulated; a Rigidbody2D only holds its values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            components.Add(transform);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy) behaviour.Enable();
            }
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            bool before = activeInHierarchy;
            activeSelf = value;
            // Deactivating calls no OnDisable here. Unity calls it on the enabled scripts that
            // leave the active hierarchy.
            if (!before && activeInHierarchy) Enable();
        }

        void Enable()
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>()) behaviour.Enable();
            foreach (var child in transform.children.Where(child => child.gameObject.activeSelf)) child.gameObject.Enable();
        }

        /// <summary>Calls methodName on each script of this object, as the host delivers a collision.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no script has is skipped silently here. Unity's SendMessage by default
            // requires a receiver and logs an error when none has the method.
            foreach (var behaviour in components.OfType<MonoBehaviour>()) behaviour.Call(methodName, value);
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent { get; private set; }
        internal readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            parent = newParent;
            // The old parent keeps this transform in its children here. Unity removes the
            // transform from the old parent.
            newParent.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component
    {
        bool awoken;
        internal bool started;

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Call(string methodName, params object[] args)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, method.GetParameters().Length == 0 ? null : args);
        }

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
    }

    public sealed class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>The host's side: one call a frame, and one that drops the whole scene.</summary>
    public static class Engine
    {
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<(IEnumerator routine, int frame, double until)> waiting = new List<(IEnumerator, int, double)>();
        static int frame;
        static double time;

        public static void Frame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (var behaviour in Active().Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in Active().ToList()) behaviour.Call("Update");
            var due = waiting.Where(w => w.frame < frame && w.until <= time).ToList();
            waiting.RemoveAll(due.Contains);
            foreach (var w in due) Resume(w.routine);
            Input.keysDown.Clear();
        }

        public static void Reset()
        {
            behaviours.Clear();
            waiting.Clear();
            Input.touches = new Touch[0];
            Input.mouseButtons.Clear();
            Input.keysDown.Clear();
            Application.isQuitting = false;
        }

        static IEnumerable<MonoBehaviour> Active() => behaviours.Where(b => b.gameObject.activeInHierarchy);

        internal static void Resume(IEnumerator routine)
        {
            if (routine.MoveNext())
                waiting.Add((routine, frame, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y, dz = target.z - current.z;
            // Already on the target, a zero maxDistanceDelta gives 0/0 and NaN coordinates here.
            // Unity returns the target.
            float step = maxDistanceDelta / (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            return step >= 1 ? target : new Vector3(current.x + dx * step, current.y + dy * step, current.z + dz * step);
        }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public enum KeyCode { Escape }

    /// <summary>The host sets what the player touches, points at, holds and presses this frame.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetMouseButton(int button) => mouseButtons.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    /// <summary>Ints kept in a small text file, one "key=value" a line, read on first use.</summary>
    public static class PlayerPrefs
    {
        static string file = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }

        public static int GetInt(string key) => Values().TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            // The file is written on every SetInt here. Unity keeps changes in memory until
            // PlayerPrefs.Save or the application quits.
            File.WriteAllLines(file, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        static Dictionary<string, int> Values()
        {
            if (values == null)
            {
                values = new Dictionary<string, int>();
                if (File.Exists(file))
                    foreach (var pair in File.ReadAllLines(file).Select(line => line.Split('=')))
                        values[pair[0]] = int.Parse(pair[1]);
            }
            return values;
        }
    }

    public static class Application
    {
        public static bool isQuitting;
        public static string lastURL;

        /// <summary>
        /// Only a flag is set here, and the frames go on. Unity ends the player application.
        /// </summary>
        public static void Quit() => isQuitting = true;

        public static void OpenURL(string url)
        {
            // The link is only recorded and printed here. Unity opens it in the system's handler.
            lastURL = url;
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public class AudioSource : Component
    {
        public bool mute;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
        public bool isKinematic;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.SceneManagement
{
}
