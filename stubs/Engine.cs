// Stand-in for the game engine (not the engine itself): the frame loop, messages, cloning,
// destruction, coroutines, trigger events and scene loading. Members marked HOST are for the start
// program and the tests, which play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static int frame;
        private static bool building;
        private static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object target, float at)> doomed = new List<(Object, float)>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        private static bool Active(MonoBehaviour b) =>
            !b.destroyed && !b.gameObject.prefab && !b.gameObject.destroyed && b.gameObject.activeInHierarchy;

        private static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = b.GetType().GetMethod(message, Members);
            try { method?.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Awake then OnEnable, once the object is live and active; deferred while a scene is built.
        internal static Component Wake(Component c)
        {
            if (!(c is MonoBehaviour b)) return c;
            if (building) pending.Add(b);
            else if (Active(b))
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                if (!b.enabledNow && Active(b)) { b.enabledNow = true; Send(b, "OnEnable"); }
            }
            return c;
        }

        internal static void Sleep(MonoBehaviour b)
        {
            if (!b.enabledNow) return;
            b.enabledNow = false;
            Send(b, "OnDisable");
        }

        // HOST: builds objects as a scene load does, waking them once all their fields are set.
        public static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            var woken = pending.ToList();
            pending.Clear();
            woken.ForEach(b => Wake(b));
        }

        // HOST: turns a hierarchy into an asset that is only cloned.
        public static GameObject Prefab(GameObject root)
        {
            foreach (var g in Tree(root).ToList())
            {
                g.prefab = true;
                live.Remove(g);
            }
            return root;
        }

        // HOST: sets a field, private or public, as the engine's serializer would.
        public static T Set<T>(this T target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        // HOST: ends every object, coroutine and pending event, as a fresh start of the engine.
        public static void Reset()
        {
            live.Where(g => g.transform.parent is null).ToList().ForEach(Kill);
            coroutines.Clear();
            doomed.Clear();
            touching.Clear();
            Graphics.drawn.Clear();
            SceneManager.next = -1;
            Input.Clear();
            Time.time = 0;
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();

            object Remap(object v)
            {
                switch (v)
                {
                    case null: return null;
                    case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                    case UnityEvent e: return e.Copy(Remap);
                    case Array a:
                        var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i)), i);
                        return array;
                    case IList l:
                        var list = (IList)Activator.CreateInstance(l.GetType());
                        foreach (var x in l) list.Add(Remap(x));
                        return list;
                }
                var type = v.GetType();
                if (!type.IsClass || v is string || v is Delegate || !type.IsDefined(typeof(SerializableAttribute), false)) return v;
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, Remap);
                return copy;
            }

            GameObject Copy(GameObject g)
            {
                var c = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0])
                {
                    tag = g.tag, layer = g.layer, activeSelf = g.activeSelf
                };
                c.transform.localPosition = g.transform.localPosition;
                c.transform.localRotation = g.transform.localRotation;
                if (g.transform is RectTransform rect) ((RectTransform)c.transform).sizeDelta = rect.sizeDelta;
                map[g] = c;
                map[g.transform] = c.transform;
                foreach (var k in g.components.Skip(1)) map[k] = c.Add(k.GetType());
                foreach (var child in g.transform.children) Copy(child.gameObject).transform.SetParent(c.transform, false);
                return c;
            }

            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var root = Copy(source);
            root.name += "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, Remap);
            if (parent) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.SetPositionAndRotation(position.Value, rotation);
            foreach (var c in Tree(root).SelectMany(g => g.components).ToList()) Wake(c);
            return (T)map[original];
        }

        // Copies the serialized fields: public or [SerializeField], not readonly.
        private static void CopyFields(object from, object to, Func<object, object> remap)
        {
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                        f.SetValue(to, remap(f.GetValue(from)));
        }

        internal static void Destroy(Object target, float delay)
        {
            if (target) doomed.Add((target, Time.time + delay));
        }

        /// <summary>
        /// Destroying a behaviour sends only OnDisable in this stub. Unity also sends OnDestroy,
        /// which is never sent here.
        /// </summary>
        private static void Kill(Object target)
        {
            if (target.destroyed) return;
            if (target is Component c)
            {
                if (c is MonoBehaviour b) Sleep(b);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var root = ((GameObject)target).transform;
            var tree = Tree(root.gameObject).ToList();
            tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList().ForEach(Sleep);
            // The parent link stays, so a dead object's last position can still be read.
            root.parent?.children.Remove(root);
            foreach (var g in tree)
            {
                g.destroyed = true;
                live.Remove(g);
                g.components.ForEach(k => k.destroyed = true);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // A coroutine started on an inactive object is silently marked finished here; Unity
            // logs an error instead.
            var c = new Coroutine { owner = owner, routine = routine, done = !Active(owner) };
            if (!c.done) Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            try { c.done = !c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; }
            c.frame = frame;
            c.resumeAt = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
        }

        // HOST: one frame of the given length.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frame++;
            Graphics.drawn.Clear();

            for (bool again = true; again;)
            {
                again = false;
                foreach (var b in Behaviours().Where(b => b.awoken && !b.started && Active(b)))
                {
                    b.started = again = true;
                    Send(b, "Start");
                }
            }

            // Each frame sends only Start and Update. Unity also calls FixedUpdate and LateUpdate,
            // which this stub never sends.
            foreach (var b in Behaviours())
                if (b.started && Active(b)) Send(b, "Update");

            foreach (var c in coroutines.ToList())
            {
                if (!c.done && !Active(c.owner)) c.done = true;
                // Any yielded value other than WaitForSeconds waits exactly one frame here. In
                // Unity, yielding a started coroutine resumes only once that coroutine finishes.
                bool due = c.routine.Current is WaitForSeconds ? Time.time + 1e-4f >= c.resumeAt : frame > c.frame;
                if (!c.done && due) Step(c);
                if (c.done) coroutines.Remove(c);
            }

            Triggers();

            foreach (var d in doomed.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                doomed.Remove(d);
                Kill(d.target);
            }

            if (SceneManager.next >= 0)
            {
                int index = SceneManager.next;
                SceneManager.next = -1;
                live.Where(g => g.transform.parent is null && !g.kept).ToList().ForEach(Kill);
                SceneManager.active.buildIndex = index;
                Build(SceneManager.scenes[index]);
            }
            Input.Clear();
        }

        private static List<MonoBehaviour> Behaviours() => live.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // A new overlap of two colliders, one of them a trigger, sends OnTriggerEnter to both
        // objects; an ended one OnTriggerExit.
        private static void Triggers()
        {
            // Unlike Unity, no Rigidbody is needed for trigger messages here, and OnTriggerStay is
            // never sent.
            var colliders = Object.FindObjectsOfType<Collider>().OrderBy(c => c.id).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Physics.Overlap(a.Bounds(), b.Bounds()))
                        now.Add((a, b));
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList())
                Notify(a, b, "OnTriggerExit");
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
                Notify(a, b, "OnTriggerEnter");
            touching = now;
        }

        private static void Notify(Collider a, Collider b, string message)
        {
            foreach (var (self, other) in new[] { (a, b), (b, a) })
                foreach (var m in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (m.awoken && Active(m)) Send(m, message, other);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Action[] scenes; // HOST: the scene builders, by build index
        internal static Scene active;
        internal static int next = -1;

        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => next = sceneBuildIndex;
        public static Scene GetActiveScene() => active;
    }
}
