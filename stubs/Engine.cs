// Stand-in for the Unity engine's player loop (not part of the game): scenes, messages, coroutines, Invoke, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Object> AllObjects = new List<Object>();
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        internal static readonly List<Object> DestroyQueue = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour Owner, MethodInfo Method, double Time)> Invokes = new List<(MonoBehaviour, MethodInfo, double)>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static string ActiveScene = "";
        internal static string PendingScene;
        internal static bool Loading;
        internal static int Frame;
        internal static double FixedTime;
        internal static bool InFixedUpdate;

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static GameObject Root(GameObject go)
        {
            var t = go.transform;
            while (t._parent != null) t = t._parent;
            return t.gameObject;
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject go)
        {
            yield return go;
            foreach (var child in go.transform._children.ToList())
                foreach (var g in Hierarchy(child.gameObject)) yield return g;
        }

        /// <summary>Objects of the loaded scene, in creation order; prefabs are kept out.</summary>
        internal static List<GameObject> SceneObjects() =>
            GameObjects.Where(g => !g._destroyed && !Root(g)._isPrefab).ToList();

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (_methods.TryGetValue((type, name), out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            _methods[(type, name)] = found;
            return found;
        }

        /// <summary>Sends a message as the engine does: an exception is logged and the loop goes on.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour) || c._destroyed) return;
            var method = FindMethod(c.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        /// <summary>Logged as the engine logs a script's exception: its type, message and first stack line.</summary>
        static void LogException(Exception e)
        {
            Debug.LogError($"{e.GetType().Name}: {e.Message}\n{e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
        }

        static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        /// <summary>Awake on first activation, then OnEnable while the object stays active.</summary>
        internal static void Wake(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                Send(c, "Awake");
            }
            if (c.gameObject.activeInHierarchy && Enabled(c) && !c._destroyed) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (Loading || Root(go)._isPrefab || !go.activeInHierarchy) return;
            foreach (var g in Hierarchy(go).ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (var c in g.Components.ToList())
                {
                    if (!g.activeInHierarchy) break;
                    Wake(c);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (Loading || Root(go)._isPrefab) return;
            foreach (var co in Coroutines.Where(co => co.Owner.gameObject == go)) co.Done = true;
            foreach (var c in go.Components.ToList())
                if (c._awoken && Enabled(c)) Send(c, "OnDisable");
        }

        internal static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                co.Done = true;
                return;
            }
            co.ResumeFrame = Frame + 1;
            co.ResumeTime = 0;
            co.Awaited = null;
            switch (co.Routine.Current)
            {
                case WaitForSeconds wait:
                    co.ResumeTime = Time.time + wait.Seconds;
                    break;
                case Coroutine other:
                    co.Awaited = other;
                    break;
                case IEnumerator nested:
                    co.Awaited = co.Owner.StartCoroutine(nested);
                    break;
            }
        }

        static bool Alive(MonoBehaviour owner) => !owner._destroyed && owner.gameObject.activeInHierarchy;

        internal static void Step()
        {
            Input.BeginFrame();
            Frame++;
            double now = Frame / 60.0;

            Time.deltaTime = 1f / 60f;
            foreach (var c in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components).ToList())
            {
                if (c._awoken && !c._started && Enabled(c) && !c._destroyed && c.gameObject.activeInHierarchy)
                {
                    c._started = true;
                    Send(c, "Start");
                }
            }

            while (FixedTime + Time.fixedDeltaTime <= now + 1e-6)
            {
                FixedTime += Time.fixedDeltaTime;
                InFixedUpdate = true;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachActive("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                InFixedUpdate = false;
            }

            Time.deltaTime = 1f / 60f;
            ForEachActive("Update");

            foreach (var co in Coroutines.ToList())
            {
                if (co.Done) continue;
                if (!Alive(co.Owner)) { co.Done = true; continue; }
                if (co.Awaited != null ? co.Awaited.Done : Frame >= co.ResumeFrame && Time.time >= co.ResumeTime - 1e-4)
                    Advance(co);
            }
            Coroutines.RemoveAll(c => c.Done);

            foreach (var call in Invokes.ToList())
            {
                if (Time.time < call.Time - 1e-4) continue;
                Invokes.Remove(call);
                if (call.Owner._destroyed) continue;
                try
                {
                    call.Method.Invoke(call.Owner, null);
                }
                catch (TargetInvocationException e)
                {
                    LogException(e.InnerException);
                }
            }

            EndOfFrame();
        }

        static void ForEachActive(string message)
        {
            foreach (var c in SceneObjects().SelectMany(g => g.Components).ToList())
            {
                if (c._started && Enabled(c) && !c._destroyed && c.gameObject.activeInHierarchy)
                    Send(c, message);
            }
        }

        internal static void EndOfFrame()
        {
            while (DestroyQueue.Count > 0)
            {
                var batch = DestroyQueue.ToList();
                DestroyQueue.Clear();
                foreach (var obj in batch) DestroyNow(obj, true);
            }
            if (PendingScene != null)
            {
                var name = PendingScene;
                PendingScene = null;
                Load(name);
            }
        }

        internal static void DestroyNow(Object obj, bool messages)
        {
            if (obj._destroyed) return;
            if (obj is GameObject go)
            {
                var all = Hierarchy(go).ToList();
                if (messages)
                {
                    foreach (var g in all.Where(g => g.activeInHierarchy)) Deactivate(g);
                    foreach (var c in all.SelectMany(g => g.Components).Where(c => c._awoken).ToList()) Send(c, "OnDestroy");
                    Physics2D.Forget(all.SelectMany(g => g.Components).OfType<Collider2D>().ToList());
                }
                go.transform.SetParent(null, false);
                foreach (var g in all)
                {
                    g._destroyed = true;
                    foreach (var c in g.Components) c._destroyed = true;
                }
                GameObjects.RemoveAll(g => g._destroyed);
            }
            else if (obj is Component c)
            {
                if (messages && c._awoken)
                {
                    if (c.gameObject.activeInHierarchy && Enabled(c)) Send(c, "OnDisable");
                    Send(c, "OnDestroy");
                }
                c._destroyed = true;
                c.gameObject.Components.Remove(c);
            }
            else
            {
                obj._destroyed = true;
            }
            AllObjects.Remove(obj);
        }

        /// <summary>A scene that was never registered is refused with the engine's error.</summary>
        internal static bool Known(string name)
        {
            if (Scenes.ContainsKey(name)) return true;
            Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        internal static void Load(string name)
        {
            if (!Known(name)) return;
            foreach (var go in SceneObjects().Where(g => g.transform._parent == null)) DestroyNow(go, true);
            foreach (var go in GameObjects.ToList()) DestroyNow(go, false);
            Coroutines.Clear();
            Invokes.Clear();
            Physics2D.Clear();
            ActiveScene = name;

            Loading = true;
            try
            {
                Scenes[name]();
            }
            finally
            {
                Loading = false;
            }
            foreach (var go in SceneObjects().Where(g => g.transform._parent == null)) Activate(go);
        }

        /// <summary>
        /// Copies the original's hierarchy with its components and serialized field values;
        /// references inside the hierarchy are pointed at the copies.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;

            bool wasLoading = Loading;
            Loading = true;
            GameObject clone;
            try
            {
                clone = CloneObject(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from) CopyFields(from, pair.Value, map);
            }
            finally
            {
                Loading = wasLoading;
            }
            clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            clone.layer = source.layer;
            clone._activeSelf = source._activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform._children)
                CloneObject(child.gameObject, map).transform.SetParent(clone.transform, false);
            return clone;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            // Engine types keep all their state; game scripts keep public and [SerializeField] fields, as the engine serializes them.
            return f.DeclaringType.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Serialized(f)) f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Events.UnityEventBase _:
                    // Listeners added at run time are not serialized, so a copy starts with none.
                    return Activator.CreateInstance(value.GetType());
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CloneValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum) return value;
            if (type.IsDefined(typeof(SerializableAttribute)))
            {
                var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }

    /// <summary>What the host program drives: scenes, prefabs, frames and a clean restart.</summary>
    public static class Host
    {
        public static void RegisterScene(string name, Action build) => Engine.Scenes[name] = build;

        /// <summary>Loads a scene at once, as the engine loads the first scene at start.</summary>
        public static void LoadScene(string name) => Engine.Load(name);

        public static string ActiveScene => Engine.ActiveScene;

        /// <summary>An object kept out of the scene, to be instantiated: it gets no messages and is not found.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            var go = new GameObject(name, components) { _isPrefab = true };
            return go;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Step();
        }

        public static IReadOnlyList<GameObject> Objects => Engine.SceneObjects();

        /// <summary>Ends the running scene and clears time, input and devices, as a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.GameObjects.ToList()) Engine.DestroyNow(go, false);
            Engine.DestroyQueue.Clear();
            Engine.Coroutines.Clear();
            Engine.Invokes.Clear();
            Engine.PendingScene = null;
            Engine.ActiveScene = "";
            Engine.Frame = 0;
            Engine.FixedTime = 0;
            Physics2D.Clear();
            Input.Reset();
            InputSystem.InputSystem.Reset();
            Random.Reset();
        }
    }
}
