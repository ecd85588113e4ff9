// Stand-in for the Unity engine's objects, components and frame loop (Unity cannot be had here):
// only the members that src/ calls, and Engine, the stand-in's own, with which the example does
// the engine's part: NewScene empties the scene, Step runs one fixed frame of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        public static implicit operator bool(Object o) => o != null;
    }

    public class ScriptableObject : Object { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public Transform transform { get; }
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake and OnEnable as a component is added; this stub never sends
            // either.
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.components.Add(component);
            return component;
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);
        public Vector3 position
        {
            get => parent ? parent.position + parent.rotation * localPosition : localPosition;
            set => localPosition = parent ? Quaternion.Inverse(parent.rotation) * (value - parent.position) : value;
        }
        public Quaternion rotation
        {
            get => parent ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent ? Quaternion.Inverse(parent.rotation) * value : value;
        }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Matrix4x4 localToWorldMatrix => new() { rotation = rotation, translation = position };
    }

    public class MonoBehaviour : Component
    {
        // Runs to the first yield now; each later step of the frame loop resumes it once.
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity waits on what the routine yields, such as WaitForSeconds; this stub ignores
            // the yielded value and resumes the routine once per step.
            if (routine.MoveNext()) Engine.coroutines.Add(routine);
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Unity returns the first enabled camera tagged MainCamera; this stub takes the first
        /// camera of any tag.
        /// </summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault();
    }

    public enum ForceMode { Acceleration, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        internal Vector3 velocityChange;
        internal Vector3? target;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        // Forces and MovePosition wait for the physics step.
        public void MovePosition(Vector3 position) => target = position;
        public void AddForce(Vector3 force, ForceMode mode) =>
            velocityChange += mode == ForceMode.Acceleration ? force * Time.deltaTime : force;
        public void AddRelativeForce(Vector3 force, ForceMode mode) => AddForce(rotation * force, mode);
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class CapsuleCollider : Collider
    {
        public float height = 2, radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class MeshRenderer : Component
    {
        /// <summary>
        /// Unity's material getter hands back a per-renderer copy of the shared material; this stub
        /// returns the field as it is.
        /// </summary>
        public Material material;
    }

    public class Material : Object
    {
        public Color color;
        public Material() { }
        public Material(Material source) { color = source.color; }
    }

    public static class Time
    {
        /// <summary>
        /// In Unity, deltaTime inside Update is the frame's length; here every step, Update
        /// included, lasts 0.02 s.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public class SerializeField : Attribute { }
    public class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }

    public static class Engine
    {
        internal static readonly List<Component> components = new();
        internal static readonly List<IEnumerator> coroutines = new();
        static readonly HashSet<Component> started = new();

        public static void NewScene()
        {
            components.Clear();
            coroutines.Clear();
            started.Clear();
            Physics.touching.Clear();
        }

        public static void Step()
        {
            var resuming = coroutines.ToList();
            foreach (var behaviour in Behaviours().Where(started.Add)) Send(behaviour, "Start");
            foreach (var behaviour in Behaviours()) Send(behaviour, "FixedUpdate");
            Physics.Simulate();
            foreach (var behaviour in Behaviours()) Send(behaviour, "Update");
            foreach (var routine in resuming)
                if (!routine.MoveNext()) coroutines.Remove(routine);
        }

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();

        // Unity calls these messages by name, private or not.
        internal static void Send(Component target, string message, params object[] args) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(target, args);
    }
}
