// Stand-in for the game engine's runtime (UnityEngine): the scene and its frame loop with the
// lifecycle messages, coroutines, Instantiate and Destroy, time, input, the application, PlayerPrefs
// and logging. The static class Engine is the host's side of it, used by the example program and the
// tests: build a scene, mark prefabs, step frames, press Escape and read what the game reports.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FixedStep = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Action buildScene;
        static bool building, escapeQueued;
        static double time, realtime, fixedAccumulator;
        internal static bool escapePressed, reloadRequested;
        internal static int frame;

        /// <summary>Each line the game reports: text, show, hide, sound, ad and log lines.</summary>
        public static event Action<string> Output;

        public static bool QuitRequested { get; internal set; }

        /// <summary>Starts afresh and builds the scene; LoadLevel builds it again with the same code.</summary>
        public static void Load(Action build)
        {
            Network.Shutdown();
            ClearScene();
            time = realtime = fixedAccumulator = 0;
            frame = 0;
            Time.timeScale = 1;
            Time.deltaTime = 0;
            QuitRequested = escapeQueued = escapePressed = reloadRequested = false;
            AudioListener.volume = 1;
            PlayerPrefs.values = null;
            Physics2D.ignoredLayers.Clear();
            buildScene = build;
            Build();
        }

        /// <summary>Closes the network and takes this copy off the host list, as the engine does on quit.</summary>
        public static void Shutdown() { Network.Shutdown(); }

        /// <summary>A prefab and its children take no part in the frame loop; its copies do.</summary>
        public static void MarkPrefab(GameObject prefab) { prefab.prefab = true; }

        internal static GameObject FindPrefab(string name)
        {
            return objects.FirstOrDefault(o => o.prefab && o.name == name);
        }

        /// <summary>Escape is down during the next frame.</summary>
        public static void PressEscape() { escapeQueued = true; }

        /// <summary>The objects in play: active, not destroyed, not prefabs.</summary>
        public static IEnumerable<GameObject> InPlay()
        {
            return objects.Where(o => o.activeInHierarchy && !IsPrefab(o)).ToList();
        }

        /// <summary>Runs the game for the given time in frames of FixedStep, without sleeping.</summary>
        public static void Run(float seconds)
        {
            for (double t = FixedStep / 2; t < seconds && !QuitRequested; t += FixedStep) Step(FixedStep);
        }

        /// <summary>One frame of the given length.</summary>
        public static void Step(float seconds)
        {
            frame++;
            realtime += seconds;
            // Real time here is the sum of the stepped frame lengths, not the wall clock as in
            // Unity, so Run advances it without waiting.
            Time.realtimeSinceStartup = (float)realtime;
            float scaled = seconds * Time.timeScale;
            time += scaled;
            Time.time = (float)time;
            escapePressed = escapeQueued;
            escapeQueued = false;
            Network.Poll();
            fixedAccumulator += scaled;
            while (fixedAccumulator >= FixedStep - 1e-6)
            {
                fixedAccumulator -= FixedStep;
                StartBehaviours();
                Time.deltaTime = FixedStep;
                Physics2D.SavePositions();
                Broadcast("FixedUpdate");
                Physics2D.Simulate();
            }
            Time.deltaTime = scaled;
            StartBehaviours();
            // Only FixedUpdate and Update are broadcast; this stub never sends LateUpdate, which
            // Unity calls after every Update.
            Broadcast("Update");
            escapePressed = false;
            RunCoroutines();
            Network.Tick();
            foreach (var due in timedDestroys.Where(d => d.Value <= time + 1e-6).ToList())
            {
                timedDestroys.Remove(due);
                pendingDestroys.Add(due.Key);
            }
            foreach (var obj in pendingDestroys.ToList()) DestroyNow(obj);
            pendingDestroys.Clear();
            if (reloadRequested)
            {
                reloadRequested = false;
                ClearScene();
                Build();
            }
        }

        internal static void Report(string line)
        {
            if (Output != null) Output(line);
        }

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Report("log " + e.GetType().Name + ": " + e.Message);
        }

        static void Build()
        {
            building = true;
            try { buildScene(); }
            finally { building = false; }
            // Only OnEnable is sent; this stub never sends Awake, which Unity calls on each
            // behaviour before OnEnable.
            foreach (var go in InPlay()) SendToAll(go, "OnEnable");
        }

        static void ClearScene()
        {
            foreach (var co in coroutines.ToList()) Stop(co);
            foreach (var go in objects) MarkDestroyed(go);
            objects.Clear();
            timedDestroys.Clear();
            pendingDestroys.Clear();
            Physics2D.contacts.Clear();
            Network.sceneViews = 0;
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static Component Add(GameObject go, Component component)
        {
            component.owner = go;
            go.components.Add(component);
            NetworkView view = component as NetworkView;
            if (view != null && building) view.viewID = new NetworkViewID(++Network.sceneViews);
            return component;
        }

        /// <summary>The network views under root, or in the whole scene outside the prefabs.</summary>
        internal static IEnumerable<NetworkView> Views(GameObject root)
        {
            var scope = root == null ? objects.Where(o => !IsPrefab(o)) : Tree(root);
            return scope.SelectMany(o => o.components.OfType<NetworkView>()).ToList();
        }

        internal static bool IsPrefab(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (t.gameObject.prefab) return true;
            }
            return false;
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (building) return;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                if (t.name == "Canvas")
                {
                    Report((go.activeSelf ? "show " : "hide ") + go.name);
                    break;
                }
            }
            if (IsPrefab(go)) return;
            if (!wasActive && go.activeInHierarchy)
            {
                foreach (var g in Tree(go).Where(g => g.activeInHierarchy)) SendToAll(g, "OnEnable");
            }
            // Deactivation only stops coroutines here; Unity would also send OnDisable to the
            // behaviours that go inactive.
            if (wasActive && !go.activeInHierarchy)
            {
                foreach (var co in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy).ToList()) Stop(co);
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name), out found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name);
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the method of that name if the behaviour has one; an exception is logged.</summary>
        internal static void Send(MonoBehaviour behaviour, string name, params object[] args)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), name);
            if (method == null || behaviour.destroyed) return;
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            try
            {
                for (int i = 0; i < values.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (i >= args.Length) values[i] = parameters[i].DefaultValue;
                    else values[i] = type.IsInstanceOfType(args[i]) ? args[i] : Convert.ChangeType(args[i], type);
                }
                method.Invoke(behaviour, values);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void SendToAll(GameObject go, string name, params object[] args)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) Send(b, name, args);
        }

        /// <summary>Sends the message to every active behaviour in the scene.</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var go in InPlay())
            {
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.enabled && b.started && go.activeInHierarchy) Send(b, name, args);
                }
            }
        }

        static void StartBehaviours()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var waiting = InPlay().SelectMany(o => o.components.OfType<MonoBehaviour>())
                    .Where(b => b.enabled && !b.started).ToList();
                if (waiting.Count == 0) return;
                foreach (var b in waiting)
                {
                    if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    Send(b, "Start");
                }
            }
        }

        // ---- Instantiate and Destroy ----

        /// <summary>
        /// Copies the whole hierarchy with its components' fields; a field that points into the copied
        /// hierarchy points into the copy.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(root, null, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (!building && copy.activeInHierarchy)
            {
                foreach (var g in Tree(copy).Where(g => g.activeInHierarchy)) SendToAll(g, "OnEnable");
            }
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            if (!source.activeSelf) go.SetActive(false);
            go.transform.Attach(parent);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var component in source.components.Skip(1))
            {
                map[component] = Add(go, (Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public fields, and every field of engine types, are copied. Unity also
                    // copies private fields marked SerializeField, which this stub leaves at their
                    // defaults.
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || !(field.IsPublic || engineType)) continue;
                    field.SetValue(copy, Remap(field.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object mapped;
            if (value is Object && map.TryGetValue((Object)value, out mapped)) return mapped;
            Array array = value as Array;
            if (array == null || !typeof(Object).IsAssignableFrom(array.GetType().GetElementType())) return value;
            Array copy = (Array)array.Clone();
            for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
            return copy;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            if (delay > 0) timedDestroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
            else pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (var g in Tree(go).ToList())
                {
                    // Destroyed objects get no OnDisable or OnDestroy in this stub, unlike Unity.
                    MarkDestroyed(g);
                    objects.Remove(g);
                }
                go.transform.Attach(null);
            }
            else
            {
                ((Component)obj).owner.components.Remove((Component)obj);
                obj.destroyed = true;
            }
            foreach (var co in coroutines.Where(c => c.owner.destroyed).ToList()) Stop(co);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    Stop(co);
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                if (top.Current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                co.waitingFor = top.Current;
                co.sinceFrame = frame;
                if (co.waitingFor is WaitForSeconds) co.until = time + ((WaitForSeconds)co.waitingFor).seconds - 1e-6;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (frame <= co.sinceFrame) return false;
            if (co.waitingFor is WaitForSeconds) return time >= co.until;
            if (co.waitingFor is WaitUntil) return ((WaitUntil)co.waitingFor).predicate();
            if (co.waitingFor is Coroutine) return ((Coroutine)co.waitingFor).done;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                bool ready;
                try { ready = Ready(co); }
                catch (Exception e)
                {
                    LogException(e);
                    Stop(co);
                    continue;
                }
                if (ready) Advance(co);
            }
        }

        /// <summary>Disposing the iterators runs their finally blocks, which releases their locks.</summary>
        static void Stop(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var routine in co.stack)
            {
                try { (routine as IDisposable)?.Dispose(); }
                catch (Exception e) { LogException(e); }
            }
            co.stack.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int sinceFrame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }

        /// <summary>Both ends can come out.</summary>
        public static float Range(float min, float max) { return min + (max - min) * generator.Next(0, 1000001) / 1000000f; }
    }

    public static class Debug
    {
        /// <summary>
        /// The message goes out as an output line starting with "log" rather than to the Unity
        /// console.
        /// </summary>
        public static void Log(object message) { Engine.Report("log " + message); }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && Engine.escapePressed; }
    }

    public static class Application
    {
        /// <summary>
        /// This is always 0 here, whereas Unity gives the index of the level last loaded; LoadLevel
        /// below likewise ignores its index and rebuilds the one scene given to Engine.Load.
        /// </summary>
        public static int loadedLevel { get { return 0; } }

        /// <summary>At the end of the frame the scene is destroyed and the host builds it again.</summary>
        public static void LoadLevel(int index) { Engine.reloadRequested = true; }

        public static void Quit() { Engine.QuitRequested = true; }
    }

    /// <summary>Kept in the file named by TANK_PLAYERPREFS, by default in the temp folder.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;

        static string Path
        {
            get
            {
                return Environment.GetEnvironmentVariable("TANK_PLAYERPREFS")
                    ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tank-playerprefs.txt");
            }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(Path))
                    {
                        foreach (var line in File.ReadAllLines(Path).Select(l => l.Split('=')).Where(p => p.Length == 2))
                        {
                            values[line[0]] = int.Parse(line[1]);
                        }
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Values reach the file only on Save; Unity also writes them when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(Path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
