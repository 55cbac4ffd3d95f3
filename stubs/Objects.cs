// Stand-in for the game engine (not the engine itself): objects, components and the transform
// hierarchy. Engine.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int count;
        internal readonly int id = ++count;
        internal bool destroyed;

        public virtual string name { get; set; }

        private static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => id;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, position, rotation);

        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) =>
            (target as GameObject ?? ((Component)target).gameObject).kept = true;

        // HOST: live, active objects only.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, kept;

        public Transform transform { get; }
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)Add(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            Engine.live.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                Engine.Wake(Add(type));
        }

        // HOST: an active object by name.
        public static GameObject Find(string name) => Engine.live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)Engine.Wake(Add(typeof(T)));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).SelectMany(g => g.components.OfType<T>()).ToArray();
        public bool CompareTag(string tag) => this.tag == tag;

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (prefab || destroyed || was == activeInHierarchy) return;
            foreach (var b in Engine.Tree(this).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (value) Engine.Wake(b);
                else Engine.Sleep(b);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    // Position and rotation relative to the parent; scale is not modelled.
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Transform parent { get => parentTransform; set => SetParent(value, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays) SetPositionAndRotation(pos, rot);
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        internal Vector3 TransformPoint(Vector3 p) => rotation * p + position;
        public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);
    }

    // UI lives in screen pixels: position is the rect's centre.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta; // HOST: the rect's size in pixels

        /// <summary>
        /// Corners here are only the centre offset by half of sizeDelta. Unity also applies the
        /// rect's pivot, rotation and scale, and in Unity sizeDelta equals the size only when the
        /// anchors meet.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
            corners[0] = position + new Vector3(-w, -h, 0);
            corners[1] = position + new Vector3(-w, h, 0);
            corners[2] = position + new Vector3(w, h, 0);
            corners[3] = position + new Vector3(w, -h, 0);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// This stub ignores the camera and always succeeds. Unity returns false when the screen
        /// point cannot be projected onto the rect's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            return true;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledNow, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here. Unity's CreateInstance also runs Awake and OnEnable on
        /// the new instance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T(); // HOST
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static float time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// This prints the same way as Log, with no warning marker. Unity flags it as a warning in
        /// its console.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message);
        internal static void LogException(Exception e) => Console.WriteLine($"{e.GetType().Name}: {e.Message}");
    }

    public static class Application
    {
        public static event Action quitting; // HOST: the start program ends on it
        public static void Quit() => quitting?.Invoke();
    }

    // Kept in a small file so that saved progress outlives the program.
    public static class PlayerPrefs
    {
        public static string path = System.IO.Path.Combine( // HOST
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create),
            "tower-defence", "prefs.txt");

        private static Dictionary<string, int> Load() => System.IO.File.Exists(path)
            ? System.IO.File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        private static void Save(Dictionary<string, int> prefs)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static int GetInt(string key) => Load().TryGetValue(key, out int value) ? value : 0;

        /// <summary>
        /// Each write goes to the file at once and each read loads the file again, and only int
        /// values are stored. Unity keeps values in memory and writes them on PlayerPrefs.Save or
        /// on quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value;
            Save(prefs);
        }

        public static void DeleteKey(string key)
        {
            var prefs = Load();
            prefs.Remove(key);
            Save(prefs);
        }
    }

    public enum KeyCode { E, O, P }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static bool buttonDown, buttonUp;

        public static Vector3 mousePosition { get; set; } // HOST: set by the start program

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Only button 0 is modelled, and any other button number gives false. Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && buttonUp;

        // HOST: input for the next frame.
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void PressMouseButton() => buttonDown = true;
        public static void ReleaseMouseButton() => buttonUp = true;

        internal static void Clear()
        {
            keys.Clear();
            buttonDown = buttonUp = false;
        }
    }
}
