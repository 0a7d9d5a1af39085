// Stands in for the Unity engine's object model: Object, GameObject, Component and MonoBehaviour,
// with the engine-generation rule that an object's own `active` flag alone decides whether it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public string name
        {
            get => this is Component c && c.owner != null ? c.owner.name : objectName;
            set
            {
                if (this is Component c && c.owner != null) c.owner.name = value;
                else objectName = value;
            }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// This uses only the short type name, so a cube object prints as "Cube (GameObject)",
        /// while Unity prints the full name with its namespace, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        /// <summary>Copies a GameObject with its children and components (or a component's whole object), wakes the copies and answers the copy.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (original is GameObject go) return Host.Copy(go, position, rotation);
            if (original is Component c)
            {
                var map = new Dictionary<Object, Object>();
                Host.Copy(c.owner, position, rotation, map);
                return map[c];
            }
            // If original is null, this call throws NullReferenceException, unlike Unity, which
            // throws ArgumentException saying the object to instantiate is null.
            var copy = original.ShallowCopy();
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        /// <summary>Destroys at the end of this frame, or once the delay has passed.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.pendingDestroys.Add((obj, Time.time + t));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.owner;
            if (go != null) go.transform.root.owner.keepOnLoad = true;
        }
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        internal Transform transformComponent;
        string objectTag = "Untagged";

        public int layer { get; set; }

        public string tag
        {
            get => objectTag;
            // This stub accepts any string as a tag, unlike Unity, which throws when the tag is
            // not defined in the project's tag list.
            set => objectTag = value;
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = Host.buildingPrefab > 0;
            if (!isAsset) Host.objects.Add(this);
            transformComponent = new Transform();
            Attach(transformComponent);
        }

        /// <summary>A shell that Host.Copy fills; it holds no components yet.</summary>
        internal GameObject(GameObject original)
        {
            name = original.name;
            layer = original.layer;
            objectTag = original.objectTag;
            activeSelf = original.activeSelf;
            Host.objects.Add(this);
        }

        public Transform transform => transformComponent;
        public GameObject gameObject => this;

        /// <summary>Switches this one object: its scripts wake, run or stop; its children keep their own flags.</summary>
        public bool active
        {
            get => activeSelf;
            set
            {
                if (activeSelf == value) return;
                activeSelf = value;
                if (value) Host.WakeObject(this);
                else foreach (var c in components.ToArray()) (c as MonoBehaviour)?.StopCoroutines();
            }
        }

        internal bool Runs => activeSelf && !destroyed && !isAsset;

        public void SetActiveRecursively(bool state)
        {
            active = state;
            foreach (Transform child in transform.children.ToArray()) child.owner.SetActiveRecursively(state);
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType);
            // As the engine's serializer does, a script's serialized arrays start empty, never null.
            foreach (var f in componentType.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.FieldType.IsArray && !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            Attach(c);
            if (Runs && Host.loading == 0) Host.Wake(c);
            return c;
        }

        public Component AddComponent(string className) => AddComponent(Host.FindType(className));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component[] GetComponentsInChildren(Type type)
        {
            var found = new List<Component>();
            CollectInChildren(type, found);
            return found.ToArray();
        }

        internal void CollectInChildren(Type type, List<Component> found)
        {
            if (!activeSelf || destroyed) return;
            found.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (var child in transform.children) child.owner.CollectInChildren(type, found);
        }

        public AudioSource audio => GetComponent<AudioSource>();
        public Camera camera => GetComponent<Camera>();
        public Collider collider => GetComponent<Collider>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();

        public bool CompareTag(string tag) => objectTag == tag;

        public void SendMessage(string methodName) => Host.Send(this, methodName, null, false, true);
        public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, true, true);
        public void BroadcastMessage(string methodName, object parameter) => Host.Broadcast(this, methodName, parameter, true, true);

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.Runs && o.name == name);

        /// <summary>
        /// When no object carries the tag, this returns an empty array, and it does the same for a
        /// tag that is not defined, unlike Unity, which throws for a tag missing from the project's
        /// tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.Runs && o.objectTag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transformComponent;

        public string tag
        {
            get => owner.tag;
            set => owner.tag = value;
        }

        public AudioSource audio => owner.audio;
        public Camera camera => owner.camera;
        public Collider collider => owner.collider;
        public ParticleEmitter particleEmitter => owner.particleEmitter;
        public Renderer renderer => owner.renderer;
        public Rigidbody rigidbody => owner.rigidbody;
        public Animation animation => owner.GetComponent<Animation>();

        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T GetComponent<T>() => owner.GetComponent<T>();

        /// <summary>The first component of that type on this object or, depth first, on its active children.</summary>
        public Component GetComponentInChildren(Type type)
        {
            var found = new List<Component>();
            owner.CollectInChildren(type, found);
            return found.FirstOrDefault();
        }

        public bool CompareTag(string tag) => owner.CompareTag(tag);

        public void SendMessage(string methodName) => Host.Send(owner, methodName, null, false, true);
        public void SendMessage(string methodName, object value) => Host.Send(owner, methodName, value, true, true);
        public void SendMessage(string methodName, SendMessageOptions options) => Host.Send(owner, methodName, null, false, options != SendMessageOptions.DontRequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.Send(owner, methodName, value, true, options != SendMessageOptions.DontRequireReceiver);
        public void BroadcastMessage(string methodName) => Host.Broadcast(owner, methodName, null, false, true);
        public void BroadcastMessage(string methodName, object parameter) => Host.Broadcast(owner, methodName, parameter, true, true);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Host.Broadcast(owner, methodName, null, false, options != SendMessageOptions.DontRequireReceiver);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Host.Broadcast(owner, methodName, parameter, true, options != SendMessageOptions.DontRequireReceiver);

        /// <summary>Called on a fresh copy made by Instantiate: the engine's own state is fixed up here.</summary>
        internal virtual void OnCopied(Dictionary<Object, Object> map) { }

        /// <summary>The engine's own per-frame work for built-in components (audio, animation).</summary>
        internal virtual void EngineUpdate(float deltaTime) { }
    }

    public sealed class Coroutine
    {
        internal Coroutine() { }

        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
        internal float resumeAt;
        internal int resumeFrame;
        internal Coroutine waiter;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate
    {
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<(string method, float next, float rate)> repeats = new List<(string, float, float)>();

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine_Auto(routine);

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            if (!owner.Runs)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Host.Resume(co);
            return co;
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) => repeats.Add((methodName, Time.time + time, repeatRate));

        internal void StopCoroutines()
        {
            foreach (var co in coroutines) co.done = true;
            coroutines.Clear();
            repeats.Clear();
        }

        internal override void OnCopied(Dictionary<Object, Object> map)
        {
            awoken = started = false;
            coroutines = new List<Coroutine>();
            repeats = new List<(string, float, float)>();
        }
    }
}
