// Stand-in for the Unity engine's object model and frame loop: objects, components, transforms, lifecycle messages, coroutines, Invoke, SendMessage, Instantiate and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Clone(original);
            Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                Engine.QueueDestroy(obj, Time.time + t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : ((Component)target).gameObject;
            go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeField = true;
        internal bool persistent;
        internal bool prefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformField = new Transform();
            Attach(transformField);
            Engine.AddRoot(this);
        }

        internal GameObject(bool bare)
        {
        }

        public Transform transform
        {
            get { return transformField; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeField; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeField)
                {
                    return false;
                }
                Transform p = transformField.parentField;
                return p == null ? !prefab : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeField)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeField = value;
            Engine.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI" || type.Namespace == "TMPro")
            {
                Engine.MakeRect(this);
                if (type == typeof(RectTransform))
                {
                    return transformField;
                }
            }
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return transformField.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transformField.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                if (go.name == path[path.Length - 1])
                {
                    Transform t = go.transform;
                    bool fits = true;
                    for (int i = path.Length - 2; i >= 0 && fits; i--)
                    {
                        t = t.parent;
                        fits = t != null && t.name == path[i];
                    }
                    if (fits)
                    {
                        return go;
                    }
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws a UnityException when FindGameObjectsWithTag is given an undefined tag.
            return Engine.SceneObjects(false).Where(g => g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject
        {
            get { return gameObjectField; }
        }

        public Transform transform
        {
            get { return gameObjectField.transform; }
        }

        public override string name
        {
            get { return gameObjectField.name; }
            set { gameObjectField.name = value; }
        }

        public string tag
        {
            get { return gameObjectField.tag; }
            set { gameObjectField.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObjectField.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObjectField.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectField.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObjectField.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName)
        {
            gameObjectField.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObjectField.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        private bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (value == enabledField)
                {
                    return;
                }
                enabledField = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && gameObjectField.activeInHierarchy; }
        }
    }

    /// <summary>A started coroutine, as StartCoroutine returns it.</summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float resumeAt;
        internal WWW waitWWW;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(this, c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this, c => true);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Any(i => i.owner == this && i.method == methodName);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone and progress are plain settable fields here, and nothing in this engine updates
        /// them; in Unity they are read-only properties that the engine advances as the operation
        /// runs.
        /// </summary>
        public bool isDone;
        public float progress;
        public bool allowSceneActivation = true;
    }

    /// <summary>
    /// The world and its frame loop (not Unity API: the host and the tests drive it). One static world:
    /// scene objects plus DontDestroyOnLoad objects; time is simulated, a fixed step per frame.
    /// </summary>
    public static class Engine
    {
        public const float Step = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int loading;
        private static string pendingScene;
        private static bool creatingPrefab;

        /// <summary>Name of the scene last loaded.</summary>
        public static string SceneName { get; private set; }

        internal class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        /// <summary>Clears the whole world, persistent objects included, and sets time to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList())
            {
                MarkDestroyed(go);
            }
            roots.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            pendingScene = null;
            SceneName = null;
            loading = 0;
            iTween.Clear();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
        }

        /// <summary>Creates a prefab: built by the action, kept outside the scene.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = creatingPrefab;
            creatingPrefab = true;
            GameObject go = new GameObject(name);
            go.prefab = true;
            roots.Remove(go);
            loading++;
            try
            {
                build(go);
            }
            finally
            {
                loading--;
                creatingPrefab = was;
            }
            return go;
        }

        internal static void AddRoot(GameObject go)
        {
            if (!creatingPrefab)
            {
                roots.Add(go);
            }
            else
            {
                go.prefab = true;
            }
        }

        /// <summary>Loads a registered scene now (as at the end of a frame).</summary>
        public static void LoadScene(string name)
        {
            pendingScene = name;
            FinishFrame();
        }

        internal static bool RequestLoad(string name)
        {
            if (!SceneManagement.SceneManager.builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            pendingScene = name;
            return true;
        }

        private static void DoLoad(string name)
        {
            foreach (GameObject go in roots.ToList())
            {
                if (!go.persistent)
                {
                    DestroyNow(go);
                }
            }
            SceneName = name;
            loading++;
            try
            {
                SceneManagement.SceneManager.builders[name]();
            }
            finally
            {
                loading--;
            }
            foreach (GameObject go in roots.ToList())
            {
                Activate(go);
            }
        }

        /// <summary>All objects of the world, depth first; active ones only unless asked.</summary>
        public static List<GameObject> SceneObjects(bool includeInactive)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in roots.ToList())
            {
                Collect(go.transform, list, includeInactive);
            }
            return list;
        }

        private static void Collect(Transform t, List<GameObject> list, bool includeInactive)
        {
            if (t.gameObject.destroyed || !includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToList())
            {
                Collect(c, list, includeInactive);
            }
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour m && m.enabled && !m.destroyed)
                    {
                        list.Add(m);
                    }
                }
            }
            return list;
        }

        /// <summary>True while finite work is pending: coroutines, one-off invokes, finite tweens, loads, Start calls.</summary>
        public static bool Busy
        {
            get
            {
                return pendingScene != null || coroutines.Count > 0 || destroyQueue.Count > 0
                    || invokes.Any(i => i.repeat < 0) || iTween.HasFinite()
                    || ActiveBehaviours().Any(m => !m.started);
            }
        }

        /// <summary>Runs frames until nothing but repeating work is pending, at most the given simulated seconds.</summary>
        public static void Run(float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            do
            {
                Frame();
            }
            while (Busy && Time.time < end);
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds - Step / 2;
            while (Time.time < end)
            {
                Frame();
            }
        }

        /// <summary>One frame: Start, FixedUpdate, triggers, Update, coroutines, invokes, iTween, LateUpdate, end of frame.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (MonoBehaviour m in ActiveBehaviours())
            {
                if (!m.started && m.isActiveAndEnabled)
                {
                    m.started = true;
                    Call(m, "Start");
                }
            }
            // FixedUpdate, and the physics step after it, run exactly once in every frame of this
            // stub. Unity runs them once for each whole fixed time step that fits into the elapsed
            // time, which can be zero times or several times in one frame.
            CallAll("FixedUpdate");
            Physics.Step();
            CallAll("Update");
            StepCoroutines();
            StepInvokes();
            iTween.Step(Time.deltaTime);
            CallAll("LateUpdate");
            Input.EndFrame();
            FinishFrame();
        }

        private static void FinishFrame()
        {
            foreach (KeyValuePair<Object, float> d in destroyQueue.ToList())
            {
                if (d.Value <= Time.time)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                DoLoad(name);
            }
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour m in ActiveBehaviours())
            {
                if (m.started && m.isActiveAndEnabled)
                {
                    Call(m, message);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a Unity message (no argument, or one that fits) on a behaviour, if it has it.</summary>
        public static bool Call(MonoBehaviour m, string message, object arg = null)
        {
            MethodInfo method = FindMethod(m.GetType(), message);
            if (method == null)
            {
                return false;
            }
            ParameterInfo[] ps = method.GetParameters();
            if (ps.Length > 1 || ps.Length == 1 && !Fits(ps[0].ParameterType, arg))
            {
                return false;
            }
            Invoke(m, method, ps.Length == 0 ? null : new object[] { arg });
            return true;
        }

        private static bool Fits(Type type, object arg)
        {
            return arg == null ? !type.IsValueType : type.IsInstanceOfType(arg);
        }

        private static object Invoke(MonoBehaviour m, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(m, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every MonoBehaviour of an active object; true when one received it.</summary>
        public static bool Send(GameObject go, string message, object arg)
        {
            if (!go || !go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour m && !m.destroyed)
                {
                    MethodInfo method = FindMethod(m.GetType(), message);
                    if (method == null)
                    {
                        continue;
                    }
                    received = true;
                    if (!Call(m, message, arg))
                    {
                        Debug.LogError("Failed to call function " + message + " of class " + m.GetType().Name + "\nCalling function " + message + " with no parameters but the function requires " + method.GetParameters().Length + ".");
                    }
                }
            }
            return received;
        }

        internal static void Added(Component c)
        {
            if (loading == 0 && c is MonoBehaviour m && c.gameObject.activeInHierarchy)
            {
                Wake(m);
            }
        }

        private static void Wake(MonoBehaviour m)
        {
            if (!m.awoken)
            {
                m.awoken = true;
                Call(m, "Awake");
            }
            if (m.enabled && m.gameObject.activeInHierarchy && !m.destroyed)
            {
                Call(m, "OnEnable");
            }
        }

        /// <summary>Awake and OnEnable for every behaviour of an active tree that has not had them.</summary>
        internal static void Activate(GameObject go)
        {
            if (loading > 0 || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour m && !m.destroyed && go.activeInHierarchy)
                {
                    Wake(m);
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour m && m.awoken)
                {
                    coroutines.RemoveAll(r => r.owner == m);
                    if (m.enabled)
                    {
                        Call(m, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (!now && was && loading == 0)
            {
                Deactivate(go);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour m && b.gameObject.activeInHierarchy && loading == 0)
            {
                if (b.enabled)
                {
                    Wake(m);
                }
                else if (m.awoken)
                {
                    Call(m, "OnDisable");
                }
            }
        }

        internal static void QueueDestroy(Object obj, float at)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                foreach (MonoBehaviour m in go.GetComponentsInChildren<MonoBehaviour>(true))
                {
                    if (m.awoken)
                    {
                        Call(m, "OnDestroy");
                    }
                }
                go.transform.SetParent(null, false);
                roots.Remove(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                // Destroying a single MonoBehaviour sends it OnDisable here but never OnDestroy.
                // Unity also sends OnDestroy to a destroyed component that had been awoken.
                if (c is MonoBehaviour m)
                {
                    if (m.awoken && m.isActiveAndEnabled)
                    {
                        Call(m, "OnDisable");
                    }
                    coroutines.RemoveAll(r => r.owner == m);
                }
                // Nothing stops a Transform from being destroyed here: it is simply taken off its
                // GameObject. Unity refuses to destroy a Transform component and logs an error
                // saying to destroy the GameObject instead.
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                coroutines.RemoveAll(r => r.owner == c);
                invokes.RemoveAll(i => i.owner == c);
            }
            foreach (Transform child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal static void MakeRect(GameObject go)
        {
            if (go.transformField is RectTransform)
            {
                return;
            }
            Transform old = go.transformField;
            RectTransform rt = new RectTransform();
            rt.CopyFrom(old);
            // The new transform takes the old one's place in the hierarchy, as Unity's does.
            rt.parentField = old.parentField;
            if (old.parentField != null)
            {
                old.parentField.children[old.parentField.children.IndexOf(old)] = rt;
            }
            foreach (Transform c in old.children)
            {
                c.parentField = rt;
                rt.children.Add(c);
            }
            go.components[go.components.IndexOf(old)] = rt;
            rt.gameObjectField = go;
            go.transformField = rt;
            old.destroyed = true;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.stack.Clear();
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    if (c.stack.Count > 0)
                    {
                        c.stack.Pop();
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                // A yielded AsyncOperation is treated like any other unrecognised value and only
                // holds the coroutine until the next frame. In Unity, the coroutine stays
                // suspended until the operation is done.
                c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : Time.time;
                c.waitWWW = y as WWW;
                c.waitFor = y as Coroutine;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || !coroutines.Contains(c))
                {
                    continue;
                }
                if (c.resumeAt > Time.time + 0.0001f || c.waitWWW != null && !c.waitWWW.isDone || c.waitFor != null && !c.waitFor.done)
                {
                    continue;
                }
                Advance(c);
            }
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        private static void StepInvokes()
        {
            foreach (InvokeEntry i in invokes.OrderBy(i => i.at).ToList())
            {
                if (i.at > Time.time + 0.0001f || !invokes.Contains(i))
                {
                    continue;
                }
                if (i.repeat > 0)
                {
                    i.at += i.repeat;
                }
                else
                {
                    invokes.Remove(i);
                }
                if (i.owner)
                {
                    if (!Call(i.owner, i.method))
                    {
                        Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    }
                }
            }
        }

        // Instantiate

        internal static Object Clone(Object original)
        {
            GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source.transform, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component sc && !(pair.Key is Transform))
                {
                    CopyFields(sc, (Component)pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            roots.Add(copy);
            Activate(copy);
            return map[original];
        }

        private static GameObject CopyTree(Transform source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(true);
            go.name = source.gameObject.name;
            go.tag = source.gameObject.tag;
            go.layer = source.gameObject.layer;
            go.activeField = source.gameObject.activeField;
            map[source.gameObject] = go;
            foreach (Component c in source.gameObject.components)
            {
                Component nc;
                if (c is Transform t)
                {
                    Transform nt = t is RectTransform ? new RectTransform() : new Transform();
                    nt.CopyFrom(t);
                    go.transformField = nt;
                    nc = nt;
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType());
                }
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in source.children)
            {
                GameObject cg = CopyTree(child, map);
                cg.transform.parentField = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                // Every instance field is copied, including private fields without SerializeField
                // and fields marked NonSerialized. Unity's Instantiate carries over only
                // serialized fields and leaves the rest as a newly created instance has them.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(target, CloneValue(f.GetValue(source), map));
                }
            }
            if (source is Behaviour sb)
            {
                ((Behaviour)target).enabled = sb.enabled;
            }
        }

        private static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v is Delegate)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type type = v.GetType();
            if (type.IsValueType)
            {
                return v;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CloneValue(a.GetValue(i), map), i);
                }
                return na;
            }
            if (v is IList list && type.IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    nl.Add(CloneValue(item, map));
                }
                return nl;
            }
            if (type.IsSerializable || type.Namespace == "UnityEngine.Events" || type.DeclaringType?.Namespace == "UnityEngine.UI")
            {
                object n = Activator.CreateInstance(type, true);
                CopyFields(v, n, map);
                return n;
            }
            // Any other reference value, such as a Dictionary or an instance of a class that is
            // not serializable, ends up shared by the original and the copy. Unity does not
            // serialize such a field, so its copy would not point at the same object.
            return v;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scenes the host registers by name (Unity's build settings).</summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static void Register(string name, Action builder)
        {
            builders[name] = builder;
        }
    }
}
