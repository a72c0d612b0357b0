// Stand-in for the Unity engine (not Unity's code): objects, the hierarchy, the MonoBehaviour life cycle,
// coroutines and the player loop, with the plain behaviour that ../shared/DESIGN.md gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        private static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives the bare name, whereas Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original);

        public static void Destroy(Object obj, float t = 0)
        {
            if (!obj) return;
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        /// <summary>
        /// Does nothing in this stub, and PlayerLoop.Reset destroys every object, so such a target
        /// does not outlive a reset. In Unity such an object survives a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Only the Components list is searched, so T = GameObject gives an empty array here, while
        /// Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.Components.OfType<T>().Where(c => c is Component k && k.gameObject.activeInHierarchy
                && (!(c is Behaviour b) || b.enabled)).ToArray();
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private bool m_ActiveSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform here, so GetComponent<RectTransform>() never
            // gives null. In Unity a new GameObject has a plain Transform, and that call on it
            // gives null.
            var t = new RectTransform();
            t.m_GameObject = this;
            m_Components.Add(t);
            PlayerLoop.Roots.Add(this);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy) && !m_Destroyed;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            PlayerLoop.ActivationChanged(this, was);
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var go in transform.Walk(includeInactive))
                foreach (var c in go.m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var go in transform.Walk(includeInactive))
                foreach (var c in go.m_Components) if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            PlayerLoop.Components.Add(c);
            if (activeInHierarchy && c is Behaviour b) PlayerLoop.Wake(b);
            return c;
        }

        /// <summary>Finds an active object by name, or by a path whose first part is an active root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Split('/', 2);
                var root = PlayerLoop.Roots.FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
                return root?.transform.Find(parts[1])?.gameObject;
            }
            foreach (var root in PlayerLoop.Roots.ToList())
                foreach (var go in root.transform.Walk(false))
                    if (go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent => m_Parent;

        /// <summary>
        /// No rotation is kept: the world position is only scaled and offset by the parents, where
        /// Unity also turns it by their rotations.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return localPosition;
                var s = m_Parent.lossyScale;
                return m_Parent.position + new Vector3(s.x * localPosition.x, s.y * localPosition.y, s.z * localPosition.z);
            }
            set
            {
                if (m_Parent == null) { localPosition = value; return; }
                var s = m_Parent.lossyScale; var d = value - m_Parent.position;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        internal Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return localScale;
                var p = m_Parent.lossyScale;
                return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
            }
        }

        public void SetParent(Transform parent)
        {
            bool was = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else PlayerLoop.Roots.Remove(gameObject);
            // localPosition is left as it is, so the world position moves with the new parent.
            // Unity's SetParent(parent) keeps the world position instead.
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
            else PlayerLoop.Roots.Add(gameObject);
            PlayerLoop.ActivationChanged(gameObject, was);
        }

        /// <summary>Finds a descendant by a path of child names, inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (var part in path.Split('/'))
            {
                cur = cur.m_Children.FirstOrDefault(c => c.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return gameObject;
            foreach (var c in m_Children.ToList())
                foreach (var g in c.Walk(includeInactive)) yield return g;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// This is just localPosition here, with anchors and pivot ignored. In Unity it is measured
        /// from the anchors' reference point, so the two agree only when that point is the parent's
        /// pivot.
        /// </summary>
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken, m_Started, m_OnEnabledCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (!gameObject.activeInHierarchy || !m_Awoken) return;
                if (value) PlayerLoop.Enable(this); else PlayerLoop.Disable(this);
            }
        }

        /// <summary>Per-frame work of the engine's own components (audio, video, animation).</summary>
        internal virtual void EngineTick(float deltaTime) { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.m_Done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in PlayerLoop.Coroutines) if (c.m_Owner == this) c.m_Done = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
        internal float m_WaitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        internal bool Ready(bool endOfFrame)
        {
            switch (m_Wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return Time.time >= m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return !endOfFrame;
            }
        }

        internal void Step()
        {
            while (!m_Done)
            {
                if (!m_Owner || !m_Owner.gameObject.activeInHierarchy) { m_Done = true; return; }
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_Done = true; return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { m_Done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_IsDone = () => true;
        public bool isDone => m_IsDone();
    }

    /// <summary>The player loop that Unity would run: the host calls <see cref="RunFrame"/> once a frame.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The scene's root objects, for the host.</summary>
        public static IReadOnlyList<GameObject> RootGameObjects => Roots.ToList();

        /// <summary>Installs the main thread's SynchronizationContext (await continuations run in the next frame).</summary>
        private static void Install() => SynchronizationContext.SetSynchronizationContext(s_Context);

        /// <summary>Destroys every object at once: a new, empty scene.</summary>
        public static void Reset()
        {
            foreach (var c in Components) { c.m_Destroyed = true; c.gameObject.m_Destroyed = true; }
            foreach (var g in Roots) foreach (var o in g.transform.Walk(true)) o.m_Destroyed = true;
            Roots.Clear(); Components.Clear(); Coroutines.Clear(); s_Destroys.Clear();
            Time.time = 0; Time.deltaTime = 0;
            Resources.Clear();
            Install();
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds of game time.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();
            s_Context.RunPosted();
            foreach (var b in Live<Behaviour>()) if (!b.m_Started && b.m_Awoken) { b.m_Started = true; Call(b, "Start"); }
            // Only Start and Update are called each frame. LateUpdate, FixedUpdate and the other
            // per-frame Unity messages never run in this stub.
            foreach (var b in Live<Behaviour>()) { b.EngineTick(deltaTime); if (b.m_Started) Call(b, "Update"); }
            RunCoroutines(false);
            RunCoroutines(true);
            foreach (var d in s_Destroys.Where(d => d.at <= Time.time).ToList()) { s_Destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
        }

        private static List<T> Live<T>() where T : Behaviour =>
            Components.OfType<T>().Where(b => b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy).ToList();

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
                if (!co.m_Done && co.Ready(endOfFrame)) co.Step();
            Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void Call(Behaviour b, string method)
        {
            var type = b.GetType();
            if (!s_Methods.TryGetValue((type, method), out var m))
            {
                for (var t = type; t != null && m == null && t != typeof(Behaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Methods[(type, method)] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
            if (b.m_Enabled && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.m_OnEnabledCalled) return;
            b.m_OnEnabledCalled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_OnEnabledCalled) return;
            b.m_OnEnabledCalled = false;
            // After OnDisable this also stops the behaviour's coroutines, so setting enabled to
            // false ends them here. Unity keeps a disabled MonoBehaviour's coroutines running and
            // stops them only when its game object is deactivated or the behaviour is destroyed.
            Call(b, "OnDisable");
            (b as MonoBehaviour)?.StopAllCoroutines();
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (wasActive == go.activeInHierarchy) return;
            foreach (var g in go.transform.Walk(true).ToList())
                foreach (var b in g.m_Components.OfType<Behaviour>().ToList())
                {
                    if (go.activeInHierarchy && g.activeInHierarchy) Wake(b);
                    else if (!go.activeInHierarchy) Disable(b);
                }
            if (!go.activeInHierarchy)
                foreach (var c in Coroutines) if (!c.m_Owner.gameObject.activeInHierarchy) c.m_Done = true;
        }

        internal static void ScheduleDestroy(Object obj, float at) => s_Destroys.Add((obj, at));

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Walk(true).ToList();
                foreach (var g in all) foreach (var b in g.m_Components.OfType<Behaviour>()) { Disable(b); if (b.m_Awoken) Call(b, "OnDestroy"); }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                Roots.Remove(go);
                foreach (var g in all) { g.m_Destroyed = true; foreach (var c in g.m_Components) { c.m_Destroyed = true; Components.Remove(c); } }
            }
            else if (obj is Component c)
            {
                // OnDestroy is called here even when Awake never ran. Unity calls it only on
                // behaviours whose object was once active.
                if (c is Behaviour b) { Disable(b); Call(b, "OnDestroy"); }
                // A Transform is removed here like any other component, whereas Unity does not
                // allow a Transform to be destroyed.
                c.gameObject.m_Components.Remove(c);
                Components.Remove(c);
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
            Coroutines.RemoveAll(co => !co.m_Owner);
        }

        /// <summary>Calls a method by name on every component of an object (as an animation event does).</summary>
        internal static void SendMessage(GameObject go, string method)
        {
            foreach (var b in go.m_Components.OfType<Behaviour>().ToList()) Call(b, method);
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> m_Queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) { lock (m_Queue) m_Queue.Enqueue((d, state)); }

            internal void RunPosted()
            {
                List<(SendOrPostCallback, object)> items;
                lock (m_Queue) { items = m_Queue.ToList(); m_Queue.Clear(); }
                foreach (var (d, s) in items)
                {
                    try { d(s); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    /// <summary>Instantiate: a copy of the hierarchy, serialized fields copied, references inside the copy remapped.</summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            var rootGo = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(rootGo, map);
            copy.name = rootGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c) PlayerLoop.Components.Add(c);
            if (copy.activeInHierarchy)
                foreach (var g in copy.transform.Walk(false).ToList())
                    foreach (var b in g.m_Components.OfType<Behaviour>().ToList()) PlayerLoop.Wake(b);
            return map[original];
        }

        private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            PlayerLoop.Roots.Remove(go);
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            if (src.transform.m_Parent == null || !map.ContainsKey(src.transform.m_Parent)) PlayerLoop.Roots.Add(go);
            return go;
        }

        private static bool Serialized(FieldInfo f, bool engineType) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (engineType ? !f.Name.StartsWith("m_Children") && f.Name != "m_Parent" : f.IsPublic || f.IsDefined(typeof(SerializeField)));

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, engine)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Events.UnityEventBase e:
                    var ne = (Events.UnityEventBase)Activator.CreateInstance(e.GetType());
                    foreach (var (target, method) in e.m_Persistent) ne.AddPersistentListener((Object)CopyValue(target, map), method);
                    return ne;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                // Other values are returned as they are, so a field holding a plain serializable
                // class is shared by the original and the clone. Unity copies such a class field
                // by field.
                default: return v;
            }
        }
    }
}
