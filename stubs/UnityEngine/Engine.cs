// Stand-in for the Unity engine, not Unity's code: the engine's own part (scenes, the frame loop, messages,
// Invoke and coroutines, prefabs), driven by the host. Only what the game's scripts and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> routines = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static string activeScene, pendingScene;
        internal static bool building;
        static bool pendingTap;

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects; }
        }

        public static void AddScene(string name, Action build)
        {
            sceneNames.Add(name);
            builders[name] = build;
        }

        // Marks a hierarchy made by the host as a template: out of the scene, no messages.
        public static void Prefab(GameObject template)
        {
            template.template = true;
            objects.Remove(template);
            foreach (Transform child in template.transform.children)
            {
                Prefab(child.gameObject);
            }
        }

        public static void Tap()
        {
            pendingTap = true;
        }

        // A fresh world: OnApplicationQuit to every script, every object destroyed, time back to the start.
        public static void Reset()
        {
            foreach (Component c in objects.SelectMany(o => o.components).ToList())
            {
                if (c.awoken) Send(c, "OnApplicationQuit");
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) Kill(go);
            objects.Clear(); doomed.Clear(); timers.Clear(); routines.Clear();
            sceneNames.Clear(); builders.Clear(); Physics2D.contacts.Clear();
            activeScene = pendingScene = null;
            pendingTap = Input.tap = QuitRequested = false;
            Time.timeScale = 1;
            Time.now = 0;
        }

        public static void Frame()
        {
            // Unlike Unity, whose frame time varies and which may run FixedUpdate several times or
            // not at all in a frame, every frame here advances time by exactly 0.02 seconds times
            // timeScale. It runs FixedUpdate and the physics step once, skipping them only at
            // timeScale 0.
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.now += Time.deltaTime;
            Input.tap = pendingTap;
            pendingTap = false;
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started) { b.started = true; Send(b, "Start"); }
            }
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour b in Live()) if (b.started) Send(b, "FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }
            foreach (MonoBehaviour b in Live()) if (b.started) Send(b, "Update");
            foreach (var r in routines.ToList())
            {
                // A coroutine moves one step per frame whatever it yielded, so a yielded
                // WaitForSeconds gives no delay here as it does in Unity. It also keeps running
                // while its object is inactive, where Unity stops it; a destroyed owner ends it.
                if (routines.Contains(r) && (r.Key.destroyed || !r.Value.MoveNext())) routines.Remove(r);
            }
            foreach (Timer t in timers.ToList())
            {
                if (!timers.Contains(t) || t.due > Time.now + 1e-4) continue;
                if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
                if (t.owner.destroyed) timers.Remove(t); else Send(t.owner, t.method);
            }
            Input.tap = false;
            while (doomed.Count > 0)
            {
                GameObject go = doomed[0];
                doomed.RemoveAt(0);
                Kill(go);
            }
            if (pendingScene != null) Load();
        }

        // The components of type T on active objects.
        internal static List<T> Live<T>()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();
        }

        static List<MonoBehaviour> Live()
        {
            return Live<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();
        }

        static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) Kill(go);
            Physics2D.contacts.Clear();
            activeScene = name;
            int before = objects.Count;
            building = true;
            try { builders[name](); }
            finally { building = false; }
            foreach (GameObject go in objects.Skip(before).Where(o => o.transform.parent == null).ToList())
            {
                if (go.activeInHierarchy) Wake(go);
            }
        }

        internal static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) doomed.Add(go);
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) Kill(child.gameObject);
            bool live = go.activeInHierarchy;
            foreach (Component c in go.components)
            {
                if (live && c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            go.transform.parent?.children.Remove(go.transform);
        }

        // Awake (once) and OnEnable for an object that has become active, then its active children.
        internal static void Wake(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Enable(c);
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Wake(child.gameObject);
            }
        }

        internal static void Enable(Component c)
        {
            if (building || c.gameObject.template || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Sleep(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c.awoken && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Sleep(child.gameObject);
            }
        }

        // Calls a script's message by name, private too; an exception is printed and the game goes on.
        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = c is MonoBehaviour ? Method(c, message) : null;
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.WriteLine("[exception] " + e.InnerException); }
        }

        internal static MethodInfo Method(Component c, string name)
        {
            string key = c.GetType().FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                methods[key] = m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            return m;
        }

        // Instantiate: copies the template's hierarchy into the scene, references to its own parts pointed at the copies.
        internal static Object Clone(Object original, Transform parent, Vector3? position)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                // Every instance field of each copied script is copied, private and unserialized
                // ones too, with references into the template pointed at the copies; Unity's
                // Instantiate carries over only serialized fields.
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (copy.activeInHierarchy) Wake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelf = source.activeSelf;
            go.transform.position = source.transform.position;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var twin = (Component)Activator.CreateInstance(c.GetType(), true);
                twin.gameObject = go;
                twin.name = go.name;
                go.components.Add(twin);
                map[c] = twin;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object source, object copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(copy, Remap(f.GetValue(source), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object twin;
            if (value is Object o) return map.TryGetValue(o, out twin) ? twin : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is UnityEvent e)
            {
                var copy = new UnityEvent();
                foreach (UnityAction call in e.calls)
                {
                    copy.calls.Add(call.Target is Object target && map.TryGetValue(target, out twin)
                        ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), twin, call.Method) : call);
                }
                return copy;
            }
            return value;
        }
    }

    internal class Timer
    {
        public MonoBehaviour owner;
        public string method;
        public double due;
        public float rate;
    }
}
