// Stand-in for the Unity engine's player loop, scene loading and Instantiate. The host (the start or
// a test) advances time with Host.Run; each frame sends Start, FixedUpdate and Update by name,
// resumes coroutines, advances tweens and destroys what was destroyed during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;

        static List<GameObject> s_objects = new List<GameObject>();
        static List<Object> s_toDestroy = new List<Object>();
        static List<Coroutine> s_routines = new List<Coroutine>();
        static List<Action> s_posted = new List<Action>();
        static Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static bool s_building, s_asset;

        /// <summary>Advances the game by the given seconds, one frame of FrameTime at a time.</summary>
        public static void Run(float seconds)
        {
            for (int i = Mathf.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0; i--) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Each frame here lasts exactly FrameTime and FixedUpdate runs once per frame, whereas
            // Unity's deltaTime follows the real frame time and Unity runs FixedUpdate on its own
            // fixed step, zero or more times per frame.
            Time.deltaTime = FrameTime;
            Time.m_time += FrameTime;
            foreach (var c in Live()) if (!c.m_started && c.isActiveAndEnabled) { c.m_started = true; Send(c, "Start"); }
            foreach (var c in Live()) if (c.m_started && c.isActiveAndEnabled) Send(c, "FixedUpdate");
            foreach (var c in Live()) if (c.m_started && c.isActiveAndEnabled) Send(c, "Update");
            StepCoroutines();
            foreach (var answer in s_posted.ToArray()) { s_posted.Remove(answer); answer(); }
            DG.Tweening.DOTween.Step(FrameTime);
            while (s_toDestroy.Count > 0)
            {
                Object o = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        /// <summary>For the stand-ins of outside services: an answer that arrives in the next frame.</summary>
        internal static void Post(Action answer) => s_posted.Add(answer);

        /// <summary>Sends a message to every live behaviour, as the engine does for application events.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var c in Live()) if (c.isActiveAndEnabled) Send(c, message, args);
        }

        static List<MonoBehaviour> Live() =>
            s_objects.Where(go => go.activeInHierarchy).SelectMany(go => go.m_components.OfType<MonoBehaviour>()).Where(c => c.m_awoken).ToList();

        internal static void Send(Component c, string message, params object[] args)
        {
            if (!s_messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                Type[] types = args.Select(a => a.GetType()).ToArray();
                for (Type t = c.GetType(); method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                s_messages[(c.GetType(), message)] = method;
            }
            // An exception thrown by a message leaves Frame here and skips the rest of that frame,
            // unlike Unity, which logs it and goes on calling the other scripts.
            try { method?.Invoke(c, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Register(GameObject go)
        {
            if (s_asset) go.m_asset = true;
            else s_objects.Add(go);
        }

        internal static GameObject Find(string name) =>
            s_objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        internal static T FindComponent<T>() where T : Component =>
            s_objects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

        internal static void Awake(GameObject go)
        {
            if (s_building || go.m_asset || !go.activeInHierarchy) return;
            foreach (var c in go.m_components.ToArray()) AwakeComponent(c);
            foreach (Transform child in go.transform) Awake(child.gameObject);
        }

        /// <summary>Awake once, then OnEnable each time the object becomes active.</summary>
        internal static void AwakeComponent(Component c)
        {
            if (s_building || c.m_enabled || c.gameObject.m_asset || !c.gameObject.activeInHierarchy || !(c is MonoBehaviour)) return;
            bool first = !c.m_awoken;
            c.m_awoken = c.m_enabled = true;
            if (first) Send(c, "Awake");
            // OnEnable is sent here even when the behaviour's enabled field is false, whereas
            // Unity sends OnEnable only to enabled behaviours.
            Send(c, "OnEnable");
        }

        internal static void Disable(GameObject go)
        {
            // Deactivating sends no OnDisable here, unlike Unity, which sends OnDisable to each
            // behaviour that stops being active.
            foreach (var c in go.m_components) c.m_enabled = false;
            foreach (Transform child in go.transform) Disable(child.gameObject);
        }

        // ---------- scenes and prefabs ----------

        internal static void LoadScene(string name)
        {
            foreach (var go in s_objects.ToArray())
                if (go.transform.m_parent == null && !go.m_keep) DestroyNow(go);
            // The old roots are removed and the new layout is built and awoken within this call,
            // whereas Unity's non-async scene load finishes in the next frame.
            Build(name, false);
            foreach (var go in s_objects.ToArray()) if (go.transform.m_parent == null) Awake(go);
        }

        /// <summary>A prefab: the layout registered under path, built once and never awoken.</summary>
        internal static GameObject Prefab(string path)
        {
            if (!s_prefabs.TryGetValue(path, out GameObject prefab)) s_prefabs[path] = prefab = Build(path, true);
            return prefab;
        }

        static GameObject Build(string name, bool asset)
        {
            Func<GameObject> layout = Layouts.Get(name);
            if (layout == null) return null;
            s_building = true;
            s_asset = asset;
            try { return layout(); }
            finally { s_building = s_asset = false; }
        }

        // ---------- Instantiate: the tree is copied and its inner references remapped ----------

        internal static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, pair.Value, c.GetType(), map);
            Awake(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true) { m_active = source.m_active };
            map[source] = go;
            foreach (var c in source.m_components)
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(n);
                map[c] = n;
            }
            go.transform.m_parent = parent;
            parent?.m_children.Add(go.transform);
            foreach (var child in source.transform.m_children) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // Only what the engine serializes is copied: public or [SerializeField] fields of
        // serializable types. The rest keeps the value the new object was constructed with.
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CopyValue(f.GetValue(from), map, out object v))
                        f.SetValue(to, v);
        }

        static bool CopyValue(object value, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            Type type = value?.GetType();
            if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) copy = mapped;
                return true;
            }
            if (value is Array array)
            {
                var a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) if (CopyValue(array.GetValue(i), map, out object e)) a.SetValue(e, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyValue(item, map, out object e) ? e : null);
                copy = list;
                return true;
            }
            if (!type.IsSerializable || type.Assembly != typeof(Host).Assembly || value is Delegate) return false;
            copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map);
            return true;
        }

        // ---------- destruction ----------

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !s_toDestroy.Contains(obj)) s_toDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_components.ToArray()) DestroyNow(c);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Only OnDestroy is sent here, while Unity first sends OnDisable to a behaviour
                // that was enabled.
                if (c.m_awoken && c is MonoBehaviour) Send(c, "OnDestroy");
                c.m_destroyed = true;
                if (!(c is Transform)) c.gameObject.m_components.Remove(c);
            }
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_routine = routine, m_owner = owner };
            s_routines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.m_waitFor = null;
            c.m_frame = Time.frameCount;
            c.m_wakeAt = Time.time;
            if (!c.m_routine.MoveNext())
            {
                c.m_done = true;
                return;
            }
            switch (c.m_routine.Current)
            {
                case WaitForSeconds wait: c.m_wakeAt += wait.m_seconds; break;
                case Coroutine inner: c.m_waitFor = inner; break;
            }
        }

        static void StepCoroutines()
        {
            foreach (var c in s_routines.ToArray())
            {
                if (c.m_done) continue;
                if (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy) c.m_done = true;
                else if ((c.m_waitFor == null || c.m_waitFor.m_done) && Time.frameCount > c.m_frame && Time.time >= c.m_wakeAt - 1e-4f) Resume(c);
            }
            s_routines.RemoveAll(c => c.m_done);
        }
    }
}
