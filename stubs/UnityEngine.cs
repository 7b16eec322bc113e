// Stand-in for the Unity engine (UnityEngine): not the engine, only what the game's scripts and the
// host in example/ call. It keeps the scene's objects, sends the engine's messages by name, runs
// coroutines, finds box overlaps for trigger and collision messages, loads levels through builders
// that the host registers, and keeps PlayerPrefs in a file. Nothing is drawn and no sound is made:
// audio and animation print what they would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>The engine's player loop and scene loading, driven by the host.</summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        public static bool quit;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();
        static int frame, pending = -1;

        class Routine { public MonoBehaviour owner; public string name; public IEnumerator steps; public float at; public int frame; }

        /// <summary>The scene's objects, active or not.</summary>
        public static IEnumerable<GameObject> Objects => scene.ToList();

        static List<GameObject> Live() => scene.Where(g => g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Alive(MonoBehaviour b) => b != null && b.gameObject.activeInHierarchy;

        /// <summary>Starts the app anew at a level: nothing of an earlier run is kept but the saved PlayerPrefs.</summary>
        public static void Launch(int level)
        {
            foreach (GameObject g in scene.ToList()) Object.Destroy(g);
            routines.Clear();
            contacts.Clear();
            Time.time = 0;
            quit = false;
            PlayerPrefs.Reload();
            Load(level);
        }

        internal static void LoadLevel(int level) => pending = level;

        static void Load(int level)
        {
            pending = -1;
            foreach (GameObject g in scene.ToList())
                if (!g.transform.root.gameObject.kept) Object.Destroy(g);
            Application.loadedLevel = level;
            List<GameObject> kept = scene.ToList();
            levels[level]();
            foreach (MonoBehaviour b in Behaviours()) if (!b.awoken) Awake(b);
            foreach (GameObject g in kept) Send(g, "OnLevelWasLoaded", level);
        }

        /// <summary>One frame: Awake and Start where due, FixedUpdate, overlaps, Update, coroutines, then a pending level load.</summary>
        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours) if (!b.awoken && Alive(b)) Awake(b);
            foreach (MonoBehaviour b in behaviours)
                if (!b.started && Alive(b)) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame here; Unity runs it on its own fixed step,
            // zero or several times per frame.
            foreach (MonoBehaviour b in behaviours) if (Alive(b)) Send(b, "FixedUpdate");
            Overlaps();
            foreach (MonoBehaviour b in behaviours) if (Alive(b)) Send(b, "Update");
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame < frame && Time.time >= r.at - 0.0001f && Alive(r.owner)) Step(r);
            if (pending >= 0) Load(pending);
        }

        /// <summary>Sends a message to every active object.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject g in Live()) Send(g, message, args);
        }

        internal static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Send(b, "Awake");
        }

        static void Send(GameObject g, string message, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message, args);
        }

        /// <summary>Calls a method by name, private ones too; one that returns IEnumerator runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = Method(b.GetType(), message, args.Length) ?? Method(b.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator steps)
                {
                    var r = new Routine { owner = b, name = message, steps = steps };
                    routines.Add(r);
                    Step(r);
                }
            }
            catch (TargetInvocationException e) { Report(b, message, e.InnerException); }
        }

        static MethodInfo Method(Type type, string name, int count)
        {
            if (methods.TryGetValue((type, name, count), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != typeof(Object); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);
            return methods[(type, name, count)] = found;
        }

        static void Report(MonoBehaviour b, string message, Exception e) =>
            Debug.Log($"{e.GetType().Name} in {b.GetType().Name}.{message}: {e.Message}");

        static void Step(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext()) { routines.Remove(r); return; }
            }
            catch (Exception e) { routines.Remove(r); Report(r.owner, r.name, e); return; }
            r.frame = frame;
            // Anything yielded but WaitForSeconds, null or a nested coroutine alike, resumes on
            // the next frame; Unity waits for a yielded coroutine to finish first.
            r.at = Time.time + (r.steps.Current is WaitForSeconds w ? w.seconds : 0);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name) =>
            routines.RemoveAll(r => r.owner == owner && r.name == name);

        /// <summary>Colliders of two different root objects that begin to overlap get OnTriggerEnter or OnCollisionEnter.</summary>
        static void Overlaps()
        {
            List<BoxCollider> colliders = Live().SelectMany(g => g.components.OfType<BoxCollider>()).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    BoxCollider a = colliders[i], b = colliders[j];
                    if (a.transform.root == b.transform.root || !a.Overlaps(b)) continue;
                    now.Add((a, b));
                    if (contacts.Contains((a, b))) continue;
                    // Neither message needs a Rigidbody here; Unity sends trigger and collision
                    // messages only when at least one of the two has a Rigidbody.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a.gameObject, "OnTriggerEnter", b);
                        Send(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Send(a.gameObject, "OnCollisionEnter", new Collision(b));
                        Send(b.gameObject, "OnCollisionEnter", new Collision(a));
                    }
                }
            contacts = now;
        }

        /// <summary>Copies an object with its children and components; references inside the copied tree point at the copies.</summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, null, map);
            copy.name = original.name + "(Clone)";
            if (position != null)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation;
            }
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object value && map.TryGetValue(value, out Object mapped)) f.SetValue(c, mapped);
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>().ToList())
                if (Alive(b)) Awake(b);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name) { tag = original.tag };
            g.SetActive(original.activeSelf);
            map[original] = g;
            map[original.transform] = g.transform;
            g.transform.parent = parent;
            g.transform.localPosition = original.transform.localPosition;
            g.transform.localRotation = original.transform.localRotation;
            g.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component k = c.Copy();
                k.gameObject = g;
                g.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in original.transform.children.ToList()) Copy(child.gameObject, g.transform, map);
            return g;
        }
    }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;
        internal virtual bool Dead => destroyed;

        static bool IsNull(Object o) => (object)o == null || o.Dead;

        /// <summary>As in the engine, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : (object)a == b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => (object)this == other;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original, null, Quaternion.identity);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

        /// <summary>
        /// Destruction takes effect at once here, with OnDestroy sent on the spot, and only
        /// GameObjects are accepted. Unity destroys at the end of the current frame and also takes
        /// components.
        /// </summary>
        public static void Destroy(GameObject g)
        {
            g.transform.parent?.children.Remove(g.transform);
            foreach (GameObject x in GameObject.Tree(g))
            {
                if (!x.destroyed) foreach (MonoBehaviour b in x.components.OfType<MonoBehaviour>()) if (b.awoken) Engine.Send(b, "OnDestroy");
                x.destroyed = true;
                Engine.scene.Remove(x);
            }
        }

        public static void DontDestroyOnLoad(GameObject g) => g.transform.root.gameObject.kept = true;

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        /// <summary>
        /// No Awake is sent here; it waits for the next Frame or level load. Unity sends Awake
        /// inside AddComponent on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Only the flag changes here: no OnEnable or OnDisable is sent, and a first activation
        /// gets Awake at the next Frame. Unity sends Awake within the call.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>Takes the object and its children out of the scene, as a prefab asset that Instantiate copies.</summary>
        public GameObject AsPrefab()
        {
            foreach (GameObject g in Tree(this)) Engine.scene.Remove(g);
            return this;
        }

        /// <summary>
        /// Only a plain name matches here; Unity's Find also takes a slash-separated path.
        /// </summary>
        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Dead => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() =>
            GameObject.Tree(gameObject).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component Copy()
        {
            var copy = (MonoBehaviour)base.Copy();
            copy.awoken = copy.started = false;
            return copy;
        }

        public void StartCoroutine(string methodName) => Engine.Send(this, methodName);
        public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // Only offsets add up here and the parent's rotation and scale are ignored; Unity
            // applies both.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>
        /// Rotation is the local rotation here; in Unity it is the world rotation, combined with
        /// every parent's.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        /// <summary>
        /// Only direct children match here, by plain name; Unity's Find also takes a
        /// slash-separated path below this transform.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class Renderer : Component
    {
        /// <summary>The size of what is drawn; the host sets it, as a mesh would.</summary>
        public Vector3 size = Vector3.one;
        public Bounds bounds => new Bounds(transform.position, size);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public enum RigidbodyConstraints { None, FreezeRotation }
    public enum ForceMode { Force, VelocityChange }

    /// <summary>No simulation: bodies move only where the scripts move them.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints = RigidbodyConstraints.FreezeRotation;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => transform.position = p;
        /// <summary>
        /// This does nothing here; in Unity it changes the body's angular velocity.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { }
    }

    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        /// <summary>Box of this size around the object's position.</summary>
        public Vector3 size = Vector3.one;

        internal bool Overlaps(BoxCollider o)
        {
            Vector3 d = transform.position - o.transform.position;
            return Math.Abs(d.x) < (size.x + o.size.x) / 2 && Math.Abs(d.y) < (size.y + o.size.y) / 2 && Math.Abs(d.z) < (size.z + o.size.z) / 2;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        internal Collision(Collider other) { gameObject = other.gameObject; rigidbody = other.transform.root.GetComponent<Rigidbody>(); }
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Animation : Behaviour
    {
        public void Play(string animation) => Debug.Log($"{name}: animation {animation}");
    }

    public class AudioSource : Behaviour
    {
        float currentPitch = 1;
        public bool isPlaying { get; private set; }

        public float pitch
        {
            get => currentPitch;
            set
            {
                if (value != currentPitch) Debug.Log($"{name}: pitch {value:0.0}");
                currentPitch = value;
            }
        }

        public void Play() { isPlaying = true; Debug.Log($"{name}: sound plays"); }
        public void Pause() { isPlaying = false; Debug.Log($"{name}: sound paused"); }
        public void Stop() { isPlaying = false; Debug.Log($"{name}: sound stopped"); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class Texture2D : Object
    {
        public int width, height;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        /// <summary>
        /// Rect, pivot and pixelsPerUnit are ignored, so the sprite stands for the whole texture;
        /// Unity uses rect to choose the region.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A real HTTP GET, through the proxy that the http_proxy setting names.</summary>
    public class WWW
    {
        public string text = "", error;
        public byte[] bytes = new byte[0];

        /// <summary>
        /// The request finishes inside the constructor, blocking for up to 10 seconds; Unity's WWW
        /// is asynchronous and completes while frames go on.
        /// </summary>
        public WWW(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            try
            {
                using var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                HttpResponseMessage response = http.GetAsync(url).Result;
                response.EnsureSuccessStatusCode();
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                text = Encoding.UTF8.GetString(bytes);
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
                Debug.Log($"WWW {url}: {error}");
            }
        }

        /// <summary>The PNG's size, read from its header.</summary>
        public Texture2D texture => new Texture2D { width = BigEndian(16), height = BigEndian(20) };

        int BigEndian(int at) => bytes.Length < at + 4 ? 0 : bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3];
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        /// <summary>The file named by the PLAYERPREFS_FILE setting, playerprefs.txt in the working folder without it.</summary>
        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, int> Values => values ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        internal static void Reload() => values = null;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() => File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static void LoadLevel(int level) => Engine.LoadLevel(level);
        public static void OpenURL(string url) => Debug.Log("Open URL: " + url);

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            Engine.quit = true;
            Debug.Log("Quit");
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 s here; Unity's deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public static class Input
    {
        /// <summary>Set by the host, as the device's accelerometer would.</summary>
        public static Vector3 acceleration;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
        public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        /// <summary>Degrees about z, then x, then y, as the engine turns them.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => Blend(a, b, t, false);
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => Blend(a, b, t, true);

        static Quaternion Blend(Quaternion a, Quaternion b, float t, bool spherical)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, sign = dot < 0 ? -1 : 1, wa = 1 - t, wb = t * sign;
            dot = Math.Abs(dot);
            if (spherical && dot < 0.9995f)
            {
                float angle = MathF.Acos(dot), s = MathF.Sin(angle);
                wa = MathF.Sin((1 - t) * angle) / s;
                wb = MathF.Sin(t * angle) / s * sign;
            }
            var q = new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum TextAnchor { LowerCenter }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
