// A plain stand-in for the Unity engine, not the engine itself: the objects and components that the
// game's scripts call. Engine.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object, or a component of one, counts as null, as in Unity.
        static bool Alive(Object o) => o is not null && !(o is Component c ? c.gameObject : o).destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation);
        /// <summary>
        /// This Destroy takes only a GameObject and acts at the end of the frame, whereas Unity's
        /// also takes components and other objects and an optional delay.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.destroys.Add(obj);
        public static void DontDestroyOnLoad(Object target) =>
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept, prefab;
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        // A prefab is built outside the scene: it never runs, only its clones do.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            transform = AddComponent<Transform>();
            if (!prefab) Engine.objects.Add(this);
        }

        internal bool activeInHierarchy =>
            activeSelf && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (!prefab) Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() =>
            Engine.Hierarchy(this).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.GetComponent<T>() is T found) return found;
            return default;
        }
        public bool CompareTag(string tag) => this.tag == tag;
        /// <summary>
        /// A method that no active behaviour on the object has is silently skipped here, while
        /// Unity's SendMessage by default logs an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null) => Engine.Send(this, methodName, value);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            if (!value) Notify("OnDisable");
            activeSelf = value;
            if (value) Notify("OnEnable");
        }

        void Notify(string message)
        {
            if (!prefab)
                foreach (var o in Engine.Hierarchy(this)) Engine.Send(o, message);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (!gameObject.prefab && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.timers.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }
        public void StopCoroutine(Coroutine routine) => Engine.timers.Remove(routine);
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.timers.Add(new Coroutine { owner = this, method = methodName, due = Engine.now + time, repeat = repeatRate });
    }

    // A coroutine, or a pending Invoke (method set), due at a time in scaled seconds.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal double due;
        internal float repeat;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // World position is the parent's position plus localPosition; parents' rotation and scale move no child.
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    // Orthographic, size 5, on a 640 x 480 screen.
    public class Camera : Behaviour
    {
        const float size = 5f, width = 640f, height = 480f;
        /// <summary>
        /// The first enabled camera counts as main here, whereas Unity picks a camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
        public Vector3 ViewportToWorldPoint(Vector3 p) =>
            transform.position + new Vector3((p.x * 2 - 1) * size * width / height, (p.y * 2 - 1) * size, p.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / width, p.y / height, p.z));
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    // Every collider is a circle whose diameter is its object's world x scale.
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material instance;
        /// <summary>
        /// The material is created empty, so every float reads 0 until set, whereas Unity's
        /// material copies the renderer's shared material.
        /// </summary>
        public Material material => instance ??= new Material();
    }
    public class MeshRenderer : Renderer { }

    public class Material
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Triggers are only recorded by name; no animation state runs, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component
    {
        float radius;
        public ShapeModule shape => new ShapeModule(this);

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) => this.system = system;
            public float radius { get => system.radius; set => system.radius = value; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// Every frame lasts exactly 0.02 s times timeScale, whereas Unity measures each frame's
        /// real duration.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
        public static float time => (float)Engine.now;
    }
}
