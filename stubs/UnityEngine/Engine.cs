// Stands in for the Unity engine's player loop. Engine is the host API that the start (player/) and
// the tests drive: scenes and assets are registered, frames run one at a time, touches, keys and
// application events are handed in. It also keeps the engine's bookkeeping: live objects, deferred
// Awake, messages, coroutines, end-of-frame destroys, scene loads and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    /// <summary>
    /// Runs the stand-in engine: scenes, assets, frames, input and application events.
    /// </summary>
    public static class Engine
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();

        private static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _doomed = new List<Object>();
        private static readonly List<List<Component>> _deferred = new List<List<Component>>();
        private static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static int _pendingScene = -1;
        private static int _frame;
        private static bool _inFrame;
        private static string _persistentDataPath;

        // Where Resources.Load reads text assets ("name" or "name.txt").
        public static string resourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Behind Application.persistentDataPath; created when read.
        public static string persistentDataPath
        {
            get
            {
                var path = _persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LetterGame");
                Directory.CreateDirectory(path);
                return path;
            }
            set => _persistentDataPath = value;
        }

        public static string versionName { get; set; } = "1.0";
        public static int versionCode { get; set; } = 1;
        public static string packageName { get; set; } = "com.example.lettergame";

        // Set by Application.Quit().
        public static bool quitRequested { get; set; }

        public static int activeSceneIndex { get; private set; } = -1;

        // What messages and coroutines threw; each is logged and the frame goes on, as in Unity.
        public static List<Exception> exceptions { get; } = new List<Exception>();

        // Live scene roots, DontDestroyOnLoad ones included, in creation order.
        public static IEnumerable<GameObject> rootObjects => objects.Where(go => !go.destroyed && go.transform.parentField == null && !go.prefabRoot).ToList();

        // Destroys every object at once (OnDestroy runs); forgets scenes, assets, time, input,
        // pending loads and coroutines.
        public static void Reset()
        {
            _deferred.Clear();
            for (int pass = 0; pass < 3; pass++)
            {
                foreach (var go in objects.ToArray())
                {
                    if (go.transform.parentField == null) DestroyTree(go);
                }
            }
            objects.Clear();
            components.Clear();
            _coroutines.Clear();
            _doomed.Clear();
            _scenes.Clear();
            _assets.Clear();
            _loads.Clear();
            _pendingScene = activeSceneIndex = -1;
            quitRequested = false;
            exceptions.Clear();
            EventSystem.current = null;
            Time.Reset();
            Input.Clear(true);
        }

        // What SceneManager.LoadScene(buildIndex) runs. Awake of what it creates waits until it
        // returns, then runs in creation order for the active objects.
        public static void RegisterScene(int buildIndex, Action build) => _scenes[buildIndex] = build;

        // What Resources.Load(name) returns. A GameObject becomes a prefab: never awake or found,
        // kept across scene loads, copied by Instantiate.
        public static void RegisterAsset(string name, Object asset)
        {
            if (asset is GameObject go)
            {
                go.transform.Attach(null);
                go.prefabRoot = true;
            }
            if (string.IsNullOrEmpty(asset.name)) asset.name = name;
            _assets[name] = asset;
        }

        // A detached prefab root; objects parented under it before their components are added are
        // prefab objects too.
        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefabRoot = true };

        // One frame of 1/60 s: pending scene load, Start, Update, coroutines, LateUpdate,
        // end-of-frame destroys; then the frame's input is cleared.
        public static void Frame()
        {
            if (_inFrame) throw new InvalidOperationException("Engine.Frame() was called inside a frame.");
            _inFrame = true;
            try
            {
                _frame++;
                // Each frame advances time by a fixed 1/60 s. In Unity, the step follows the real
                // time the last frame took.
                Time.Advance(1f / 60f);
                DestroyDoomed();
                if (_pendingScene >= 0) LoadScene();
                foreach (var c in components.ToArray())
                {
                    if (c.started || !IsRunning(c)) continue;
                    c.started = true;
                    Call(c, "Start", null);
                }
                RunMessage("Update");
                foreach (var co in _coroutines.ToArray())
                {
                    if (!co.done && co.stepFrame != _frame && IsReady(co)) Step(co);
                }
                RunMessage("LateUpdate");
                DestroyDoomed();
            }
            finally
            {
                Input.Clear(false);
                components.RemoveAll(c => c.destroyed);
                objects.RemoveAll(go => go.destroyed);
                _coroutines.RemoveAll(co => co.done);
                _inFrame = false;
            }
        }

        // Input.touches and touchCount for the next Frame() only.
        public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

        // Input.GetKeyDown(key) is true during the next Frame() only.
        public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

        public static void SetApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit() => Broadcast("OnApplicationQuit", null);

        private static void Broadcast(string message, object value)
        {
            foreach (var c in components.ToArray())
            {
                if (!c.destroyed && c.awoken && c.gameObject.activeInHierarchy) Call(c, message, value);
            }
        }

        private static bool IsRunning(Component c) => !c.destroyed && c.awoken && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy;

        private static void RunMessage(string name)
        {
            foreach (var c in components.ToArray())
            {
                if (c.started && IsRunning(c)) Call(c, name, null);
            }
        }

        // The most derived method of that name with at most one parameter, public or private.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (_messages.TryGetValue((type, name), out var method)) return method;
            for (var t = type; method == null && t != typeof(Component); t = t.BaseType)
            {
                method = t.GetMethods(Declared).FirstOrDefault(m => m.Name == name && !m.IsAbstract && !m.ContainsGenericParameters && m.GetParameters().Length <= 1);
            }
            return _messages[(type, name)] = method;
        }

        // Calls the message if the component has it; false when it has none.
        internal static bool Call(Component c, string name, object value)
        {
            var method = FindMessage(c.GetType(), name);
            if (method == null) return false;
            try
            {
                method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 1 ? new[] { value } : null, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
            return true;
        }

        private static void Report(Exception e)
        {
            exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void BeginDefer() => _deferred.Add(new List<Component>());

        // Awakes what was deferred, unless an outer scene build or Instantiate is still running.
        internal static void EndDefer()
        {
            var list = _deferred[_deferred.Count - 1];
            _deferred.RemoveAt(_deferred.Count - 1);
            if (_deferred.Count > 0)
            {
                _deferred[_deferred.Count - 1].AddRange(list);
                return;
            }
            foreach (var c in list)
            {
                c.awakeQueued = false;
                TryAwake(c);
            }
        }

        internal static void TryAwake(Component c)
        {
            if (c.awoken || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (_deferred.Count == 0)
            {
                c.awoken = true;
                Call(c, "Awake", null);
            }
            else if (!c.awakeQueued)
            {
                c.awakeQueued = true;
                _deferred[_deferred.Count - 1].Add(c);
            }
        }

        // After SetActive or SetParent: awakes what became active, stops the coroutines of what no
        // longer is.
        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                foreach (var c in Subtree(go).SelectMany(g => g.components).ToArray()) TryAwake(c);
            }
            else if (wasActive && !isActive)
            {
                _coroutines.ForEach(co => co.done |= !co.owner.gameObject.activeInHierarchy);
            }
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
            {
                list.InsertRange(i + 1, list[i].transform.children.Select(t => t.gameObject));
            }
            return list;
        }

        internal static void RemoveReference<T>(List<T> list, T item) where T : class
        {
            int index = list.FindIndex(x => ReferenceEquals(x, item));
            if (index >= 0) list.RemoveAt(index);
        }

        internal static Object FindObjectOfType(Type type) =>
            components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        private static bool IsReady(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
            {
                co.done = true;
                return false;
            }
            switch (co.wait)
            {
                case Coroutine other: return other.done;
                case AsyncOperation operation: return operation.isDone;
                case WaitForSeconds _: return Time.now + 1e-5 >= co.resumeAt;
                default: return true;
            }
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs as a nested coroutine.
        private static void Step(Coroutine co)
        {
            co.stepFrame = _frame;
            co.wait = null;
            bool more = false;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
            }
            if (!more || co.done)
            {
                co.done = true;
                return;
            }
            co.wait = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
            if (co.wait is WaitForSeconds wait) co.resumeAt = Time.now + wait.seconds;
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (obj == null) return;
            if (!now) _doomed.Add(obj);
            else if (obj is GameObject go) DestroyTree(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        private static void DestroyDoomed()
        {
            while (_doomed.Count > 0)
            {
                var doomed = _doomed.ToArray();
                _doomed.Clear();
                foreach (var obj in doomed) Destroy(obj, true);
            }
        }

        // OnDestroy for the object and its children (those that awoke), then all are gone.
        private static void DestroyTree(GameObject root)
        {
            if (root.destroyed || root.dying) return;
            var all = Subtree(root);
            all.ForEach(go => go.dying = true);
            foreach (var c in all.SelectMany(go => go.components).ToArray())
            {
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy", null);
            }
            root.transform.Attach(null);
            foreach (var go in all)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
        }

        private static void DestroyComponent(Component c)
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it with an
            // error in the log.
            if (c.destroyed || c is Transform) return;
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            RemoveReference(c.gameObject.components, c);
        }

        internal static void RequestScene(int buildIndex, AsyncOperation operation)
        {
            _pendingScene = buildIndex;
            if (operation != null) _loads.Add(operation);
        }

        // Destroys the scene's objects (not prefabs or DontDestroyOnLoad ones), then builds the
        // next.
        private static void LoadScene()
        {
            int index = _pendingScene;
            _pendingScene = -1;
            if (!_scenes.TryGetValue(index, out var build)) throw new InvalidOperationException("No scene is registered for build index " + index + ".");
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parentField == null && !go.prefabRoot && !go.keepOnLoad) DestroyTree(go);
            }
            activeSceneIndex = index;
            BeginDefer();
            try
            {
                build();
            }
            finally
            {
                EndDefer();
            }
            _loads.ForEach(operation => operation.isDone = true);
            _loads.Clear();
        }

        internal static Object LoadAsset(string name)
        {
            if (_assets.TryGetValue(name, out var asset)) return asset;
            foreach (var path in new[] { name, name + ".txt" }.Select(file => Path.Combine(resourcesFolder, file)))
            {
                // Besides registered assets, only text files on disk are found, and they come back
                // as TextAsset cached under the asked name. Unity loads any asset type from the
                // built Resources folders.
                if (File.Exists(path)) return _assets[name] = new TextAsset(File.ReadAllText(path)) { name = name };
            }
            return null;
        }

        // A GameObject (or a component's) is copied with its children, components and saved fields,
        // then awakes; any other object is copied field by field.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (ReferenceEquals(source, null))
            {
                // A non-GameObject original, such as a ScriptableObject, gets a memberwise copy
                // here, so its arrays, lists and other reference fields stay shared with the
                // original. Unity copies such an asset through serialization, which gives the
                // clone its own collections.
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            BeginDefer();
            try
            {
                var root = CloneTree(source, map, pairs).transform;
                root.name = source.name + "(Clone)";
                root.position = source.transform.position;
                root.eulerAngles = source.transform.eulerAngles;
                foreach (var (from, to) in pairs) CopyFields(from, to, o => o != null && map.TryGetValue(o, out var mapped) ? mapped : o);
                if (position.HasValue) root.position = position.Value;
                // Only the rotation's zDegrees is kept, as a turn about z with x and y set to
                // zero, whereas Unity's Instantiate applies the whole quaternion.
                if (rotation.HasValue) root.eulerAngles = new Vector3(0f, 0f, rotation.Value.zDegrees);
            }
            finally
            {
                EndDefer();
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { activeField = source.activeField, tag = source.tag };
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            source.transform.CopyLocalTo(go.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.Attach(go.transform);
            }
            return go;
        }

        // Copies what Unity saves (public or [SerializeField] fields, and the engine's own), moving
        // references into the copied hierarchy; arrays and lists are copied, the rest shared.
        private static void CopyFields(Component from, Component to, Func<Object, Object> remap)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(Declared))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)) || (t.Namespace ?? "").StartsWith("UnityEngine"))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), remap));
                    }
                }
            }
        }

        private static object CopyValue(object value, Func<Object, Object> remap)
        {
            switch (value)
            {
                case Object o:
                    return remap(o);
                case UnityEvent e:
                    return e.CopyFor(remap);
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), remap), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var copied = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copied.Add(CopyValue(item, remap));
                    return copied;
                // Other reference values, including instances of plain serializable classes, are
                // shared between original and clone here. Unity serializes them, so each clone
                // gets its own copy of such nested data.
                default:
                    return value;
            }
        }
    }
}
