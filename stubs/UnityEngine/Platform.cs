// Stands in for the Unity engine's view of the phone: Application, Debug, Time, Input, Resources,
// WWW, the Android bridge, CrashReporting and SceneManager. Debug writes to standard error; what the
// phone's own screens show goes to standard output as "[phone] ..." lines.
using System;
using System.Collections.Generic;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// The running app on an Android phone.
    /// </summary>
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string persistentDataPath => Engine.persistentDataPath;

        // Prints "[phone] app quits" and sets Engine.quitRequested; the start ends the run.
        public static void Quit()
        {
            Console.WriteLine("[phone] app quits");
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("[phone] opens URL " + url);
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    /// <summary>
    /// Log lines go to standard error.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    /// <summary>
    /// Game time, advanced by Engine.Frame() in steps of 1/60 s times timeScale.
    /// </summary>
    public static class Time
    {
        internal static double now;

        public static float time => (float)now;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            now += deltaTime;
        }

        internal static void Reset()
        {
            now = 0.0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
        }
    }

    /// <summary>
    /// Touches and keys of the current frame, as handed over by the start. The mouse follows the
    /// first touch, as Unity simulates it on a phone.
    /// </summary>
    public static class Input
    {
        internal static Touch[] touchesField = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches => multiTouchEnabled || touchesField.Length < 2 ? (Touch[])touchesField.Clone() : new[] { touchesField[0] };
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && touchesField.Length > 0 && touchesField[0].phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int button) => button == 0 && touchesField.Length > 0 && (touchesField[0].phase == TouchPhase.Ended || touchesField[0].phase == TouchPhase.Canceled);

        internal static void SetTouches(Touch[] touches)
        {
            touchesField = touches ?? new Touch[0];
            if (touchesField.Length > 0) mousePosition = touchesField[0].position;
        }

        internal static void Clear(bool all)
        {
            touchesField = new Touch[0];
            keysDown.Clear();
            if (all) multiTouchEnabled = true;
        }
    }

    /// <summary>
    /// One finger on the screen, in pixels from the bottom left.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    /// <summary>
    /// Assets by name: those the start registered, else a text file in Engine.resourcesFolder.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadAsset(path);

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    /// <summary>
    /// A text file asset.
    /// </summary>
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// Only its URL escaping is used.
    /// </summary>
    public class WWW
    {
        // Unity's escaping: UTF-8 bytes, spaces as '+', reserved and non-printable bytes as
        // lower-case %xx, everything else as it is.
        public static string EscapeURL(string s)
        {
            const string reserved = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var escaped = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(s))
            {
                if (b == ' ') escaped.Append('+');
                else if (b < 32 || b > 126 || reserved.IndexOf((char)b) >= 0) escaped.Append('%').Append(b.ToString("x2"));
                else escaped.Append((char)b);
            }
            return escaped.ToString();
        }
    }

    /// <summary>
    /// A Java object on the Android side. Answers the package-info calls with Engine.packageName,
    /// Engine.versionName and Engine.versionCode; anything else throws.
    /// </summary>
    public class AndroidJavaObject
    {
        private readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T Get<T>(string fieldName) => Answer<T>(fieldName);

        protected T Answer<T>(string member)
        {
            switch (member)
            {
                case "currentActivity":
                case "getApplicationContext":
                case "getPackageManager":
                case "getPackageInfo":
                    return (T)(object)new AndroidJavaObject(member);
                case "getPackageName":
                    return (T)(object)Engine.packageName;
                case "versionName":
                    return (T)(object)Engine.versionName;
                case "versionCode":
                    return (T)(object)Engine.versionCode;
                default:
                    throw new NotSupportedException("The Android stand-in does not answer " + _className + "." + member);
            }
        }
    }

    /// <summary>
    /// A Java class on the Android side.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);
    }
}

namespace UnityEngine.CrashLog
{
    /// <summary>
    /// Crash reporting; only keeps what Init was given.
    /// </summary>
    public static class CrashReporting
    {
        public static string cloudProjectId { get; private set; }
        public static string appVersion { get; private set; }
        public static string appUserId { get; private set; }

        public static void Init(string cloudProjectId, string appVersion = "", string appUserId = "")
        {
            CrashReporting.cloudProjectId = cloudProjectId;
            CrashReporting.appVersion = appVersion;
            CrashReporting.appUserId = appUserId;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads scenes by build index; the load is applied at the start of the next Engine.Frame().
    /// </summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex, null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            Engine.RequestScene(sceneBuildIndex, operation);
            return operation;
        }
    }
}
