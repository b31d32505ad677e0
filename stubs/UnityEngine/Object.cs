// Stand-in for Unity's UnityEngine: objects, components, the scene hierarchy and coroutines.
// Engine plays the player loop over them; nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // As in Unity, an object is true until it has been destroyed.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        // Copies a GameObject with its children and components; references that lead inside the copied
        // hierarchy point at the copies. Of a component: its GameObject's copy's component.
        public static Object Instantiate(Object original)
        {
            if (original is Component c)
            {
                GameObject copy = (GameObject)Instantiate(c.gameObject);
                return copy.components[c.gameObject.components.IndexOf(c)];
            }
            if (!(original is GameObject go))
            {
                return original.Clone();
            }
            var map = new Dictionary<Object, Object>();
            // The copy's root keeps the original's name, where Unity adds "(Clone)" to it.
            GameObject root = go.Copy(map, null);
            foreach (Object o in map.Values)
            {
                (o as Component)?.Remap(map);
            }
            root.Enter();
            return root;
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }

        // Destroy(null) does nothing, as in Unity.
        public static void Destroy(Object obj)
        {
            // A destroyed component is dropped from its object at the end of the frame without
            // OnDestroy, which Unity sends it.
            if (obj)
            {
                Engine.doomed.Add(obj);
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Live().OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool inScene;
        public Transform transform;
        public int layer;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject() : this("New Game Object", true)
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene)
            {
                Enter();
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent, which Unity sends when the active state changes.
            activeSelf = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Family().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        // Calls the method on every MonoBehaviour of this object, as animation events do.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToList())
            {
                // A message that no script takes gives no error, where Unity's default logs one.
                c.Call(methodName, value == null ? new object[0] : new[] { value });
            }
        }

        internal IEnumerable<GameObject> Family()
        {
            return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Family()));
        }

        internal void Enter()
        {
            foreach (GameObject g in Family())
            {
                g.inScene = true;
                Engine.objects.Add(g);
            }
            Engine.Wake(this);
        }

        internal void Leave()
        {
            foreach (GameObject g in Family())
            {
                g.inScene = false;
                Engine.objects.Remove(g);
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            var go = new GameObject(name, false) { layer = layer, tag = tag, activeSelf = activeSelf };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            go.transform.localRotation = transform.localRotation;
            go.transform.parent = parent;
            foreach (Component c in components.Skip(1))
            {
                // Every field is copied, private and unserialized ones too, where Unity copies
                // only serialized fields.
                var n = (Component)c.Clone();
                n.gameObject = go;
                n.awoken = n.started = false;
                n.routines = new List<Coroutine>();
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map, go.transform);
            }
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal bool awoken, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal virtual void OnWake()
        {
            Call("Awake");
        }

        internal virtual void OnFrame()
        {
        }

        // Calls a script's message method (Awake, Update, an animation event...) where it has one.
        internal void Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            try
            {
                m?.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal void Remap(Dictionary<Object, Object> map)
        {
            // Only fields holding an object or an object array are remapped, so a List keeps
            // pointing at the originals, where Unity remaps lists too.
            for (System.Type t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(this);
                    if (v is Object o && map.TryGetValue(o, out Object n))
                    {
                        f.SetValue(this, n);
                    }
                    else if (v is Object[] a)
                    {
                        var copy = (Object[])a.Clone();
                        for (int i = 0; i < a.Length; i++)
                        {
                            if (a[i] != null && map.TryGetValue(a[i], out n))
                            {
                                copy[i] = n;
                            }
                        }
                        f.SetValue(this, copy);
                    }
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine to its first yield at once; Engine moves it on frame by frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            // The routine moves only while this script is enabled on an active object. Unity keeps
            // a disabled script's coroutines running and ends them when the object is deactivated.
            routines.Add(c);
            c.Next();
            return c;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;

        internal bool Waiting
        {
            // Only an unfinished Coroutine or WWW holds a routine back, so any other yielded
            // value, timed waits included, lasts one frame.
            get { return routine.Current is Coroutine c ? !c.done : routine.Current is WWW w && !w.isDone; }
        }

        internal void Next()
        {
            done = !routine.MoveNext();
        }
    }

    // Positions ignore rotation and scale: a child sits at its parent's position plus its localPosition.
    public class Transform : Component
    {
        Transform mParent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                mParent?.children.Remove(this);
                // Keeps localPosition, so the world position shifts with the new parent, where
                // Unity's setter keeps the world position.
                mParent = value;
                value?.children.Add(this);
                Engine.Wake(gameObject);
            }
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.position + localPosition; }
        }
    }
}
