// A plain stand-in for the Unity engine's player loop, not the engine itself: it runs the frames,
// the messages, the circle triggers, Invoke and coroutines, Destroy, Instantiate and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> timers = new List<Coroutine>();
        internal static readonly List<GameObject> destroys = new List<GameObject>();
        internal static string sceneToLoad;
        internal static double now;
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Starts from an empty engine: every object of the last run counts as destroyed.
        public static void Reset()
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear();
            timers.Clear();
            destroys.Clear();
            scenes.Clear();
            touching.Clear();
            sceneToLoad = null;
            now = 0;
            Time.timeScale = 1f;
            Input.mousePosition = default;
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Sets a private [SerializeField] field, as Unity does when it loads a prefab.
        public static void SetField(object target, string field, object value) =>
            target.GetType().GetField(field, Fields).SetValue(target, value);

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Frame();
        }

        public static void Frame()
        {
            now += Time.deltaTime;
            foreach (var b in Live<MonoBehaviour>().Where(b => !b.started && Active(b)))
            {
                b.started = true;
                Call(b, "Start");
            }
            // FixedUpdate runs exactly once per frame, just before physics and Update. Unity
            // instead runs it on its own fixed timestep, zero or more times per frame.
            Message("FixedUpdate");
            Physics();
            Message("Update");
            foreach (var timer in timers.Where(t => t.due <= now + 1e-6).ToList())
                if (timers.Contains(timer)) Fire(timer);
            foreach (var o in destroys.ToList()) DestroyNow(o);
            destroys.Clear();
            if (sceneToLoad != null)
            {
                var build = scenes[sceneToLoad];
                sceneToLoad = null;
                foreach (var o in objects.Where(o => o.transform.parent is null && !o.kept).ToList()) DestroyNow(o);
                build();
            }
        }

        static List<T> Live<T>() => objects.ToList().SelectMany(o => o.components.OfType<T>()).ToList();
        static bool Active(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        static void Message(string name)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b.started && Active(b)) Call(b, name);
        }

        static float WorldScale(Transform t) => t.localScale.x * (t.parent is null ? 1f : WorldScale(t.parent));

        /// <summary>
        /// Bodies move by velocity alone, with no gravity or drag. Two colliders overlap when their
        /// centres in x and y are closer than the mean of their world x scales. Only
        /// OnTriggerEnter2D is sent, once per newly overlapping pair, with no layers, exits, stays
        /// or collisions as Unity's 2D physics has.
        /// </summary>
        static void Physics()
        {
            foreach (var body in Live<Rigidbody2D>().Where(r => r.gameObject.activeInHierarchy))
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            var colliders = Live<Collider2D>().Where(Active).ToList();
            var overlapping = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    var distance = ((Vector2)(a.transform.position - b.transform.position)).magnitude;
                    if (distance < (WorldScale(a.transform) + WorldScale(b.transform)) / 2) overlapping.Add((a, b));
                }
            var entering = overlapping.Where(pair => !touching.Contains(pair)).ToList();
            touching = overlapping;
            foreach (var (a, b) in entering)
            {
                if (Active(a) && Active(b)) Send(a.gameObject, "OnTriggerEnter2D", b);
                if (Active(a) && Active(b)) Send(b.gameObject, "OnTriggerEnter2D", a);
            }
        }

        static void Fire(Coroutine timer)
        {
            if (timer.routine != null) Step(timer);
            else
            {
                if (timer.repeat >= 0) timer.due += timer.repeat;
                else timers.Remove(timer);
                Call(timer.owner, timer.method);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            if (coroutine.routine.MoveNext())
                coroutine.due = now + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            else timers.Remove(coroutine);
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root) =>
            root.transform.children.SelectMany(c => Hierarchy(c.gameObject)).Prepend(root);

        // Calls a message method by name, private or public, as Unity does.
        internal static void Call(object target, string name, object arg = null)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var t = target.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, Fields);
                methods[key] = method;
            }
            try { method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); }
        }

        internal static void Send(GameObject o, string name, object arg = null)
        {
            foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
                if (Active(b)) Call(b, name, arg);
        }

        internal static void Wake(Component component)
        {
            if (component is MonoBehaviour b && b.gameObject.activeInHierarchy)
            {
                Call(b, "Awake");
                if (b.enabled) Call(b, "OnEnable");
            }
        }

        static void DestroyNow(GameObject o)
        {
            if (o.destroyed) return;
            foreach (var child in o.transform.children.ToList()) DestroyNow(child.gameObject);
            Send(o, "OnDisable");
            Send(o, "OnDestroy");
            o.destroyed = true;
            objects.Remove(o);
            timers.RemoveAll(t => ReferenceEquals(t.owner.gameObject, o));
        }

        // Clones a GameObject with its children and components: references to parts of the original
        // point to the clone's own parts, and lists, arrays and dictionaries are copied.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var parts = Hierarchy(original).ToList();
            foreach (var part in parts.Concat<object>(parts.SelectMany(o => o.components)))
                map[part] = RuntimeHelpers.GetUninitializedObject(part.GetType());
            foreach (var (from, to) in map)
                for (var t = from.GetType(); t != null; t = t.BaseType)
                    foreach (var field in t.GetFields(Fields)) field.SetValue(to, Copy(field.GetValue(from), map));
            var clones = parts.Select(o => (GameObject)map[o]).ToList();
            var root = clones[0];
            root.SetActive(true);
            root.transform.position = position;
            root.transform.rotation = rotation;
            clones.ForEach(o => o.prefab = false);
            objects.AddRange(clones);
            foreach (var component in clones.SelectMany(o => o.components).ToList()) Wake(component);
            return root;
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out var mapped)) return mapped;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry entry in dictionary) copy[entry.Key] = Copy(entry.Value, map);
                return copy;
            }
            return value;
        }
    }
}
