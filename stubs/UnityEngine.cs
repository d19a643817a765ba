// Stand-in for Unity's engine (UnityEngine, UnityEngine.Events, UnityEngine.SceneManagement), which no
// registry serves. It holds only the members that the game's scripts and its start call: objects live in
// one loaded scene, and Engine runs its frames, calling each behaviour's Awake, Start and Update by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public override string ToString() {
            return $"({x:0.#}, {y:0.#})";
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Object {
        public string name;

        /// <summary>
        /// Clones the object and its children, each with its own copies of its components; whatever in
        /// the copy pointed at a part of the original points at the matching part of the copy. The clone
        /// joins the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original) {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = original.Copy(copies);
            clone.name = original.name + "(Clone)";
            clone.transform.SetParent(null, false);
            foreach (object copy in copies.Values) {
                Remap(copy, copies);
            }
            Engine.Add(clone);
            return clone;
        }

        public static void Destroy(GameObject obj) {
            obj.transform.SetParent(null, false);
            Engine.Remove(obj);
        }

        internal Object Clone() {
            return (Object)MemberwiseClone();
        }

        static void Remap(object copy, Dictionary<object, object> copies) {
            for (Type type = copy.GetType(); type != typeof(object); type = type.BaseType) {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object value = field.GetValue(copy);
                    if (value is Events.UnityEvent unityEvent) {
                        field.SetValue(copy, unityEvent.Copy(copies));
                    }
                    else if (value != null && copies.TryGetValue(value, out object mapped)) {
                        field.SetValue(copy, mapped);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stands for art; the start names each placeholder after what it shows.
    /// </summary>
    public class Sprite : Object {
        public Sprite(string name) {
            this.name = name;
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool inScene;

        public bool activeSelf { get; private set; } = true;

        public Transform transform { get; private set; }

        /// <summary>
        /// Every object here is a UI one, so its transform is a RectTransform. It joins the scene.
        /// </summary>
        public GameObject(string name) : this(name, true) {
        }

        internal GameObject(string name, bool joinScene) {
            this.name = name;
            transform = AddComponent<RectTransform>();
            if (joinScene) {
                Engine.Add(this);
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            if (inScene) {
                Engine.Awake(component);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// The first active object of the scene that has that name, or null.
        /// </summary>
        public static GameObject Find(string name) {
            return Engine.objects.FirstOrDefault(obj => obj.name == name && obj.activeInHierarchy);
        }

        internal GameObject Copy(Dictionary<object, object> copies) {
            var clone = (GameObject)Clone();
            copies[this] = clone;
            clone.inScene = false;
            clone.components = new List<Component>();
            foreach (Component component in components) {
                var copy = (Component)component.Clone();
                copy.gameObject = clone;
                clone.components.Add(copy);
                copies[component] = copy;
            }
            clone.transform = (Transform)copies[transform];
            clone.transform.children = new List<Transform>();
            foreach (Transform child in transform.children) {
                child.gameObject.Copy(copies).transform.SetParent(clone.transform, false);
            }
            return clone;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable {
        internal List<Transform> children = new List<Transform>();

        /// <summary>
        /// Unity's is a Vector3; the scripts only set it from a Vector2.
        /// </summary>
        public Vector2 localPosition;

        public Transform parent { get; private set; }

        /// <summary>
        /// Positions here are all local, so the second argument changes nothing.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays) {
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }

        public IEnumerator GetEnumerator() {
            return children.GetEnumerator();
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = value;
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) {
            Engine.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// A device stand-in: it plays nothing.
    /// </summary>
    public class AudioSource : Behaviour {
        public void Play() {
        }
    }

    public class WaitForSeconds {
        internal float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Mathf {
        public static float Pow(float f, float p) {
            return (float)Math.Pow(f, p);
        }
    }

    public static class Time {
        /// <summary>
        /// Seconds of play since the program began; a scene loaded again does not restart it.
        /// </summary>
        public static float time { get; internal set; }

        public static float deltaTime => Engine.frameTime;
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) {
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive) {
            return random.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public static class Application {
        /// <summary>
        /// Ends the program once the current frame is over.
        /// </summary>
        public static void Quit() {
            Engine.quit = true;
        }
    }

    /// <summary>
    /// The stand-in's player loop, not a Unity type: the loaded scene, its coroutines and its frames.
    /// The start registers its scene here and runs the frames.
    /// </summary>
    public static class Engine {
        /// <summary>
        /// A power of two, so that Time.time stays exact frame after frame.
        /// </summary>
        public const float frameTime = 1f / 64;

        public static bool quit { get; internal set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();

        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;

        class Routine {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAt;
        }

        public static string sceneName { get; private set; }

        public static void AddScene(string name, Action build) {
            scenes[name] = build;
        }

        /// <summary>
        /// Drops every object of the scene and builds the named one afresh; its behaviours get Awake
        /// once all of them are built, as Unity's loader does.
        /// </summary>
        public static void LoadScene(string name) {
            foreach (GameObject obj in objects) {
                obj.inScene = false;
            }
            objects.Clear();
            routines.Clear();
            quit = false;
            sceneName = name;
            loading = true;
            scenes[name]();
            loading = false;
            foreach (Component component in objects.SelectMany(obj => obj.components).ToList()) {
                Awake(component);
            }
        }

        /// <summary>
        /// An object outside the scene, such as a prefab: it gets Awake and Start only as a clone.
        /// </summary>
        public static GameObject Prefab(string name) {
            return new GameObject(name, false);
        }

        public static IEnumerable<GameObject> roots => objects.Where(obj => obj.transform.parent == null);

        /// <summary>
        /// Runs whole frames until that much game time has passed, or the program quits.
        /// </summary>
        public static void Run(float seconds) {
            for (int frame = 0; frame < Math.Round(seconds / frameTime) && !quit; frame++) {
                Frame();
            }
        }

        /// <summary>
        /// One frame: Start for behaviours that have not started, then the player's input, such as a
        /// click, then Update for every started one and the coroutines that are due; then the clock
        /// moves on.
        /// </summary>
        public static void Frame(Action input = null) {
            foreach (MonoBehaviour behaviour in Behaviours().Where(behaviour => !behaviour.started)) {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            input?.Invoke();
            foreach (MonoBehaviour behaviour in Behaviours().Where(behaviour => behaviour.started)) {
                Call(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToList()) {
                if (routine.owner != null && !routine.owner.gameObject.inScene) {
                    routines.Remove(routine);
                }
                else if (Time.time >= routine.resumeAt) {
                    Step(routine);
                }
            }
            Time.time += frameTime;
        }

        static List<MonoBehaviour> Behaviours() {
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject obj in objects) {
                foreach (Component component in obj.components) {
                    if (component is MonoBehaviour behaviour && obj.activeInHierarchy) {
                        behaviours.Add(behaviour);
                    }
                }
            }
            return behaviours;
        }

        internal static void Add(GameObject obj) {
            obj.inScene = true;
            objects.Add(obj);
            if (!loading) {
                obj.components.ForEach(Awake);
            }
            foreach (Transform child in obj.transform.children) {
                Add(child.gameObject);
            }
        }

        internal static void Remove(GameObject obj) {
            obj.inScene = false;
            objects.Remove(obj);
            foreach (Transform child in obj.transform.children) {
                Remove(child.gameObject);
            }
        }

        internal static void Awake(Component component) {
            if (!loading && component is MonoBehaviour behaviour) {
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Runs the coroutine at once up to its first yield; it goes on at the first frame at which
        /// its wait is over, or at the next frame for any other yield.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) {
            var routine = new Routine { owner = owner, body = body };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine) {
            if (!routine.body.MoveNext()) {
                routines.Remove(routine);
                return;
            }
            float wait = routine.body.Current is WaitForSeconds delay ? delay.seconds : frameTime;
            routine.resumeAt = Time.time + wait;
        }

        static void Call(MonoBehaviour behaviour, string name) {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method)) {
                method = methods[key] = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            }
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            calls.Add(call);
        }

        public void Invoke() {
            calls.ForEach(call => call());
        }

        /// <summary>
        /// A handler on a part of a cloned object is pointed at the same part of the clone.
        /// </summary>
        internal UnityEvent Copy(Dictionary<object, object> copies) {
            var copy = new UnityEvent();
            foreach (UnityAction call in calls) {
                UnityAction handler = call;
                if (call.Target != null && copies.TryGetValue(call.Target, out object target)) {
                    handler = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method);
                }
                copy.calls.Add(handler);
            }
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() {
            return Engine.roots.ToArray();
        }
    }

    public static class SceneManager {
        public static void LoadScene(string sceneName) {
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene() {
            return new Scene { name = Engine.sceneName };
        }
    }
}
