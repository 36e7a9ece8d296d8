// Stand-in for Unity's Time, Input, Application, Debug, PlayerPrefs, SceneManager, Camera, Animator,
// the renderers and sounds kept as data, and AndroidJavaClass/AndroidJavaObject (the phone's Java
// side). Not the engine; only the members the game's scripts call, plus the stand-in-only entries a
// host needs to play the engine's part (marked so).
using System.Globalization;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = 0;
        }

        internal static void Advance(float frame)
        {
            deltaTime = frame * timeScale;
            time += deltaTime;
        }
    }

    public enum KeyCode { None, Escape, D, G }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>Stand-in-only setter: the host places the pointer.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        /// <summary>Stand-in-only: the key reads as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        internal static void EndFrame() => down.Clear();

        internal static void Reset()
        {
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Debug
    {
        /// <summary>Stand-in-only: every line logged since the last World.Reset.</summary>
        public static readonly List<string> Logged = new List<string>();

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogException(Exception e) => Write("Exception: " + e);

        static void Write(string line)
        {
            Logged.Add(line);
            Console.WriteLine(line);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>Stand-in-only: the plain file in the working folder that keeps the store.</summary>
        public static string FilePath = "PlayerPrefs.txt";

        static Dictionary<string, object> store;
        static bool dirty;

        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        var v = Uri.UnescapeDataString(p[2]);
                        store[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                            : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return store;
            }
        }

        /// <summary>Stand-in-only: an empty store, the file too.</summary>
        internal static void Clear()
        {
            store = new Dictionary<string, object>();
            dirty = true;
        }

        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static int GetInt(string key, int def = 0) => Store.TryGetValue(key, out var v) && v is int i ? i : def;
        public static float GetFloat(string key, float def = 0) => Store.TryGetValue(key, out var v) && v is float f ? f : def;
        public static string GetString(string key, string def = "") => Store.TryGetValue(key, out var v) && v is string s ? s : def;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Store.Clear();
            dirty = true;
        }

        static void Set(string key, object value)
        {
            Store[key] = value;
            dirty = true;
        }

        internal static void Flush()
        {
            if (!dirty) return;
            dirty = false;
            var sb = new StringBuilder();
            foreach (var (k, v) in Store)
            {
                var type = v is int ? "i" : v is float ? "f" : "s";
                var text = v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
                sb.Append(Uri.EscapeDataString(k)).Append('\t').Append(type).Append('\t').Append(Uri.EscapeDataString(text)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
        public float orthographicSize = 5;

        public static Camera main => World.Live().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>
        /// Returns the screen point unchanged in this stub, unlike Unity, which maps it into world
        /// space through the camera's projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Stand-in-only reading: the last state played.</summary>
        public string CurrentState { get; private set; }

        /// <summary>
        /// Play here only records the state name and the Set methods only store values; unlike
        /// Unity, no animation runs and the parameters drive no transitions.
        /// </summary>
        public void Play(string stateName) => CurrentState = stateName;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
    }

    public class Sprite : Object
    {
        /// <summary>Stand-in-only: a sprite is data with the name the host gives it.</summary>
        public Sprite(string name) { this.name = name; }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class LineRenderer : Behaviour
    {
        readonly List<Vector3> points = new List<Vector3>();

        public Material material;

        public int positionCount
        {
            get => points.Count;
            set
            {
                while (points.Count < value) points.Add(Vector3.zero);
                if (points.Count > value) points.RemoveRange(value, points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
    }

    public class ParticleSystem : Component
    {
        /// <summary>Stand-in-only reading: how often it was played.</summary>
        public int PlayCount { get; private set; }

        /// <summary>
        /// Play only counts calls here; unlike Unity, no particles are emitted.
        /// </summary>
        public void Play() => PlayCount++;
    }

    public class AudioSource : Behaviour
    {
        public int PlayCount { get; private set; }

        /// <summary>
        /// Play only counts calls here; unlike Unity, no sound is played.
        /// </summary>
        public void Play() => PlayCount++;
    }

    public class AndroidJavaObject
    {
        /// <summary>Stand-in-only reading: every call made on the phone's Java side.</summary>
        public static readonly List<string> Calls = new List<string>();

        public T Call<T>(string methodName, params object[] args)
        {
            var line = methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(line);
            Debug.Log("AndroidJavaObject.Call " + line);
            // No Java method is reached in this stub: the call is logged and gives an empty string
            // for string and the type's default otherwise, where Unity invokes the named method on
            // the Java side and returns its result.
            return typeof(T) == typeof(string) ? (T)(object)"" : default;
        }

        public T GetStatic<T>(string fieldName) where T : class
            => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : null;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored here, unlike Unity, which looks up the named Java class.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex => Array.IndexOf(SceneManager.BuildOrder, name);
    }

    public static class SceneManager
    {
        /// <summary>The game's build order: Main 0, Tutorial 1, Game 2.</summary>
        internal static readonly string[] BuildOrder = { "Main", "Tutorial", "Game" };

        /// <summary>Raised after a load, when the new scene is active: the host makes its objects then.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = World.activeScene };

        public static void LoadScene(string sceneName) => World.pendingScene = sceneName;

        internal static void ClearLoaded() => sceneLoaded = null;

        internal static void RaiseLoaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
    }
}
