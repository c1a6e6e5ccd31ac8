// Stand-in for the Unity engine's objects and player loop: only the members the project's scripts
// call, plus Engine, the host's part (stepping frames). It renders nothing and loads no scenes.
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

        public static void Destroy(Object obj)
        {
            // Destruction is immediate and applies only to GameObjects; Unity defers it to the end
            // of the frame and also destroys a component or asset passed in.
            if (obj is GameObject go && Engine.objects.Remove(go))
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                foreach (var behaviour in go.components.OfType<MonoBehaviour>())
                {
                    Engine.Send(behaviour, "OnDestroy");
                }
            }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag; Unity also sends OnEnable or OnDisable to the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                // Awake and Start wait for the next Engine.Step; Unity calls Awake and OnEnable
                // inside AddComponent when the object is active.
                Engine.unstarted.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Inactive objects are found too; Unity's GameObject.Find returns only active ones.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>()
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => _parent;
            set
            {
                // Setting the parent keeps localPosition, so the world position shifts with the
                // new parent; Unity's parent setter keeps the world position and recomputes the
                // local one.
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here; Unity's enabled is a property whose change sends OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class Camera : Behaviour
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;
        internal double resumeAt;

        // A null yield resumes next frame; WaitForSeconds after that many scaled seconds.
        internal bool Ready => routine.Current is WaitForSeconds ? Time.timeAsDouble >= resumeAt - 1e-6 : Time.frameCount > frame;

        internal void Advance()
        {
            done = !routine.MoveNext();
            frame = Time.frameCount;
            resumeAt = Time.timeAsDouble + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static double timeAsDouble { get; internal set; }
        public static float time => (float)timeAsDouble;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName;
    }

    /// <summary>
    /// The host's side of the player loop: one Step is one frame of frameTime unscaled seconds.
    /// </summary>
    public static class Engine
    {
        public static float frameTime = 0.01f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> unstarted = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        static double _fixedTime;

        // Destroys every object (OnDestroy runs) and resets the clock, as when a scene is unloaded.
        public static void Unload()
        {
            objects.ToList().ForEach(Object.Destroy);
            unstarted.Clear();
            coroutines.Clear();
            Physics.ClearContacts();
            Time.timeAsDouble = _fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / frameTime); i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            var starting = unstarted.Where(b => b.gameObject.activeInHierarchy).ToList();
            unstarted.RemoveAll(starting.Contains);
            starting.ForEach(b => Send(b, "Awake"));
            foreach (var behaviour in starting)
            {
                if (Send(behaviour, "Start") is IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }

            float dt = frameTime * Time.timeScale;
            Time.timeAsDouble += dt;
            Time.deltaTime = Time.fixedDeltaTime;
            while (Time.timeScale > 0 && _fixedTime + Time.fixedDeltaTime <= Time.timeAsDouble + 1e-6)
            {
                _fixedTime += Time.fixedDeltaTime;
                SendAll("FixedUpdate");
            }
            Time.deltaTime = dt;
            SendAll("Update");
            foreach (var coroutine in coroutines.ToList())
            {
                // A destroyed object's coroutines end with it.
                if (!objects.Contains(coroutine.owner.gameObject))
                {
                    coroutine.done = true;
                }
                else if (!coroutine.done && coroutine.Ready)
                {
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            Time.frameCount++;
        }

        // Sets a serialized field as a scene file would, private ones too.
        public static T Set<T>(this T target, string field, object value)
        {
            Field(target, field).SetValue(target, value);
            return target;
        }

        // Reads a field, private ones too, as the editor's debug inspector shows it.
        public static object Get(this object target, string field) => Field(target, field).GetValue(target);

        static FieldInfo Field(object target, string field) => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        internal static IEnumerable<Component> ActiveComponents() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components);

        static void SendAll(string message)
        {
            foreach (var behaviour in ActiveComponents().OfType<MonoBehaviour>().Where(b => b.enabled && !unstarted.Contains(b)).ToList())
            {
                Send(behaviour, message);
            }
        }

        // Messages are found by name, private ones too, as the engine does.
        internal static object Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var key = (behaviour.GetType(), message);
            if (!_messages.TryGetValue(key, out var method))
            {
                _messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return method?.Invoke(behaviour, args);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The project's scripts only import this namespace.
    public static class SceneManager { }
}
