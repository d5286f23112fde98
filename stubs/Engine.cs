// A plain stand-in for the Unity engine, which is not rebuilt here. Engine is the host's side of it:
// the frames that Unity runs, the player's tap, and the screen and speaker as lines on standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Frames are of a fixed length, so a run is repeatable and needs no waiting.</summary>
        public const float frameTime = 0.02f;

        internal class Invoke
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Invoke> invokes = new List<Invoke>();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        internal static int frame, tapFrame = -1;
        internal static System.Random random = new System.Random(0);

        /// <summary>Empties the scene and starts the clock, the random numbers and PlayerPrefs anew.</summary>
        public static void Clear()
        {
            objects.Clear();
            invokes.Clear();
            routines.Clear();
            contacts.Clear();
            PlayerPrefs.values.Clear();
            frame = 0;
            tapFrame = -1;
            random = new System.Random(0);
        }

        /// <summary>Takes the object and all below it out of the scene, as a prefab asset is.</summary>
        public static void Prefab(GameObject root)
        {
            root.prefab = true;
        }

        /// <summary>The mouse button is down during the next frame.</summary>
        public static void Tap()
        {
            tapFrame = frame;
        }

        public static void Print(string line)
        {
            Console.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + line);
        }

        internal static object Send(Component target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m?.Invoke(target, args);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        static bool Due(float due) => Time.time + 0.0001f >= due;

        static IEnumerable<T> InScene<T>() => objects.Where(o => o.inScene).SelectMany(o => o.components).OfType<T>();

        /// <summary>One frame: Start where it is due, every Update, the coroutines and invokes that are due,
        /// then the physics step.</summary>
        public static void Frame()
        {
            List<MonoBehaviour> scripts = InScene<MonoBehaviour>().ToList();
            foreach (MonoBehaviour s in scripts.Where(s => !s.started))
            {
                s.started = true;
                Send(s, "Start");
            }
            foreach (MonoBehaviour s in scripts)
                Send(s, "Update");
            foreach (var r in routines.Where(r => Due(r.due)).ToList())
            {
                if (routines.Remove(r))
                    Resume(r.owner, r.routine);
            }
            foreach (Invoke i in invokes.Where(i => Due(i.due)).ToList())
            {
                i.due += i.rate;
                Send(i.target, i.method);
            }
            Physics();
            frame++;
        }

        /// <summary>Moves the bodies, then sends OnCollisionEnter to the scripts of a moving body whose
        /// collider has begun to overlap one of another hierarchy.</summary>
        static void Physics()
        {
            List<Rigidbody> bodies = InScene<Rigidbody>().Where(b => !b.isKinematic).ToList();
            foreach (Rigidbody b in bodies)
                b.transform.root.position = b.transform.root.position + b.velocity * frameTime;
            List<Collider> colliders = InScene<Collider>().Where(c => c.enabled).ToList();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            foreach (Rigidbody b in bodies)
                foreach (Collider own in colliders.Where(c => c.gameObject == b.gameObject).ToList())
                    foreach (Collider other in colliders.Where(c => c.transform.root != own.transform.root && Overlap(own, c)).ToList())
                        if (touching.Add((own, other)) && !contacts.Contains((own, other)))
                            foreach (MonoBehaviour s in b.gameObject.components.OfType<MonoBehaviour>())
                                Send(s, "OnCollisionEnter", new Collision { transform = other.transform });
            contacts = touching;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.transform.position - b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
            return Math.Abs(d.x) * 2 < sa.x + sb.x && Math.Abs(d.y) * 2 < sa.y + sb.y && Math.Abs(d.z) * 2 < sa.z + sb.z;
        }
    }

    public static class Time
    {
        public static float time => (float)(Engine.frame * (double)Engine.frameTime);
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.tapFrame == Engine.frame;
    }

    public static class Random
    {
        public static float Range(float min, float max) => min + (float)Engine.random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("log " + message);
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) ? (int)v : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        static void Set(string key, object value)
        {
            values[key] = value;
            Engine.Print("prefs " + key + "=" + value);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
