// Stand-in for the Unity engine (UnityEngine), the host program of the game's scripts. It is not
// Unity: it holds only the members that the game, the example and the tests call, each doing the
// plain work the game needs from it (objects, components, the loaded scene, the player loop that
// calls Awake, Start, Update, OnMouseDown and OnMouseUp). Nothing is drawn and no sound is played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // As in Unity, a destroyed object equals null and tests false.
        public static implicit operator bool(Object o) { return !IsNull(o); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Clones a GameObject with its components' field values (each array copied, as Unity copies
        /// serialized arrays) and its children, named "X(Clone)", into the loaded scene.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // The original must be a GameObject, or the cast throws; Unity also clones from a
            // component and returns the matching component of the copy.
            return (T)(Object)((GameObject)(Object)original).Clone(null);
        }

        /// <summary>
        /// Takes effect at once and sends no OnDisable or OnDestroy; Unity destroys the object
        /// after the current Update loop and calls OnDisable and OnDestroy on its components first.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform)
                    Destroy(child.gameObject);
                SceneManager.objects.Remove(go);
                foreach (Component part in go.components)
                    part.destroyed = true;
            }
            Component component = obj as Component;
            if (component != null)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        /// <summary>
        /// Active objects of the loaded scene, or the components of the type on them, in an array of
        /// that element type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in SceneManager.ActiveObjects())
            {
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component component in go.components)
                    if (type.IsInstanceOfType(component))
                        found.Add(component);
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the instance; Unity's CreateInstance also calls its Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public int layer;
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (inScene)
                SceneManager.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag, so a newly active object's components wake on the next Frame; Unity
        /// runs Awake and OnEnable at once on activation and OnDisable on deactivation.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        // Awake runs when a component is added to an active object, otherwise on its first frame.
        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy)
                PlayerLoop.Awake(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T)
                    return (T)(object)component;
            return default(T);
        }

        public Component GetComponent(string type)
        {
            return components.Find(c => c.GetType().Name == type);
        }

        /// <summary>
        /// Matches the whole name only; Unity also takes a hierarchy path such as "parent/child".
        /// </summary>
        public static GameObject Find(string name)
        {
            return SceneManager.ActiveObjects().Find(go => go.name == name);
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
            copy.layer = layer;
            copy.activeSelf = activeSelf;
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            copy.transform.parent = parent;
            foreach (Component component in components.ToArray())
            {
                if (component is Transform)
                    continue;
                Component clone = (Component)Activator.CreateInstance(component.GetType());
                for (Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(clone, field.GetValue(component) is Array array ? array.Clone() : field.GetValue(component));
                copy.Attach(clone);
            }
            foreach (Transform child in transform)
                child.gameObject.Clone(copy.transform);
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// A plain field, so moving a parent does not move its children; in Unity a child follows
        /// its parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        /// <summary>A direct child by name, inactive ones too.</summary>
        public Transform Find(string name) { return children.Find(child => child.name == name); }
    }

    /// <summary>
    /// The host's part of Unity: one frame at a time with that frame's touches and key. Time
    /// advances by the frame's length; Start runs before a component's first Update; a touch that
    /// begins sends OnMouseDown to the object whose 2D collider is under it, and OnMouseUp to that
    /// object when it ends; a scene load takes place at the end of the frame.
    /// </summary>
    public static class PlayerLoop
    {
        static readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

        /// <summary>The host opens a new, empty scene at once, as when the game starts.</summary>
        public static void NewScene(string name)
        {
            pressed.Clear();
            SceneManager.Open(name);
        }

        public static void Frame(float deltaTime, params Touch[] touches)
        {
            Frame(deltaTime, KeyCode.None, touches);
        }

        public static void Frame(float deltaTime, KeyCode keyUp, params Touch[] touches)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.touches = touches;
            Input.keyUp = keyUp;
            foreach (Component component in Scripts())
                if (!component.awoken)
                    Awake(component);
            foreach (Component component in Scripts())
                if (!component.started && Enabled(component))
                {
                    component.started = true;
                    Call(component, "Start");
                }
            foreach (Touch touch in touches)
            {
                GameObject target;
                if (touch.phase == TouchPhase.Began)
                {
                    RaycastHit2D hit = Physics2D.Raycast(touch.position, Vector2.zero);
                    if (hit)
                    {
                        pressed[touch.fingerId] = hit.collider.gameObject;
                        Send(hit.collider.gameObject, "OnMouseDown");
                    }
                }
                else if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                         && pressed.TryGetValue(touch.fingerId, out target))
                {
                    pressed.Remove(touch.fingerId);
                    Send(target, "OnMouseUp");
                }
            }
            foreach (Component component in Scripts())
                if (component.started && Enabled(component))
                    Call(component, "Update");
            SceneManager.EndOfFrame();
        }

        internal static void Awake(Component component)
        {
            component.awoken = true;
            Call(component, "Awake");
        }

        static List<Component> Scripts()
        {
            List<Component> scripts = new List<Component>();
            foreach (GameObject go in SceneManager.ActiveObjects())
                scripts.AddRange(go.components.FindAll(c => c is MonoBehaviour));
            return scripts;
        }

        static bool Enabled(Component component)
        {
            return !component.destroyed && ((MonoBehaviour)component).enabled && component.gameObject.activeInHierarchy;
        }

        static void Send(GameObject target, string message)
        {
            foreach (Component component in target.components.ToArray())
                Call(component, message);
        }

        // An exception thrown by a callback is written to the log and the frame goes on.
        static void Call(Component component, string method)
        {
            if (!(component is MonoBehaviour) || component.destroyed)
                return;
            for (Type t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info == null)
                    continue;
                try
                {
                    info.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log("Exception in " + t.Name + "." + method + ": " + e.InnerException);
                }
                return;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>
    /// Only two of Unity's many key codes.
    /// </summary>
    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static KeyCode keyUp;
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && key == keyUp; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    /// <summary>An in-memory store.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void Save() { }
        public static void DeleteAll() { values.Clear(); }
    }

    /// <summary>
    /// The game's prefabs and art are not in this repository: a load gives a blank placeholder
    /// object named after the path's last part, outside the scene, for Instantiate to copy.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            // A new placeholder on each call, never null; Unity gives null for a path with no
            // asset.
            return new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
        }
    }

    public static class Application
    {
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
        /// <summary>
        /// Only logs; Unity closes the player.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static class GUILayout
    {
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>One scene is loaded at a time; a load replaces it at the end of the frame.</summary>
    public static class SceneManager
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static string activeName = string.Empty;
        static string pending;

        public static int sceneCount { get { return 1; } }

        public static Scene GetActiveScene() { return new Scene { name = activeName }; }

        /// <summary>
        /// Ignores the index; Unity throws for an index that is not a loaded scene.
        /// </summary>
        public static Scene GetSceneAt(int index) { return GetActiveScene(); }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        internal static List<GameObject> ActiveObjects()
        {
            return objects.FindAll(go => go.activeInHierarchy);
        }

        internal static void EndOfFrame()
        {
            if (pending != null)
                Open(pending);
        }

        internal static void Open(string name)
        {
            foreach (GameObject go in objects.ToArray())
                Object.Destroy(go);
            activeName = name;
            pending = null;
        }
    }
}
