// Stand-in for the game engine (UnityEngine): not the engine, only the members that the game's
// scripts and the example call, with a frame loop and a pointer that the host drives.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Any index other than 0 or 1 gives z here, and the indexer is internal; Unity's public
        /// Vector3 indexer throws for an index outside 0 to 2.
        /// </summary>
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
    }

    /// <summary>
    /// Rotations are carried from object to clone but never applied: nothing in the game rotates.
    /// </summary>
    public struct Quaternion {
    }

    public struct Bounds {
        public Vector3 size;
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t) {
            t = Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static implicit operator Color(Color32 c) {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        internal static float Clamp01(float t) {
            return t < 0f ? 0f : t > 1f ? 1f : t;
        }
    }

    public struct Color32 {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color32 Lerp(Color32 a, Color32 b, float t) {
            return Color.Lerp(a, b, t);
        }

        public static implicit operator Color32(Color c) {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float value) {
            return (byte)System.Math.Round(Color.Clamp01(value) * 255f);
        }
    }

    public static class Random {
        private static System.Random random = new System.Random();

        /// <summary>
        /// NextDouble never reaches 1, while Unity's Random.value can return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();

        public static int Range(int min, int max) {
            return random.Next(min, max);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            System.Console.WriteLine(message);
        }
    }

    public static class Time {
        /// <summary>
        /// Every frame counts exactly 1/60 s here, however much time passes; in Unity, deltaTime is
        /// the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;

        internal static float time;
        internal static int frameCount;
    }

    /// <summary>
    /// The pointer. The host sets the press; GetMouseButtonDown holds only on the frame it begins.
    /// </summary>
    public static class Input {
        private static bool held;
        private static int pressFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        public static void SetPress(bool down, Vector3 position) {
            if (down && !held) {
                pressFrame = Time.frameCount;
            }
            held = down;
            mousePosition = position;
        }

        /// <summary>
        /// The button number is ignored, so every button reads as the one pointer; Unity tells the
        /// buttons apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) {
            return held && pressFrame == Time.frameCount;
        }

        public static bool GetMouseButton(int button) {
            return held;
        }

        internal static void Reset() {
            held = false;
            pressFrame = -1;
        }
    }

    public class Object {
        public string name;

        /// <summary>
        /// Clones the original's whole GameObject and returns the clone's matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Component {
            // The clone keeps the original's name, and its behaviours wait for the next Frame to
            // be awoken. Unity adds a "(Clone)" suffix to the name and calls Awake on an active
            // clone inside Instantiate.
            GameObject copy = original.gameObject.Clone();
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)copy.components[original.gameObject.components.IndexOf(original)];
        }

        public static void Destroy(GameObject obj, float t) {
            EngineLoop.destroys.Add((obj, Time.time + t));
        }
    }

    public class GameObject : Object {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag not defined in the project is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public bool activeSelf { get; private set; } = true;

        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is called, and coroutines started by the
        /// object's behaviours keep running. Unity stops those coroutines when the object is
        /// deactivated.
        /// </summary>
        public void SetActive(bool value) {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            Attach(component);
            return component;
        }

        public T GetComponent<T>() where T : class {
            foreach (Component component in components) {
                if (component is T found) {
                    return found;
                }
            }
            return null;
        }

        internal GameObject Clone() {
            GameObject copy = (GameObject)MemberwiseClone();
            copy.components = new List<Component>();
            all.Add(copy);
            foreach (Component component in components) {
                copy.Attach((Component)component.Copy());
            }
            return copy;
        }

        private void Attach(Component component) {
            component.gameObject = this;
            components.Add(component);
            // Awake waits for the next Frame, while Unity calls it inside AddComponent when the
            // object is active.
            if (component is MonoBehaviour behaviour) {
                behaviour.awoken = false;
                behaviour.started = false;
                EngineLoop.behaviours.Add(behaviour);
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag => gameObject.tag;

        public Collider collider => GetComponent<Collider>();

        public T GetComponent<T>() where T : class {
            return gameObject.GetComponent<T>();
        }

        internal object Copy() {
            return MemberwiseClone();
        }
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
    }

    public class Collider : Component {
    }

    public class BoxCollider : Collider {
        public Vector3 size;

        /// <summary>
        /// How far along the ray the box begins, or -1 when the ray misses it.
        /// </summary>
        internal float Distance(Ray ray) {
            float near = 0f;
            float far = float.MaxValue;
            for (int i = 0; i < 3; i++) {
                float half = size[i] * transform.localScale[i] / 2f;
                float from = ray.origin[i] - transform.position[i];
                if (ray.direction[i] == 0f) {
                    if (System.Math.Abs(from) > half) {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (-half - from) / ray.direction[i];
                float t2 = (half - from) / ray.direction[i];
                near = System.Math.Max(near, System.Math.Min(t1, t2));
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at distance 0 here, whereas Unity's raycast
            // does not report colliders that contain its origin. Rotation and a collider centre
            // are not taken into account.
            return near <= far ? near : -1f;
        }
    }

    public struct Ray {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit {
        public Transform transform;
    }

    public static class Physics {
        /// <summary>
        /// Finds the nearest active collider box under the ray.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit) {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject obj in GameObject.all) {
                BoxCollider box = obj.GetComponent<BoxCollider>();
                if (obj.activeSelf && box != null) {
                    float distance = box.Distance(ray);
                    if (distance >= 0f && distance < nearest) {
                        nearest = distance;
                        hit.transform = obj.transform;
                    }
                }
            }
            return hit.transform != null;
        }
    }

    /// <summary>
    /// An orthographic camera with one world unit a screen pixel and the screen's bottom-left at its
    /// own x and y. It looks along +z.
    /// </summary>
    public class Camera : Component {
        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(ScreenToWorldPoint(position), new Vector3(0f, 0f, 1f));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + position.x, eye.y + position.y, eye.z + position.z);
        }
    }

    /// <summary>
    /// Nothing is drawn: the stand-in has no renderer, so Play shows no particles.
    /// </summary>
    public class ParticleSystem : Component {
        public Color startColor;
        public float duration;

        public void Play() {
        }
    }

    public class AudioClip : Object {
    }

    /// <summary>
    /// Writes what it plays to the console.
    /// </summary>
    public class AudioSource : Component {
        public AudioClip clip;

        public void Play() {
            System.Console.WriteLine("music " + clip.name);
        }

        public void PlayOneShot(AudioClip oneShot) {
            System.Console.WriteLine("sound " + oneShot.name);
        }
    }

    /// <summary>
    /// Keeps its values as key=value lines in a plain text file in the working folder.
    /// </summary>
    public static class PlayerPrefs {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        public static void SetInt(string key, int value) {
            Load();
            values[key] = value;
        }

        public static void Save() {
            Load();
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> pair in values) {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(FileName, lines);
        }

        private static void Load() {
            if (values != null) {
                return;
            }
            values = new Dictionary<string, int>();
            if (File.Exists(FileName)) {
                foreach (string line in File.ReadAllLines(FileName)) {
                    string[] pair = line.Split('=');
                    values[pair[0]] = int.Parse(pair[1]);
                }
            }
        }
    }

    public class MonoBehaviour : Component {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) {
            EngineLoop.StartCoroutine(routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            EngineLoop.invokes.Add(new EngineLoop.Invoke { behaviour = this, method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName) {
            EngineLoop.invokes.RemoveAll(invoke => invoke.behaviour == this && invoke.method == methodName);
        }

        internal void Call(string methodName) {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    /// <summary>
    /// The engine's frame loop. Frame runs one frame: Awake for behaviours not yet awoken on active
    /// objects, then Start, then Update in creation order, then coroutines, due invokes and
    /// destroys.
    /// </summary>
    public static class EngineLoop {
        internal class Invoke {
            public MonoBehaviour behaviour;
            public string method;
            public float due, rate;
        }

        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Invoke> invokes = new List<Invoke>();
        internal static List<(GameObject obj, float time)> destroys = new List<(GameObject, float)>();
        private static List<IEnumerator> coroutines = new List<IEnumerator>();
        private static List<IEnumerator> newCoroutines = new List<IEnumerator>();

        /// <summary>
        /// Empties the engine before the host builds a new scene.
        /// </summary>
        public static void NewScene() {
            GameObject.all.Clear();
            behaviours.Clear();
            invokes.Clear();
            destroys.Clear();
            coroutines.Clear();
            newCoroutines.Clear();
            Input.Reset();
            Time.time = 0f;
            Time.frameCount = 0;
        }

        /// <summary>
        /// Runs the routine to its first yield; from the next frame on it resumes once a frame.
        /// </summary>
        internal static void StartCoroutine(IEnumerator routine) {
            if (routine.MoveNext()) {
                newCoroutines.Add(routine);
            }
        }

        public static void Frame() {
            for (int i = 0; i < behaviours.Count; i++) {
                if (!behaviours[i].awoken && behaviours[i].gameObject.activeSelf) {
                    behaviours[i].awoken = true;
                    behaviours[i].Call("Awake");
                }
            }
            for (int i = 0; i < behaviours.Count; i++) {
                if (behaviours[i].awoken && !behaviours[i].started && behaviours[i].gameObject.activeSelf) {
                    behaviours[i].started = true;
                    behaviours[i].Call("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (behaviour.started && behaviour.gameObject.activeSelf) {
                    behaviour.Call("Update");
                }
            }

            foreach (IEnumerator routine in coroutines.ToArray()) {
                if (!routine.MoveNext()) {
                    coroutines.Remove(routine);
                }
            }
            coroutines.AddRange(newCoroutines);
            newCoroutines.Clear();

            Time.time += Time.deltaTime;
            foreach (Invoke invoke in invokes.ToArray()) {
                if (invoke.due <= Time.time && invokes.Contains(invoke)) {
                    invoke.due += invoke.rate;
                    invoke.behaviour.Call(invoke.method);
                }
            }
            foreach ((GameObject obj, float time) destroy in destroys.ToArray()) {
                if (destroy.time <= Time.time) {
                    destroys.Remove(destroy);
                    destroy.obj.SetActive(false);
                    GameObject.all.Remove(destroy.obj);
                    behaviours.RemoveAll(behaviour => behaviour.gameObject == destroy.obj);
                }
            }
            Time.frameCount++;
        }
    }
}
