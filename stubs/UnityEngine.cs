// Stand-in for the Unity engine (UnityEngine): Unity can't run here. A scene of GameObjects, the frame loop
// that sends Start, Update and LateUpdate, scene loads, saved settings and time; only what the game's scripts
// call, and what the host (example/) needs to drive them (Engine). Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference is false in this stub; in Unity a destroyed object also tests
        /// false.
        /// </summary>
        public static implicit operator bool(Object obj) { return obj != null; }

        // Copies the object with its components into the scene, as Unity clones a prefab.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var source = (GameObject)original;
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            foreach (var component in source.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectOfType(typeof(T)) as T;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name) { return Engine.scene.FirstOrDefault(g => g.activeSelf && g.name == name); }
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.scene.FirstOrDefault(g => g.activeSelf && g.tag == tag); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool started;
        public static void print(object message) { Debug.Log(message); }
    }

    public class Light : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 up = new Vector3(0, 1, 0);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public override string ToString() { return FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})"); }
    }

    // Only the Euler angles are kept: nothing here turns a rotation into pixels.
    public struct Quaternion
    {
        /// <summary>
        /// Angles are kept as given; Unity's eulerAngles returns them within 0 to 360, so
        /// Euler(-10, 0, 0) reads 350 there and -10 here.
        /// </summary>
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() { return FormattableString.Invariant($"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})"); }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Sin(float f) { return MathF.Sin(f); }
        public static float Cos(float f) { return MathF.Cos(f); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime;
    }

    // Kept for the run, as the phone keeps them between starts.
    public static class PlayerPrefs
    {
        public static SortedDictionary<string, object> saved = new SortedDictionary<string, object>();
        public static bool HasKey(string key) { return saved.ContainsKey(key); }
        public static void DeleteAll() { saved.Clear(); }
        public static void SetInt(string key, int value) { saved[key] = value; }
        public static void SetFloat(string key, float value) { saved[key] = value; }
        public static void SetString(string key, string value) { saved[key] = value; }
        public static int GetInt(string key) { return saved.TryGetValue(key, out var value) ? (int)value : 0; }
        public static float GetFloat(string key) { return saved.TryGetValue(key, out var value) ? (float)value : 0; }
        public static string GetString(string key) { return saved.TryGetValue(key, out var value) ? (string)value : ""; }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static string loadedLevelName;

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Engine.sceneCount)
                Debug.Log("Level " + index + " couldn't be loaded: it is not in the build");
            else
                Engine.levelToLoad = index;
        }

        public static void Quit() { Engine.quit = true; Debug.Log("Application quit"); }
        public static void OpenURL(string url) { Debug.Log("Opened " + url); }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public static class QualitySettings
    {
        public static int level;
        /// <summary>
        /// applyExpensiveChanges is ignored in this stub; only the index is kept.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.output.WriteLine("> " + message); }
    }

    // The host's side of the engine: the loaded scene, the frame step and scene loads.
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static TextWriter output = Console.Out;
        public static Action<int> buildScene;
        public static int sceneCount;
        public static int levelToLoad = -1;
        public static bool quit;
        public static List<Action> later = new List<Action>();

        // One frame of the given length; true when it ended by loading a scene, which starts in the next frame.
        public static bool Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            var calls = later;
            later = new List<Action>();
            calls.ForEach(call => call());
            // Only Start, Update and LateUpdate are sent; Unity also calls Awake, OnEnable and
            // FixedUpdate, which never run here.
            var behaviours = scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            behaviours.ForEach(b => Send(b, "Update"));
            behaviours.ForEach(b => Send(b, "LateUpdate"));
            Input.keysUp.Clear();
            CnControls.CnInputManager.EndFrame();
            if (levelToLoad < 0)
                return false;
            Application.loadedLevel = levelToLoad;
            levelToLoad = -1;
            scene.Clear();
            buildScene(Application.loadedLevel);
            return true;
        }

        static void Send(MonoBehaviour behaviour, string message)
        {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                // A Start that returns IEnumerator is not run as a coroutine here, unlike in
                // Unity: its result is dropped.
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}
