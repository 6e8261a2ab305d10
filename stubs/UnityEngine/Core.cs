// Stand-in for the Unity engine's API (not the engine): objects, the scene, components and the
// player loop that the host drives, written from what this project's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => (!a || !b) ? (!a && !b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object ob ? this == ob : (o == null && !this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        internal virtual Object Copy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => original.Copy();

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object o = original.Copy();
            if (o is GameObject g) { g.transform.position = position; g.transform.rotation = rotation; }
            return o;
        }

        public static void Destroy(Object o)
        {
            if (!o) return;
            // Destruction takes effect at once here, so the object drops out of Find and the loop
            // in the same frame; Unity destroys it only after the current frame's update loop.
            o.destroyed = true;
            if (o is GameObject g)
            {
                foreach (Component c in g.components) c.destroyed = true;
                foreach (Transform t in g.transform.children.ToArray()) Destroy(t.gameObject);
                g.transform.parent = null;
            }
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        bool activeSelf = true;
        internal bool isAsset;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            PlayerLoop.roots.Add(this);
        }

        /// <summary>The object's own flag.</summary>
        public bool active { get => activeSelf; set => activeSelf = value; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !isAsset && (transform.parent == null ? PlayerLoop.roots.Contains(this) : transform.parent.gameObject.inScene);

        public void SetActiveRecursively(bool state)
        {
            activeSelf = state;
            foreach (Transform t in transform.children) t.gameObject.SetActiveRecursively(state);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            if (PlayerLoop.awake && inScene && c is MonoBehaviour b) PlayerLoop.Awake(b);
            return c;
        }

        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Camera camera => GetComponent<Camera>();
        public GUIText guiText => GetComponent<GUIText>();
        public AudioSource audio => GetComponent<AudioSource>();

        /// <summary>Among active objects; a leading "/" means a root object.</summary>
        public static GameObject Find(string name)
        {
            // A name with '/' inside is compared as a plain name here, whereas Unity reads it as a
            // path down the hierarchy.
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            foreach (GameObject g in PlayerLoop.Objects())
                if (g.name == name && (!rootOnly || g.transform.parent == null)) return g;
            return null;
        }

        public void SendMessage(string methodName) => Send(methodName, new object[0]);
        public void SendMessage(string methodName, object value) => Send(methodName, new[] { value });

        void Send(string methodName, object[] args)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo m = PlayerLoop.Method(b.GetType(), methodName, args.Length);
                if (m == null) continue;
                received = true;
                PlayerLoop.Call(b, m, args);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal override Object Copy()
        {
            var map = new Dictionary<Object, Object>();
            GameObject g = Clone(map);
            g.name = name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component src && !(src is Transform)) CopyFields(src, (Component)kv.Value, map);
            if (PlayerLoop.awake)
                foreach (Object o in map.Values)
                    if (o is MonoBehaviour b) PlayerLoop.Awake(b);
            return g;
        }

        GameObject Clone(Dictionary<Object, Object> map)
        {
            var g = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = g;
            g.transform.localPosition = transform.localPosition;
            g.transform.localRotation = transform.localRotation;
            g.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = g;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform t in transform.children)
            {
                GameObject child = t.gameObject.Clone(map);
                PlayerLoop.roots.Remove(child);
                child.transform.Attach(g.transform);
            }
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied too unless marked NonSerialized; Unity's
                    // Instantiate copies only serialized fields (public or SerializeField) and
                    // leaves other private fields at their defaults.
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    object v = f.GetValue(src);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
                    f.SetValue(dst, v);
                }
            if (dst is Renderer r && r.material != null) r.material = new Material(r.material);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Renderer renderer => gameObject.renderer;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Camera camera => gameObject.camera;
        public GUIText guiText => gameObject.guiText;
        public AudioSource audio => gameObject.audio;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                PlayerLoop.roots.Remove(gameObject);
                _parent?.children.Remove(this);
                _parent = null;
                if (value != null) Attach(value);
                else if (!gameObject.destroyed && !gameObject.isAsset) PlayerLoop.roots.Add(gameObject);
                position = p;
                rotation = r;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
        }

        internal void Attach(Transform p) { _parent = p; p.children.Add(this); }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(localRotation) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public void Translate(Vector3 v, Space space) => position += space == Space.World ? v : rotation * v;
        public void Translate(float x, float y, float z, Space space) => Translate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            Coroutine c = StartCoroutine((IEnumerator)PlayerLoop.Method(GetType(), methodName, 0).Invoke(this, null));
            c.method = methodName;
            return c;
        }

        /// <summary>Stops the coroutines this behaviour started by that name.</summary>
        public void StopCoroutine(string methodName) => PlayerLoop.StopCoroutines(this, methodName);
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string method;
        internal bool done;
        internal object waitFor;
        internal double until;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The player loop, driven by the host: Awake once the scene is built, then frames of Start,
    /// FixedUpdate, Update, coroutines and OnGUI, and OnApplicationQuit at the end.
    /// </summary>
    public static class PlayerLoop
    {
        public const float step = 0.02f;
        internal static List<GameObject> roots = new List<GameObject>();
        internal static bool awake;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static int runningCoroutines => coroutines.Count(c => !c.done);

        internal static IEnumerable<GameObject> Objects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                if (g.destroyed || !g.active) continue;
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i].gameObject);
            }
        }

        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return methods[(type, name, args)] = found;
        }

        internal static void Call(MonoBehaviour b, MethodInfo m, object[] args = null)
        {
            try { m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name, 0);
            if (m != null) Call(b, m);
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        static List<MonoBehaviour> Behaviours() =>
            Objects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>Awake of every scene component, once the host has built and wired the scene.</summary>
        public static void Awake()
        {
            awake = true;
            foreach (MonoBehaviour b in Behaviours()) Awake(b);
        }

        public static void Frame()
        {
            Time.Advance();
            List<MonoBehaviour> all = Behaviours();
            foreach (MonoBehaviour b in all)
                if (Live(b) && !b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate runs exactly once per frame here while timeScale is above zero; Unity
            // runs it as many times as the elapsed fixed steps need, which can be zero or several.
            if (Time.timeScale > 0)
                foreach (MonoBehaviour b in all) if (Live(b) && b.started) Call(b, "FixedUpdate");
            foreach (MonoBehaviour b in all) if (Live(b) && b.started) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToArray()) Resume(c);
            coroutines.RemoveAll(c => c.done);
            GUI.BeginFrame();
            foreach (MonoBehaviour b in all)
                if (Live(b) && b.started) { GUI.matrix = Matrix4x4.identity; Call(b, "OnGUI"); }
            GUI.EndFrame();
            Input.EndFrame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationQuit");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string method)
        {
            foreach (Coroutine c in coroutines) if (c.owner == owner && c.method == method) c.done = true;
        }

        static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (c.owner.destroyed) { c.done = true; return; }
            if (c.waitFor is Coroutine inner && !inner.done) return;
            if (c.waitFor is WaitForSeconds && Time.exact < c.until - 1e-6) return;
            Advance(c);
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogException(e); return; }
            c.waitFor = c.routine.Current;
            if (c.waitFor is WaitForSeconds w) c.until = Time.exact + w.seconds;
        }
    }
}
