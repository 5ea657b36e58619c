// Stand-in for the Unity engine: the console log, PlayerPrefs, Application's paths, Screen,
// text assets, WWW (file:// and http:// URLs) and scene loading. Scenes are not engine files
// here: a scene is built by the builder registered under its name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }

        /// <summary>Lines are drawn in the editor only: nothing to do here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f)
        {
        }

        /// <summary>Rays are drawn in the editor only: nothing to do here.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }
    }

    public static class Application
    {
        private static string persistentPath;
        private static string dataFolder;

        public static int targetFrameRate;

        /// <summary>A folder of this run's own, unless the host sets another.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    // Unlike Unity, whose persistent folder stays the same from run to run, each
                    // process gets a new temporary folder with a random suffix. Data saved in one
                    // run is therefore not found by a later run unless the host sets the path, and
                    // Unity has no setter for this property.
                    persistentPath = Path.Combine(Path.GetTempPath(), "golf-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        /// <summary>The repository's Assets folder, found upward from the program, unless the host sets another.</summary>
        public static string dataPath
        {
            get
            {
                if (dataFolder == null)
                {
                    for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && dataFolder == null; dir = dir.Parent)
                    {
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
                        {
                            dataFolder = Path.Combine(dir.FullName, "Assets");
                        }
                    }
                }
                // Null when no Assets folder exists above the program's folder; Unity has no
                // setter for this path.
                return dataFolder;
            }
            set { dataFolder = value; }
        }
    }

    /// <summary>Kept in memory and written as JSON to the persistent folder on Save.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                // When persistentDataPath changes, values not yet saved are dropped and the file
                // in the new folder is read instead.
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
        }

        /// <summary>
        /// Only this call writes the file, whereas Unity also writes the prefs when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static bool fullScreen;
        /// <summary>
        /// A fixed height, unlike Unity, which reports the real screen's height.
        /// </summary>
        public static int height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text
        {
            get { return content; }
        }

        public byte[] bytes
        {
            get { return Encoding.UTF8.GetBytes(content); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>Reads a file:// URL at once and fetches an http:// URL in the background.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<byte[]> download;
        private byte[] data;
        private string failure;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                Fetch(() => File.ReadAllBytes(new Uri(url).LocalPath));
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                download = client.GetByteArrayAsync(url);
            }
            else
            {
                failure = "unsupported URL: " + url;
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (download != null && data == null && failure == null && download.IsCompleted)
                {
                    Fetch(() => download.GetAwaiter().GetResult());
                }
                return data != null || failure != null;
            }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone && data != null ? data : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        private void Fetch(Func<byte[]> read)
        {
            try
            {
                data = read();
            }
            catch (Exception e)
            {
                Exception inner = e is AggregateException ? e.InnerException : e;
                failure = inner is HttpRequestException && ((HttpRequestException)inner).StatusCode != null
                    ? (int)((HttpRequestException)inner).StatusCode + " " + ((HttpRequestException)inner).StatusCode
                    : inner.Message;
            }
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Dispose also aborts a download still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>The scenes by name: each builder creates the scene's objects. Filled by the host.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        // The root objects that each loaded scene's build created.
        private static readonly Dictionary<string, List<GameObject>> loadedRoots = new Dictionary<string, List<GameObject>>();

        /// <summary>Builds the scene during the next frame; Single first destroys what DontDestroyOnLoad did not keep.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Action build;
            if (!Builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Engine.RunOnMainThread(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (GameObject go in Engine.AllGameObjects().Where(g => g.transform.parent == null && !g.keptOnLoad && !g.isPrefab))
                    {
                        Engine.DestroyNow(go);
                    }
                }
                List<GameObject> before = Engine.AllGameObjects().ToList();
                build();
                loadedRoots[sceneName] = Engine.AllGameObjects().Except(before).Where(g => g.transform.parent == null).ToList();
                operation.isDone = true;
                Debug.Log("Scene " + sceneName + " loaded");
            });
            return operation;
        }

        /// <summary>Destroys the root objects that the scene's build created, at the end of the frame.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            List<GameObject> roots;
            if (loadedRoots.TryGetValue(sceneName, out roots))
            {
                foreach (GameObject go in roots)
                {
                    Object.Destroy(go);
                }
                loadedRoots.Remove(sceneName);
            }
            return new AsyncOperation { isDone = true };
        }
    }
}
