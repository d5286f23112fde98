// A plain stand-in for the Unity engine, which is not rebuilt here: the scene's objects and components.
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

        /// <summary>As in Unity, an object reference tests true when it is set.</summary>
        public static implicit operator bool(Object o) => o != null;

        /// <summary>Clones a GameObject with its children and components; the clone joins the scene.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject clone = Clone(original as GameObject, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone as T;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject clone = new GameObject(original.name) { tag = original.tag };
            clone.transform.SetParent(parent);
            GameObject.Copy(original.transform, clone.transform);
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                clone.AddComponent(c.GetType(), c);
            foreach (Transform child in original.transform.children)
                Clone(child.gameObject, clone.transform);
            return clone;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        internal List<Component> components = new List<Component>();
        internal bool prefab;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        /// <summary>False for a prefab and all that hangs below it: they get no messages.</summary>
        internal bool inScene => !transform.root.gameObject.prefab;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), null);

        /// <summary>Awake comes at once, after the source's public fields are copied in.</summary>
        internal Component AddComponent(Type type, Component source)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Copy(source, c);
            if (inScene)
                Engine.Send(c, "Awake");
            return c;
        }

        internal static void Copy(Component from, Component to)
        {
            if (from != null)
                foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(to, f.GetValue(from));
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>As in Unity, turning an object off stops the coroutines of the scripts on it and below it.</summary>
        public void SetActive(bool value)
        {
            if (value != activeSelf)
                Engine.Print(name + (value ? " shown" : " hidden"));
            activeSelf = value;
            if (!value)
                Engine.routines.RemoveAll(r => Below(r.owner.transform));
        }

        bool Below(Transform t) => t != null && (t == transform || Below(t.parent));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    /// <summary>Scale does not apply to the positions of children.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent { get; private set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Transform root => parent == null ? this : parent.root;

        public Transform GetChild(int index) => children[index];

        /// <summary>Keeps the world position and rotation, as Unity does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the method to its first yield at once; the engine resumes it.</summary>
        public void StartCoroutine(string methodName)
        {
            Engine.Resume(this, (IEnumerator)Engine.Send(this, methodName));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new Engine.Invoke { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }
    }

    public enum ForceMode { Impulse = 1 }

    /// <summary>No gravity; a body that is not kinematic moves the root of its hierarchy each frame.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1;

        /// <summary>Only ForceMode.Impulse is called: the force over the mass is added to the velocity.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + force * (1 / mass);
        }
    }

    /// <summary>The axis-aligned box of its own transform's localScale around its world position.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Collision
    {
        /// <summary>The transform of the collider that was hit.</summary>
        public Transform transform { get; internal set; }
    }

    /// <summary>A blank clip: only its name is kept.</summary>
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Engine.Print("sound " + clip.name);
        }
    }
}
