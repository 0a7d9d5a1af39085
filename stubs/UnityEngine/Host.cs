// Stands in for the Unity engine's player loop. The host (a test or the example) builds scenes,
// steps frames and feeds input through this internal class; the scripts never see it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Plays the engine's part for scripts whose methods it finds and calls by name through
    /// reflection, running any IEnumerator result as a coroutine. A scene is built inside a loading
    /// scope and its objects wake together when that scope closes. Step runs one frame in a fixed
    /// order and ends it with due destroys and any pending level load. Copy clones an object tree
    /// and points references into it at the copies. All of this shares static state, which Reset
    /// returns to a fresh engine.
    /// </summary>
    internal static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(Object target, float at)> pendingDestroys = new List<(Object, float)>();
        internal static int buildingPrefab, loading, frame;
        internal static string pendingLevel;

        /// <summary>The build's scene list: a scene's index is its place here.</summary>
        internal static List<string> scenes = new List<string>();

        /// <summary>Builds the named scene's objects when it is loaded; null when the host builds none.</summary>
        internal static Action<string> sceneBuilder;

        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();

        /// <summary>Told of what the scripts do that a player would see: texts, prefs, scenes, URLs.</summary>
        internal static Action<string> report;

        /// <summary>Forgets every object, key, input and registration: a fresh engine.</summary>
        internal static void Reset()
        {
            foreach (var o in objects.ToArray()) DestroyNow(o);
            objects.Clear();
            pendingDestroys.Clear();
            buildingPrefab = loading = frame = 0;
            pendingLevel = null;
            scenes.Clear();
            sceneBuilder = null;
            resources.Clear();
            report = null;
            Time.time = 0;
            Time.deltaTime = 0;
            Application.level = -1;
            Application.levelName = "";
            Application.quitRequested = false;
            Application.openedUrl = null;
            PlayerPrefs.values.Clear();
            Input.Reset();
            Screen.width = 960;
            Screen.height = 640;
            AudioListener.volume = 1;
            Physics.ignored.Clear();
            Physics.touching.Clear();
            // A fixed seed of 1 after every Reset, whereas Unity seeds its random generator from
            // an arbitrary value at startup.
            Random.generator = new System.Random(1);
            Debug.errors.Clear();
        }

        /// <summary>Objects made inside this scope are prefabs: never awake, never found, only copied.</summary>
        internal static IDisposable Prefab() => new Scope(() => buildingPrefab++, () => buildingPrefab--);

        /// <summary>Objects made inside this scope wake together at its end, after their fields are set, as a loaded scene does.</summary>
        internal static IDisposable Scene() => new Scope(() => loading++, () => { if (--loading == 0) WakeAll(); });

        /// <summary>Loads a scene now: its index and name are set, the builder runs, and its objects wake.</summary>
        internal static void LoadScene(string name)
        {
            Application.levelName = name;
            Application.level = scenes.IndexOf(name);
            report?.Invoke("scene " + name);
            using (Scene()) sceneBuilder?.Invoke(name);
        }

        sealed class Scope : IDisposable
        {
            readonly Action exit;

            public Scope(Action enter, Action exit) { enter(); this.exit = exit; }

            public void Dispose() => exit();
        }

        static void WakeAll()
        {
            foreach (var o in objects.ToArray()) if (o.Runs) WakeObject(o);
        }

        internal static void WakeObject(GameObject o)
        {
            if (loading > 0 || !o.Runs) return;
            foreach (var c in o.components.ToArray()) Wake(c);
        }

        /// <summary>Awake, then the UnityScript top-level Main, once for each script.</summary>
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour m) || m.awoken || m.destroyed) return;
            m.awoken = true;
            Call(m, "Awake");
            if (!m.destroyed) Call(m, "Main");
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            return methodCache[(type, name)] = list.ToArray();
        }

        /// <summary>Calls a parameterless script method by name, logging what it throws; a method that answers IEnumerator runs as a coroutine.</summary>
        static bool Call(MonoBehaviour m, string name)
        {
            var method = Methods(m.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (method == null) return false;
            Invoke(m, method, new object[0]);
            return true;
        }

        static void Invoke(MonoBehaviour m, MethodInfo method, object[] args)
        {
            try
            {
                if (method.Invoke(m, args) is IEnumerator routine) m.StartCoroutine_Auto(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>The method a message reaches: the overload whose one parameter takes the value as it is, else a parameterless one.
        /// A message without a value also reaches a one-parameter method, which gets that type's default, as reflection hands it.</summary>
        static MethodInfo Receiver(MonoBehaviour m, string name, object value, bool hasValue)
        {
            var candidates = Methods(m.GetType(), name);
            if (hasValue)
            {
                var typed = candidates.FirstOrDefault(x =>
                {
                    var ps = x.GetParameters();
                    return ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value));
                });
                if (typed != null) return typed;
            }
            return candidates.FirstOrDefault(x => x.GetParameters().Length == 0) ?? (hasValue ? null : candidates.FirstOrDefault(x => x.GetParameters().Length == 1));
        }

        static bool Deliver(GameObject o, string name, object value, bool hasValue)
        {
            var received = false;
            if (!o.Runs) return false;
            foreach (var c in o.components.ToArray())
            {
                if (!(c is MonoBehaviour m) || m.destroyed) continue;
                var method = Receiver(m, name, value, hasValue);
                if (method == null) continue;
                received = true;
                Invoke(m, method, method.GetParameters().Length == 1 ? new[] { value } : new object[0]);
            }
            return received;
        }

        internal static void Send(GameObject o, string name, object value, bool hasValue, bool requireReceiver)
        {
            if (!Deliver(o, name, value, hasValue) && requireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void Broadcast(GameObject o, string name, object value, bool hasValue, bool requireReceiver)
        {
            if (!BroadcastTo(o, name, value, hasValue) && requireReceiver)
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        static bool BroadcastTo(GameObject o, string name, object value, bool hasValue)
        {
            var received = Deliver(o, name, value, hasValue);
            foreach (var child in o.transform.children.ToArray())
                if (!child.owner.destroyed) received |= BroadcastTo(child.owner, name, value, hasValue);
            return received;
        }

        internal static Type FindType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));

        /// <summary>Instantiate: the object and its children with their components and fields; references into the copied tree point at the copies.</summary>
        internal static GameObject Copy(GameObject original, Vector3 position, Quaternion rotation, Dictionary<Object, Object> map = null)
        {
            map = map ?? new Dictionary<Object, Object>();
            var all = new List<GameObject>();
            Collect(original, all);
            var copies = new List<GameObject>();
            foreach (var o in all)
            {
                var copy = new GameObject(o);
                copies.Add(copy);
                map[o] = copy;
                foreach (var c in o.components)
                {
                    if (c.destroyed) continue;
                    var cc = (Component)c.ShallowCopy();
                    map[c] = cc;
                    copy.Attach(cc);
                    if (c == o.transformComponent) copy.transformComponent = (Transform)cc;
                }
            }
            foreach (var copy in copies)
                foreach (var c in copy.components)
                {
                    c.OnCopied(map);
                    if (!(c.GetType().Assembly == typeof(Object).Assembly)) Remap(c, map);
                }
            var root = (GameObject)map[original];
            root.name = original.name + "(Clone)";
            root.transform.parent = null;
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (var copy in copies) WakeObject(copy);
            return root;
        }

        static void Collect(GameObject o, List<GameObject> all)
        {
            all.Add(o);
            foreach (var child in o.transform.children) if (!child.owner.destroyed) Collect(child.owner, all);
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = f.GetValue(c);
                    if (value is Object o && map.TryGetValue(o, out var copy)) f.SetValue(c, copy);
                    else if (value is Array array && !(value is string))
                    {
                        var clone = (Array)array.Clone();
                        for (var i = 0; i < clone.Length; i++)
                            if (clone.GetValue(i) is Object e && map.TryGetValue(e, out var ec)) clone.SetValue(ec, i);
                        f.SetValue(c, clone);
                    }
                }
        }

        /// <summary>Runs one frame of the engine: Start, triggers, Update, coroutines, LateUpdate, then destroys and a level load.</summary>
        internal static void Step(float deltaTime)
        {
            // No script's FixedUpdate is called here, whereas Unity calls it on its fixed timestep
            // ahead of Update.
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Starts();
            Physics.Triggers();
            ForEachRunning(m => { if (m.started) Call(m, "Update"); });
            // Animation and audio times advance here, before coroutines resume; Unity resumes
            // yield-null and WaitForSeconds coroutines after Update and only then runs its
            // internal animation update.
            foreach (var o in objects.ToArray())
                if (o.Runs) foreach (var c in o.components.ToArray()) if (!c.destroyed) c.EngineUpdate(deltaTime);
            ForEachRunning(m =>
            {
                for (var i = 0; i < m.repeats.Count; i++)
                {
                    var r = m.repeats[i];
                    if (Time.time < r.next) continue;
                    m.repeats[i] = (r.method, r.next + Math.Max(r.rate, 1e-4f), r.rate);
                    Call(m, r.method);
                }
                foreach (var co in m.coroutines.ToArray()) if (!co.done && Ready(co)) Resume(co);
            });
            ForEachRunning(m => { if (m.started) Call(m, "LateUpdate"); });
            EndOfFrame();
        }

        /// <summary>Steps frames of the given length until the seconds have passed.</summary>
        internal static void Run(float seconds, float deltaTime = 0.05f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        static void Starts()
        {
            for (var again = true; again;)
            {
                again = false;
                ForEachRunning(m =>
                {
                    if (m.started || !m.awoken) return;
                    m.started = true;
                    again = true;
                    Call(m, "Start");
                });
            }
        }

        static void ForEachRunning(Action<MonoBehaviour> action)
        {
            foreach (var o in objects.ToArray())
            {
                if (!o.Runs) continue;
                foreach (var c in o.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed && o.Runs) action(m);
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co.waitFor is Coroutine inner) return inner.done;
            if (co.waitFor is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
            return frame >= co.resumeFrame;
        }

        /// <summary>Moves a coroutine on to its next yield and notes what it waits for.</summary>
        internal static void Resume(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more || co.owner.destroyed)
            {
                Finish(co);
                return;
            }
            var current = co.routine.Current;
            co.waitFor = current;
            co.resumeFrame = frame + 1;
            if (current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
            if (current is Coroutine inner)
            {
                if (inner.done) co.waitFor = null;
                else inner.waiter = co;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines.Remove(co);
            var waiter = co.waiter;
            co.waiter = null;
            if (waiter != null && !waiter.done && waiter.owner.owner.Runs) Resume(waiter);
        }

        static void EndOfFrame()
        {
            var due = pendingDestroys.Where(d => d.at <= Time.time + 1e-5f).ToList();
            pendingDestroys.RemoveAll(d => due.Contains(d));
            foreach (var d in due) DestroyNow(d.target);
            if (pendingLevel == null) return;
            var level = pendingLevel;
            pendingLevel = null;
            foreach (var o in objects.ToArray())
                if (!o.transform.root.owner.keepOnLoad) DestroyNow(o);
            pendingDestroys.Clear();
            // By this point every object not kept on load is already destroyed, whereas Unity,
            // asked for a level missing from the build, logs an error and keeps the current scene.
            if (!scenes.Contains(level))
            {
                report?.Invoke("scene " + level + " is not in the build");
                return;
            }
            LoadScene(level);
        }

        internal static void DestroyNow(Object target)
        {
            if (target == null) return;
            if (target is GameObject o)
            {
                foreach (var child in o.transform.children.ToArray()) DestroyNow(child.owner);
                o.transform.parent?.children.Remove(o.transform);
                o.destroyed = true;
                objects.Remove(o);
                foreach (var c in o.components.ToArray()) DestroyNow(c);
            }
            else if (target is Component c)
            {
                // Destroying an object's own Transform destroys the whole object here; Unity
                // refuses and logs an error that tells the caller to destroy the game object
                // instead.
                if (c is Transform && !c.owner.destroyed && c.owner.transformComponent == c)
                {
                    DestroyNow(c.owner);
                    return;
                }
                (c as MonoBehaviour)?.StopCoroutines();
                c.destroyed = true;
                c.owner.components.Remove(c);
                Physics.Forget(c);
            }
            else target.destroyed = true;
        }
    }
}
