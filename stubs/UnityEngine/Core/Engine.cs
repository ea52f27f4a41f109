// The player loop of the engine stand-in, driven by the host or a test, and the small host-side
// helpers: build a scene, register scene builders and prefabs, run frames, set serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Simulated seconds a frame, before Time.timeScale.
        public static float FrameTime = 1f / 60f;
        // Print each log line to the console as well (the host does).
        public static bool Echo;
        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested { get; internal set; }

        internal static int prefabDepth;
        static int buildDepth;
        static List<GameObject> buildCreated = new List<GameObject>();

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<(Action act, int frame)> asyncs = new List<(Action, int)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static string pendingScene;
        static AsyncOperation pendingSceneOp;
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        #region Host helpers

        // Runs a scene builder: objects made inside get Awake and OnEnable only once it returns,
        // after their fields are set, as a loaded scene does.
        public static void Build(Action build)
        {
            if (buildDepth > 0)
            {
                build();
                return;
            }
            buildDepth++;
            var created = buildCreated = new List<GameObject>();
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
                buildCreated = new List<GameObject>();
            }
            ActivateNew(created);
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Switches to the scene at once (the host's first load).
        public static void LoadScene(string name) => SwitchScene(name);

        // A prefab is built outside the scene and gets no messages; Resources.Load<GameObject>(path)
        // answers it.
        public static GameObject Prefab(string path, Action<GameObject> build = null)
        {
            prefabDepth++;
            try
            {
                var root = new GameObject(Resources.LastSegment(path));
                build?.Invoke(root);
                prefabs[path] = root;
                return root;
            }
            finally
            {
                prefabDepth--;
            }
        }

        public static GameObject GetPrefab(string path) => prefabs.TryGetValue(path, out var p) ? p : null;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameTime / 2f;
            while (Time.unscaledTime < end && !QuitRequested) Frame();
        }

        // Runs frames until the condition holds; false if it did not within maxFrames.
        public static bool RunUntil(Func<bool> condition, int maxFrames = 36000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                Frame();
            }
            return condition();
        }

        // Sets a field by name on an object or one of its base classes, as a scene or the
        // inspector would; values convert through implicit operators (int to ObscuredInt...).
        public static void SetField(object target, string field, object value)
        {
            FieldInfo f = FindField(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, Convert(value, f.FieldType));
        }

        public static object GetField(object target, string field)
        {
            FieldInfo f = FindField(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            return f.GetValue(target);
        }

        public static T GetField<T>(object target, string field) => (T)GetField(target, field);

        // Fills each empty serialized reference to an engine object (texts, images, audio sources,
        // panels...) with a blank one, as a scene would have set it. Game scripts and data assets
        // are left for the caller to set.
        public static void FillReferences(Component component)
        {
            foreach (var f in Cloner.SerializedFields(component.GetType()))
            {
                Type t = f.FieldType;
                if (t == typeof(AnimationCurve) && (f.GetValue(component) as AnimationCurve)?.keys.Length is null or 0)
                {
                    f.SetValue(component, AnimationCurve.Linear(0f, 0f, 1f, 1f));
                    continue;
                }
                if (!typeof(Object).IsAssignableFrom(t) || t.Assembly != typeof(Object).Assembly) continue;
                if (f.GetValue(component) is Object o && o != null) continue;
                f.SetValue(component, Blank(t, f.Name, component.transform));
            }
        }

        internal static Object Blank(Type t, string name, Transform parent)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = new GameObject(name);
                go.transform.SetParent(parent, false);
                if (t == typeof(GameObject)) return go;
                return t == typeof(Transform) ? go.transform : go.AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) return null;
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        // Focus lost or regained, as when the player switches windows.
        public static void SetFocus(bool focused)
        {
            Application.isFocused = focused;
            foreach (var b in Live()) Call(b, "OnApplicationFocus", new object[] { focused });
        }

        // Ends the session: every object goes (with its messages), time and the registries start
        // over, and the static methods marked RuntimeInitializeOnLoadMethod run, as at a new play.
        public static void Reset()
        {
            foreach (var go in objects.ToList())
            {
                if (go.transform.parentField == null) DestroyNow(go);
            }
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            asyncs.Clear();
            // Hold timers of the old actions.
            FrameStarted = null;
            scenes.Clear();
            prefabs.Clear();
            pendingScene = null;
            pendingSceneOp = null;
            buildCreated = new List<GameObject>();
            Time.frameCount = 0;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            QuitRequested = false;
            Application.isFocused = true;
            SceneManagement.SceneManager.activeSceneName = "";
            Log.Clear();
            Exceptions.Clear();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!asm.GetReferencedAssemblies().Any(a => a.Name == typeof(Object).Assembly.GetName().Name)) continue;
                foreach (var type in asm.GetTypes())
                {
                    foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && m.GetParameters().Length == 0)
                        {
                            m.Invoke(null, null);
                        }
                    }
                }
            }
            ResetHooks?.Invoke();
        }

        // Other parts of the stand-in (prefs, input, resources...) drop their state here.
        internal static event Action ResetHooks;

        // Raised at the start of each frame, where Unity updates input.
        internal static event Action FrameStarted;

        // True while a frame runs; input made outside a frame belongs to the next one.
        internal static bool InFrame { get; private set; }

        #endregion

        #region Player loop

        static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            InFrame = true;
            try
            {
                FrameStarted?.Invoke();
                RunFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        static void RunFrame()
        {
            RunStarts();
            Physics.SimulateFrame();
            foreach (var b in Live()) Call(b, "Update");
            ResumeCoroutines(false);
            RunInvokes();
            RunAsyncs();
            foreach (var b in Live()) Call(b, "LateUpdate");
            // Sent once a frame here; Unity sends OnGUI once for each GUI event, so at least a
            // layout pass and a repaint pass each frame.
            foreach (var b in Live()) Call(b, "OnGUI");
            ResumeCoroutines(true);
            RunDestroys();
            RunSceneLoad();
            if (QuitRequested)
            {
                // Only OnApplicationQuit is sent here, and the objects stay; Unity goes on to
                // disable and destroy them with OnDisable and OnDestroy, which here come only from
                // Engine.Reset.
                foreach (var b in Live()) Call(b, "OnApplicationQuit");
            }
        }

        // Behaviours that get per-frame messages now, in creation order.
        static List<Behaviour> Live()
        {
            var list = new List<Behaviour>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (c is Behaviour b && !b.destroyed && b.enabled && b.awoken && b.started) list.Add(b);
                }
            }
            return list;
        }

        static void RunStarts()
        {
            foreach (var go in objects.ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    if (!(c is Behaviour b) || b.started || !b.awoken || !b.enabled || b.destroyed) continue;
                    if (go.destroyed || !go.activeInHierarchy) continue;
                    b.started = true;
                    object r = Call(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.due > Time.time || inv.frame >= Time.frameCount) continue;
                invokes.Remove(inv);
                if (inv.owner == null) continue;
                Call(inv.owner, inv.method);
            }
        }

        static void RunAsyncs()
        {
            foreach (var a in asyncs.ToList())
            {
                if (a.frame >= Time.frameCount) continue;
                asyncs.Remove(a);
                a.act();
            }
        }

        static void RunDestroys()
        {
            while (true)
            {
                var due = destroyQueue.Where(d => d.due <= Time.time).ToList();
                if (due.Count == 0) break;
                foreach (var d in due)
                {
                    destroyQueue.Remove(d);
                    DestroyNow(d.obj);
                }
            }
        }

        static void RunSceneLoad()
        {
            if (pendingScene == null) return;
            AsyncOperation op = pendingSceneOp;
            if (op != null)
            {
                if (op.progress < 0.9f)
                {
                    // Progress here climbs by a fixed 0.45 a pass (0, 0.45, 0.9), and the switch
                    // comes on the next pass once activation is allowed, whatever the scene; in
                    // Unity progress follows the real loading.
                    op.progress = Mathf.Min(0.9f, op.progress + 0.45f);
                    return;
                }
                if (!op.allowSceneActivation) return;
            }
            string name = pendingScene;
            pendingScene = null;
            pendingSceneOp = null;
            SwitchScene(name);
            op?.Finish();
        }

        static void SwitchScene(string name)
        {
            foreach (var go in objects.ToList())
            {
                if (go.transform.parentField == null && !go.dontDestroyOnLoad) DestroyNow(go);
            }
            SceneManagement.SceneManager.activeSceneName = name;
            // An unknown scene name empties the scene here, with a warning; Unity logs an error
            // and keeps the current scene.
            if (scenes.TryGetValue(name, out var build)) Build(build);
            else Write("Warning", $"Scene '{name}' has no builder registered; it is empty.");
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingSceneOp = op;
        }

        #endregion

        #region Objects and messages

        internal static void Register(GameObject go)
        {
            if (go.isPrefab) return;
            objects.Add(go);
            if (buildDepth > 0) buildCreated.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObjectField;
            if (!(c is Behaviour b) || go.isPrefab || buildDepth > 0 || !go.activeInHierarchy) return;
            Awaken(b);
        }

        static void Awaken(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enableSent && !b.destroyed && b.gameObjectField.activeInHierarchy)
            {
                b.enableSent = true;
                Call(b, "OnEnable");
            }
        }

        static void SendDisable(Behaviour b)
        {
            if (!b.enableSent) return;
            b.enableSent = false;
            Call(b, "OnDisable");
        }

        // Awake and OnEnable for objects made by a scene builder or Instantiate.
        internal static void ActivateNew(List<GameObject> created)
        {
            if (buildDepth > 0) return;
            foreach (var go in created)
            {
                if (go.isPrefab) continue;
                foreach (var c in go.components.ToList())
                {
                    if (c is Behaviour b && !b.destroyed && !go.destroyed && go.activeInHierarchy) Awaken(b);
                }
            }
        }

        internal static void Activate(GameObject root)
        {
            if (!root.isPrefab) ActivateNew(GameObject.Hierarchy(root, false).ToList());
        }

        internal static void Deactivate(GameObject root)
        {
            if (root.isPrefab || buildDepth > 0) return;
            foreach (var go in GameObject.Hierarchy(root, false).ToList())
            {
                foreach (var c in go.components.ToList())
                {
                    if (!(c is Behaviour b)) continue;
                    SendDisable(b);
                    if (b is MonoBehaviour mb) StopAllCoroutines(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            GameObject go = b.gameObjectField;
            if (go == null || go.isPrefab || buildDepth > 0 || !b.awoken || !go.activeInHierarchy) return;
            if (b.enabled) Awaken(b);
            else SendDisable(b);
        }

        internal static List<T> FindAll<T>(bool includeInactive) where T : Object
        {
            var found = new List<T>();
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T g)
                {
                    found.Add(g);
                    continue;
                }
                foreach (var c in go.components)
                {
                    if (!c.destroyed && c is T t) found.Add(t);
                }
            }
            return found;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            // A prefab, or a component on one, is destroyed at once here; Unity refuses to destroy
            // assets and logs an error.
            if (obj is GameObject go && go.isPrefab || obj is Component c && c.gameObjectField != null && c.gameObjectField.isPrefab)
            {
                DestroyNow(obj);
                return;
            }
            if (obj is GameObject || obj is Component) destroyQueue.Add((obj, Time.time + delay));
            else obj.destroyed = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = GameObject.Hierarchy(go, true).ToList();
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToList())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    }
                }
                foreach (var g in all)
                {
                    foreach (var c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                    CancelAll(g);
                }
                go.transform.parentField?.children.Remove(go.transform);
                go.transform.parentField = null;
            }
            else if (obj is Component comp)
            {
                // Destroying a Transform is ignored silently; Unity refuses too, but logs an error
                // telling the caller to destroy the game object.
                if (comp is Transform) return;
                if (comp is Behaviour b)
                {
                    SendDisable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                    if (b is MonoBehaviour mb)
                    {
                        StopAllCoroutines(mb);
                        CancelInvoke(mb, null);
                    }
                }
                comp.destroyed = true;
                comp.gameObjectField?.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void CancelAll(GameObject g)
        {
            foreach (var co in coroutines.Where(co => ReferenceEquals(co.owner.gameObjectField, g)).ToList()) Finish(co, false);
            invokes.RemoveAll(i => ReferenceEquals(i.owner.gameObjectField, g));
        }

        // Calls a message by name (any access, most-derived declaration); exceptions are logged and
        // the loop goes on, as in Unity.
        internal static object Call(Behaviour b, string method, object[] args = null)
        {
            MethodInfo m = FindMethod(b.GetType(), method, args?.Length ?? 0);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Write("Exception", e.InnerException);
                return null;
            }
        }

        internal static void Send(Behaviour b, string method, object value)
        {
            if (value != null && FindMethod(b.GetType(), method, 1) != null) Call(b, method, new[] { value });
            else Call(b, method);
        }

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (methodCache.TryGetValue(key, out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition);
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        static FieldInfo FindField(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags);
                if (f != null) return f;
            }
            return null;
        }

        static object Convert(object value, Type target)
        {
            if (value == null || target.IsInstanceOfType(value)) return value;
            foreach (var m in target.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name == "op_Implicit" && m.ReturnType == target && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                {
                    return m.Invoke(null, new[] { value });
                }
            }
            if (target.IsEnum) return Enum.ToObject(target, value);
            return System.Convert.ChangeType(value, target);
        }

        internal static void Write(string kind, object message)
        {
            string line = kind == "Log" ? $"{message}" : $"[{kind}] {message}";
            Log.Add(line);
            if (message is Exception e) Exceptions.Add(e);
            if (Echo) Console.WriteLine(line);
        }

        #endregion

        #region Coroutines, Invoke, async operations

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.owner == null)
                {
                    Finish(co, false);
                    return;
                }
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Write("Exception", e);
                    Finish(co, true);
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    Finish(co, true);
                    return;
                }
                co.yieldFrame = Time.frameCount;
                switch (co.routine.Current)
                {
                    case WaitForSeconds w:
                        co.kind = Coroutine.Kind.Seconds;
                        co.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.kind = Coroutine.Kind.EndOfFrame;
                        return;
                    case IEnumerator nested:
                        var child = new Coroutine { routine = nested, owner = co.owner };
                        coroutines.Add(child);
                        co.kind = Coroutine.Kind.Child;
                        co.waitingOn = child;
                        Advance(child);
                        return;
                    // Any other value, including a Coroutine or an AsyncOperation, resumes on the
                    // next frame here; Unity waits for that coroutine or operation to finish.
                    default:
                        co.kind = Coroutine.Kind.NextFrame;
                        return;
                }
            }
        }

        static void Finish(Coroutine co, bool resumeWaiters)
        {
            co.done = true;
            coroutines.Remove(co);
            if (!resumeWaiters) return;
            foreach (var w in coroutines.Where(w => !w.done && w.kind == Coroutine.Kind.Child && w.waitingOn == co).ToList())
            {
                w.waitingOn = null;
                w.kind = Coroutine.Kind.NextFrame;
                Advance(w);
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) continue;
                bool resume;
                switch (co.kind)
                {
                    case Coroutine.Kind.EndOfFrame:
                        resume = endOfFrame;
                        break;
                    case Coroutine.Kind.NextFrame:
                        resume = !endOfFrame && co.yieldFrame < Time.frameCount;
                        break;
                    case Coroutine.Kind.Seconds:
                        resume = !endOfFrame && co.yieldFrame < Time.frameCount && Time.time >= co.resumeTime;
                        break;
                    default:
                        resume = false;
                        break;
                }
                if (resume) Advance(co);
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            for (Coroutine c = co; c != null && !c.done; c = c.waitingOn) Finish(c, false);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Finish(co, false);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
            => invokes.Add((owner, method, Time.time + time, Time.frameCount));

        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));

        // Runs the completion on the next frame.
        internal static void AddAsync(Action complete) => asyncs.Add((complete, Time.frameCount));

        #endregion
    }
}
