// Stand-in for the Unity engine (objects, components, scenes, the frame loop, coroutines and
// invokes). Not the engine: a plain replacement that lets the game's scripts run as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj, float t = 0f) { Engine.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            go.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return Engine.FindAll<T>().FirstOrDefault(); }
        /// <summary>
        /// Only a GameObject can be passed here, and a component throws on the cast; Unity copies a
        /// component's whole GameObject and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)(Object)Engine.Copy((GameObject)(Object)original, null); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes here: no OnEnable or OnDisable is sent, and Awake waits for the
        /// next Frame, while Unity sends these during SetActive.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        /// <summary>
        /// Inactive objects are searched too here, while Unity's GetComponentInChildren returns
        /// only components found on active objects.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy) return new T[0];
            return components.OfType<T>().Concat(transform.children.SelectMany(x => x.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        internal virtual Component Copy() { return (Component)MemberwiseClone(); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done = true;
        public bool isDone { get { return done; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waitUntil;
        internal bool finished;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(x => x.owner == this && x.method == methodName); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// A plain constructor call here, while Unity's CreateInstance also sends Awake and
        /// OnEnable to the new object.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    /// <summary>
    /// The engine's part: builds scenes through the host's builders and runs frames.
    /// </summary>
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool building;
        static string pendingScene;
        internal static int pendingRequests;

        /// <summary>Each scene's builder, given by the host: it creates the scene's objects.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static TextWriter Out = Console.Out;
        public static string ActiveScene { get; private set; }
        /// <summary>The live objects without a parent, in the order of creation.</summary>
        public static List<GameObject> Roots { get { return objects.Where(x => x.transform.parent == null).ToList(); } }
        public static bool QuitRequested { get; internal set; }
        /// <summary>True while a web request is under way.</summary>
        public static bool WebPending { get { return pendingRequests > 0; } }

        public static void Log(string line) { lock (Out) Out.WriteLine(line); }

        /// <summary>Forgets every object, scene and pending call, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) Kill(go);
            coroutines.Clear(); invokes.Clear(); destroys.Clear(); posted.Clear(); keysDown.Clear();
            pendingScene = null; ActiveScene = null; QuitRequested = false; Time.time = 0f;
        }

        /// <summary>Runs an action at the start of the next frame (callbacks of outside services).</summary>
        public static void Post(Action action) { posted.Add(action); }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static void LoadNow(string scene)
        {
            foreach (var go in objects.ToList())
                if (!Root(go).keep) Kill(go);
            ActiveScene = scene;
            Log("[scene " + scene + "]");
            building = true;
            try { Scenes[scene](); }
            finally { building = false; }
            foreach (var b in Behaviours()) Awake(b);
        }

        internal static void LoadLater(string scene) { pendingScene = scene; }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var calls = posted.ToList();
            posted.Clear();
            foreach (var call in calls) Guard(call);
            foreach (var b in Behaviours()) Awake(b);
            foreach (var b in Behaviours())
                if (!b.started && Runs(b)) { b.started = true; Send(b, "Start"); }
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Send(b, "Update");
            foreach (var co in coroutines.ToList()) Step(co);
            coroutines.RemoveAll(x => x.finished);
            foreach (var inv in invokes.ToList())
            {
                if (!Object.Alive(inv.owner)) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
            foreach (var b in Behaviours()) if (b.started && Runs(b)) Send(b, "LateUpdate");
            keysDown.Clear();
            foreach (var d in destroys.ToList())
                if (d.Value <= Time.time) { destroys.Remove(d); Kill(d.Key); }
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                LoadNow(scene);
            }
        }

        static bool Runs(MonoBehaviour b) { return Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy; }
        static GameObject Root(GameObject go) { return go.transform.parent == null ? go : Root(go.transform.parent.gameObject); }

        static List<MonoBehaviour> Behaviours() { return objects.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToList(); }

        internal static IEnumerable<T> FindAll<T>()
        {
            return objects.Where(x => !x.destroyed && x.activeInHierarchy).SelectMany(x => x.components.OfType<T>());
        }

        internal static void Added(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null && !building && c.gameObject.activeInHierarchy) Awake(b);
        }

        static void Awake(MonoBehaviour b)
        {
            if (b.awoken || !Object.Alive(b) || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Send(b, "Awake");
        }

        /// <summary>Calls a message (a method found by name, private ones included) and prints what it throws.</summary>
        internal static void Send(MonoBehaviour b, string method)
        {
            var type = b.GetType();
            MethodInfo m;
            if (!methods.TryGetValue(type.FullName + "." + method, out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[type.FullName + "." + method] = m;
            }
            // The return value is dropped, so an IEnumerator Start or Awake never runs its body
            // here, while Unity runs an IEnumerator Start as a coroutine.
            if (m != null) Guard(() => m.Invoke(b, null));
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                var at = (e.StackTrace ?? "").Split('\n').FirstOrDefault(x => x.Contains(" at ")) ?? "";
                Log("EXCEPTION " + e.GetType().Name + ": " + e.Message + " " + at.Trim());
            }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                // Only the owner's destruction ends a coroutine here, while Unity also stops
                // coroutines when the owner's GameObject is deactivated.
                if (!Object.Alive(co.owner)) { co.finished = true; return; }
                if (co.waitUntil != null)
                {
                    if (!co.waitUntil()) return;
                    co.waitUntil = null;
                }
                var top = co.stack.Peek();
                bool more = false;
                Guard(() => more = top.MoveNext());
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.finished = true;
                    continue;
                }
                var current = top.Current;
                if (current == null) { var frame = Time.time; co.waitUntil = () => Time.time > frame; return; }
                var seconds = current as WaitForSeconds;
                var operation = current as AsyncOperation;
                var www = current as WWW;
                var inner = current as Coroutine;
                if (seconds != null) { var until = Time.time + seconds.seconds; co.waitUntil = () => Time.time >= until; }
                else if (operation != null) co.waitUntil = () => operation.isDone;
                else if (www != null) co.waitUntil = () => www.isDone;
                else if (inner != null) co.waitUntil = () => inner.finished;
                else if (current is IEnumerator) { co.stack.Push((IEnumerator)current); continue; }
                else { var frame = Time.time; co.waitUntil = () => Time.time > frame; }
                return;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (Object.Alive(obj)) destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>
        /// No OnDestroy or OnDisable message is sent here, while Unity sends these when it destroys
        /// a behaviour.
        /// </summary>
        static void Kill(Object obj)
        {
            if (!Object.Alive(obj)) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                // Destroying a Transform destroys its whole GameObject here, while Unity refuses
                // to destroy a Transform and logs an error.
                if (c is Transform) { Kill(c.gameObject); return; }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
            go.transform.SetParent(null);
            go.destroyed = true;
            go.components.ForEach(x => x.destroyed = true);
            objects.Remove(go);
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            bool wasBuilding = building;
            building = true;
            var copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
            copy.active = original.active;
            copy.transform.SetParent(parent);
            foreach (var c in original.components.Where(x => !(x is Transform)))
            {
                // A shallow copy of every field, private ones included: a reference to an object
                // inside the copied hierarchy still points at the original here, while Unity
                // copies only serialized fields and points such references at the copy.
                var cc = c.Copy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour) ((MonoBehaviour)cc).awoken = ((MonoBehaviour)cc).started = false;
                copy.components.Add(cc);
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform);
            building = wasBuilding;
            if (!building) foreach (var c in copy.GetComponentsInChildren<MonoBehaviour>()) Added(c);
            return copy;
        }
    }
}
