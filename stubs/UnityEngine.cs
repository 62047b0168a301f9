// Stand-in for the Unity engine (UnityEngine and UnityEngine.SceneManagement): only the members the
// game's scripts call. Nothing is drawn or played; the engine's messages are sent with SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool mDestroyed;

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b))
            {
                return Alive(a) == Alive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return this == o as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The copy keeps the source's name, where Unity appends "(Clone)"; it gets no Awake, which
        /// Unity sends; and only a GameObject works here, while Unity also accepts a component and
        /// clones its object.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var src = original as GameObject;
            var go = new GameObject(src.name);
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var copy = c.Clone();
                copy.gameObject = go;
                go.components.Add(copy);
            }
            go.transform.position = position;
            go.transform.rotation = rotation;
            return go as T;
        }

        /// <summary>
        /// Takes effect at once, where Unity destroys the object at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                go.components.ForEach(c => c.mDestroyed = true);
                GameObject.live.Remove(go);
            }
            var comp = obj as Component;
            if (comp != null)
            {
                comp.gameObject.components.Remove(comp);
            }
            if (!ReferenceEquals(obj, null))
            {
                obj.mDestroyed = true;
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Destroy(obj);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.live.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> live = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public bool activeSelf = true;
        public Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            live.Add(this);
        }

        /// <summary>
        /// No Awake or OnEnable is sent, unlike Unity, which calls them during AddComponent.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            var c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // Only deactivation sends a message here; Unity also sends OnEnable when an object is
            // activated.
            if (activeSelf && !value)
            {
                SendMessage("OnDisable");
            }
            activeSelf = value;
        }

        /// <summary>Calls the named method, public or not, on each component, as the engine does.</summary>
        public void SendMessage(string methodName, object arg = null)
        {
            foreach (var c in components.ToList())
            {
                var m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A missing method is skipped silently, where Unity's default reports an error for
                // a message with no receiver.
                if (m != null)
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine, and any routine it yields, to its end at once.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                var inner = routine.Current as IEnumerator;
                if (inner != null)
                {
                    StartCoroutine(inner);
                }
            }
            return new Coroutine();
        }
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Transform parent { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class TextAsset : Object
    {
        public string text { get; set; }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = clip != null;
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> mFloats = new Dictionary<string, float>();
        public Texture mainTexture;

        public void SetFloat(string propName, float value)
        {
            mFloats[propName] = value;
        }

        public float GetFloat(string propName)
        {
            float v;
            return mFloats.TryGetValue(propName, out v) ? v : 0;
        }
    }

    public class Renderer : Component
    {
        public Material[] materials = { new Material() };

        internal override Component Clone()
        {
            var r = (Renderer)base.Clone();
            r.materials = materials.Select(m => new Material { mainTexture = m.mainTexture }).ToArray();
            return r;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox = new Material();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        static Quaternion Axis(float deg, float ax, float ay, float az)
        {
            var h = deg * Math.PI / 360;
            var s = (float)Math.Sin(h);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(h));
        }

        /// <summary>Rotates about z, then x, then y, as the engine does.</summary>
        public static Quaternion Euler(Vector3 e)
        {
            return Axis(e.y, 0, 1, 0) * Axis(e.x, 1, 0, 0) * Axis(e.z, 0, 0, 1);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color gray
        {
            get { return new Color(0.5f, 0.5f, 0.5f); }
        }
    }

    /// <summary>The clock is set by the program that drives the scripts (stand-in-only setters).</summary>
    public static class Time
    {
        public static float time { get; set; }
        public static float deltaTime { get; set; }
    }

    public enum KeyCode
    {
        V
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>();

        /// <summary>Stand-in only: marks a key held or released.</summary>
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }
    }

    /// <summary>Kept in memory only.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return store.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return store.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            store[key] = value;
        }

        public static string GetString(string key)
        {
            object v;
            return store.TryGetValue(key, out v) ? v as string ?? "" : "";
        }

        public static void SetString(string key, string value)
        {
            store[key] = value;
        }

        public static void DeleteKey(string key)
        {
            store.Remove(key);
        }

        public static void Save()
        {
        }
    }

    /// <summary>Reads from the Resources folder beside the program.</summary>
    public static class Resources
    {
        static readonly Dictionary<Type, string> media = new Dictionary<Type, string> { { typeof(Texture2D), ".png" }, { typeof(AudioClip), ".wav" } };

        static bool IsText(string file)
        {
            return !media.Values.Any(file.EndsWith);
        }

        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string ext;
            if (media.TryGetValue(typeof(T), out ext))
            {
                if (!File.Exists(full + ext))
                {
                    return null;
                }
                // The asset is an empty object named after the file; unlike Unity, no pixels or
                // samples are read.
                var asset = Activator.CreateInstance<T>();
                asset.name = Path.GetFileName(path);
                return asset;
            }
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(IsText) : null;
            return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
        }

        /// <summary>The text assets of a folder (MoonSharp's script loader asks for them).</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            return !Directory.Exists(dir) ? new Object[0] : Directory.GetFiles(dir).Where(IsText)
                .Select(f => Load<TextAsset>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>Loading a scene only records its name.</summary>
    public static class SceneManager
    {
        static Scene active;

        public static void LoadScene(string sceneName)
        {
            // Objects already created stay alive, where Unity destroys those of the old scene on
            // load.
            active = new Scene { name = sceneName };
        }

        public static Scene GetActiveScene()
        {
            return active;
        }
    }
}
