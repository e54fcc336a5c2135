// Stand-in for the game engine's object model (UnityEngine): objects, components, behaviours,
// coroutines and the frame loop that calls them. Not the engine: a plain replacement with only what
// the scripts, the start (example/) and the tests call.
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

        public static GameObject Instantiate(GameObject original, Transform parent = null) => Engine.Copy(original, parent, null);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Copy(original, null, t => { t.position = position; t.rotation = rotation; });

        /// <summary>
        /// Destroying a component removes its whole GameObject here, unlike Unity, where Destroy on
        /// a component removes only that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroys.Add(obj as GameObject ?? ((Component)obj).gameObject);

        public static T FindObjectOfType<T>() where T : Object => Engine.Live<T>().FirstOrDefault();

        public static void DontDestroyOnLoad(Object target) => Engine.Root(target as GameObject ?? ((Component)target).gameObject).kept = true;
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool active = true;
        [NonSerialized] internal bool inScene, kept, destroyed;
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] public Transform transform;

        public GameObject(string name, params Type[] types) : this(name, true, types) { }

        /// <summary>Stand-in only: a prefab, an object outside every scene that gets no calls until copied.</summary>
        public static GameObject Prefab(string name, params Type[] types) => new GameObject(name, false, types);

        internal GameObject(string name, bool inScene, Type[] types)
        {
            this.name = name;
            this.inScene = inScene;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.all.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => Engine.Change(this, () => active = value);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Engine.Change(this, () => components.Add(c));
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).Where(g => g == this || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        public bool CompareTag(string tag) => this.tag == tag;

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tag == tag).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field: moving a parent leaves its children where they are, unlike Unity, where
        /// position is a world position that follows the parent.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 eulerAngles => rotation.eulerAngles;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Transform parent => parentT;

        public void SetParent(Transform value) => Engine.Change(gameObject, () =>
        {
            parentT?.children.Remove(this);
            parentT = value;
            value?.children.Add(this);
        });
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool awoken, started;
        internal bool on = true;
        public bool enabled { get => on; set => Engine.Change(gameObject, () => on = value); }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }
    }

    public class YieldInstruction
    {
        internal virtual bool KeepWaiting(float deltaTime) => false;
    }

    public class WaitForSeconds : YieldInstruction
    {
        float left;
        public WaitForSeconds(float seconds) { left = seconds; }
        internal override bool KeepWaiting(float deltaTime) => (left -= deltaTime) > 0f;
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
        internal override bool KeepWaiting(float deltaTime) => !isDone;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingFor;
        internal bool done;
        internal int frame;

        internal void Step()
        {
            frame = Engine.frameCount;
            try
            {
                if (routine.MoveNext()) waitingFor = routine.Current;
                else done = true;
            }
            catch (Exception e)
            {
                done = true;
                Console.WriteLine(e);
            }
        }
    }

    /// <summary>Stand-in only: the frame loop and the scenes, driven by the start and the tests.</summary>
    public static class Engine
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<GameObject> destroys = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        static HashSet<(Collider, CharacterController)> inside = new HashSet<(Collider, CharacterController)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string activeScene, pendingScene;
        internal static int frameCount;

        internal static string ServerBase => Environment.GetEnvironmentVariable("STUB_SERVER") ?? "http://127.0.0.1:5080";

        /// <summary>Runs one frame that lasts deltaTime seconds before Time.timeScale.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            foreach (Behaviour b in Live<MonoBehaviour>().ToList())
                if (!b.started && IsLive(b)) { b.started = true; Send(b, "Start"); }
            foreach (Behaviour b in Live<MonoBehaviour>().ToList())
                if (b.started && IsLive(b)) Send(b, "Update");
            foreach (Coroutine c in routines.ToList())
            {
                // Only stopped, finished or destroyed coroutines are dropped, so one on a
                // deactivated object keeps running, unlike Unity, which stops an object's
                // coroutines when it is deactivated.
                if (c.done || c.owner.gameObject.destroyed) { routines.Remove(c); continue; }
                if (c.frame == frameCount || (c.waitingFor as YieldInstruction)?.KeepWaiting(Time.deltaTime) == true) continue;
                c.Step();
            }
            Triggers();
            foreach (GameObject g in destroys.ToList()) Kill(g);
            destroys.Clear();
            if (pendingScene != null)
            {
                foreach (GameObject g in all.Where(g => g.transform.parent == null && g.inScene && !g.kept).ToList()) Kill(g);
                activeScene = pendingScene;
                pendingScene = null;
                Scenes[activeScene]();
            }
            Input.EndFrame();
        }

        /// <summary>A fresh engine: every object is destroyed, kept ones and prefabs too, and all state starts anew.</summary>
        public static void Reset()
        {
            foreach (GameObject g in all.Where(g => g.transform.parent == null).ToList()) Kill(g);
            all.Clear(); destroys.Clear(); routines.Clear(); inside.Clear();
            activeScene = pendingScene = null;
            Time.timeScale = 1f;
            Input.EndFrame();
            Input.held.Clear();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Screen.currentResolution = Screen.resolutions[1];
            Screen.fullScreen = false;
            QualitySettings.SetQualityLevel(0);
            Photon.Pun.PhotonNetwork.Reset();
        }

        internal static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);
        internal static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        public static IEnumerable<GameObject> LiveObjects() => all.Where(IsLive);
        internal static IEnumerable<GameObject> Prefabs() => all.Where(g => g.transform.parent == null && !g.inScene && !g.destroyed);
        public static IEnumerable<T> Live<T>() => LiveObjects().SelectMany(g => g.components.OfType<T>());
        static bool IsLive(GameObject g) => !g.destroyed && Root(g).inScene && g.activeInHierarchy;
        static bool IsLive(Component c) => IsLive(c.gameObject) && (!(c is Behaviour b) || b.on);

        /// <summary>Makes a change to an object, then calls Awake/OnEnable or OnDisable on the behaviours it turned on or off.</summary>
        internal static void Change(GameObject g, Action change)
        {
            var before = Tree(g).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(IsLive).ToList();
            change();
            var after = Tree(g).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(IsLive).ToList();
            foreach (MonoBehaviour b in before.Except(after)) Send(b, "OnDisable");
            foreach (MonoBehaviour b in after.Except(before))
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                Send(b, "OnEnable");
            }
        }

        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            // Only OnDisable is sent; OnDestroy, which Unity calls on destroyed behaviours, is
            // never sent here.
            Change(g, () => { foreach (GameObject o in Tree(g)) o.destroyed = true; });
            g.transform.parentT?.children.Remove(g.transform);
            all.RemoveAll(o => o.destroyed);
        }

        /// <summary>Calls a message such as Start or OnTriggerEnter by name, private ones too; an exception is printed.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            try { m?.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }

        static void Triggers()
        {
            var movers = Live<CharacterController>().ToList();
            foreach (BoxCollider box in Live<BoxCollider>().Where(b => b.isTrigger).ToList())
                foreach (CharacterController m in movers)
                {
                    // Only the controller's position point is tested, not its capsule, and the
                    // messages go only to the box's behaviours, while Unity also sends them to the
                    // entering object's scripts.
                    bool isIn = box.Contains(m.transform.position);
                    if (isIn == inside.Contains((box, m))) continue;
                    if (isIn) inside.Add((box, m)); else inside.Remove((box, m));
                    foreach (MonoBehaviour b in box.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(b, isIn ? "OnTriggerEnter" : "OnTriggerExit", m);
                }
        }

        /// <summary>Copies an object with its components, member by member, and its children; references inside the copy point into the copy.</summary>
        internal static GameObject Copy(GameObject original, Transform parent, Action<Transform> place)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject Make(GameObject o)
            {
                var g = new GameObject(o.name, false, o.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
                map[o] = g;
                map[o.transform] = g.transform;
                foreach (Component c in o.components.Skip(1))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType());
                    n.gameObject = g;
                    g.components.Add(n);
                    map[c] = n;
                }
                foreach (Transform child in o.transform.children)
                {
                    Transform t = Make(child.gameObject).transform;
                    t.parentT = g.transform;
                    g.transform.children.Add(t);
                }
                return g;
            }
            GameObject copy = Make(original);
            foreach (KeyValuePair<object, object> pair in map)
                for (Type t = pair.Key.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every other field is copied, private ones too, unlike Unity, which
                        // copies only the public and [SerializeField] fields of scripts.
                        if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                        object v = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, v != null && map.TryGetValue(v, out object mapped) ? mapped : v);
                    }
            copy.name = original.name + "(Clone)";
            place?.Invoke(copy.transform);
            Change(copy, () =>
            {
                copy.inScene = true;
                copy.transform.parentT = parent;
                parent?.children.Add(copy.transform);
            });
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
