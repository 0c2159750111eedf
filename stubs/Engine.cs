// Stand-in for the Unity engine (not Unity's code): game objects, components and the player loop
// that src/ and player/ call. Engine is the host's side: the player boots it, loads scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = ((GameObject)original).Clone(null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        // Takes effect at the end of the frame
        public static void Destroy(Object obj) { Engine.destroys.Add(obj); }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        // A new object joins the scene that is loaded
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.scene.Add(this);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// A tag that is not defined gives null in this stub, whereas Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public void SendMessage(string methodName, object value = null)
        {
            // A script without the method is skipped silently, whereas Unity's SendMessage by
            // default logs an error when nothing receives it.
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) Engine.Call(script, methodName, value);
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag };
            clone.transform.parent = parent;
            clone.transform.local = transform.local;
            clone.transform.rotation = transform.rotation;
            foreach (Component component in components)
            {
                Component copy = component.Copy();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in transform.children) child.gameObject.Clone(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
        /// <summary>
        /// A shallow copy: fields that point to objects inside the original's tree still point
        /// there in the clone, whereas Unity's Instantiate redirects them to the matching copies.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    // Position is kept relative to the parent, so children move with it
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 local;
        private Transform parentTransform;
        public Quaternion rotation;

        public Transform parent
        {
            get => parentTransform;
            set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
        }

        public Vector3 position
        {
            // Only the parent's position is added; Unity also applies the parent's rotation and
            // scale.
            get => parentTransform == null ? local : parentTransform.position + local;
            set => local = parentTransform == null ? value : value - parentTransform.position;
        }

        public Transform GetChild(int index) => children[index];
        public void Rotate(float xAngle, float yAngle, float zAngle) => rotation.eulerAngles += new Vector3(xAngle, yAngle, zAngle);

        public Vector3 forward
        {
            get
            {
                double pitch = rotation.eulerAngles.x * Math.PI / 180, yaw = rotation.eulerAngles.y * Math.PI / 180;
                return new Vector3((float)(Math.Sin(yaw) * Math.Cos(pitch)), (float)-Math.Sin(pitch), (float)(Math.Cos(yaw) * Math.Cos(pitch)));
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Object> destroys = new List<Object>();
        private static readonly List<IEnumerator> routines = new List<IEnumerator>();
        private static string[] levels;
        private static Action<string> build;
        internal static int pendingLevel = -1;
        public static bool quit;

        // A fresh start: the engine's defaults, the scenes in build order and what builds each one
        public static void Boot(string dataPath, string[] buildOrder, Action<string> builder)
        {
            Application.dataPath = dataPath;
            Application.targetFrameRate = -1;
            Time.timeScale = 1;
            Screen.SetResolution(1280, 720, false);
            QualitySettings.SetQualityLevel(3);
            levels = buildOrder;
            build = builder;
            quit = false;
        }

        internal static int Level(string name) => Array.IndexOf(levels, name);

        // The old scene's objects go and the new scene is built
        public static void Load(int index)
        {
            scene.Clear();
            routines.Clear();
            Application.loadedLevel = index;
            Application.loadedLevelName = levels[index];
            build(levels[index]);
        }

        public static void Frame()
        {
            List<IEnumerator> waiting = routines.ToList();
            StartScripts();
            foreach (MonoBehaviour script in Scripts()) if (script.started) Call(script, "Update");
            foreach (IEnumerator routine in waiting) Step(routine);
            GUI.drawn.Clear();
            foreach (MonoBehaviour script in Scripts()) Call(script, "OnGUI");

            foreach (Object obj in destroys)
            {
                if (obj is Component component) component.gameObject.components.Remove(component);
                else Remove((GameObject)obj);
            }
            destroys.Clear();
            Input.keys.Clear();
            Input.buttons.Clear();
            Input.scroll = 0;
            if (pendingLevel >= 0)
            {
                int index = pendingLevel;
                pendingLevel = -1;
                Load(index);
            }
        }

        // Start once for each new script; the player calls it before it delivers a contact too
        public static void StartScripts()
        {
            foreach (MonoBehaviour script in Scripts().Where(s => !s.started))
            {
                script.started = true;
                if (Call(script, "Start") is IEnumerator routine) Run(routine);
            }
        }

        private static void Remove(GameObject obj)
        {
            scene.Remove(obj);
            foreach (Transform child in obj.transform.children) Remove(child.gameObject);
        }

        private static List<MonoBehaviour> Scripts() => scene.SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(s => s.enabled).ToList();

        internal static void Run(IEnumerator routine)
        {
            routines.Add(routine);
            Step(routine);
        }

        // A yielded WWW is finished before the routine goes on; any other value waits one frame
        private static void Step(IEnumerator routine)
        {
            try
            {
                while (routine.MoveNext())
                {
                    // The wait blocks inside this frame, whereas Unity resumes the coroutine in a
                    // later frame once the download is done.
                    if (!(routine.Current is WWW download)) return;
                    download.Finish();
                }
                routines.Remove(routine);
            }
            catch (Exception e)
            {
                routines.Remove(routine);
                Debug.Log(e.Message);
            }
        }

        // Script methods are found by name, private ones too; an exception is printed and the frame goes on
        public static object Call(MonoBehaviour script, string methodName, object value = null)
        {
            MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return method?.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(script.GetType().Name + "." + methodName + ": " + e.InnerException.Message);
                return null;
            }
        }
    }
}
