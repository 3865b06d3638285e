// Stand-in of the Unity engine: the frame loop that a host program drives in place of the engine's player.
// Each Step is one frame: Start, trigger stays, Update, coroutines, animation and sound clocks,
// end of frame, then deferred destroys and a requested scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// All engine state lives in static lists: root objects, coroutines, the destroy queue, trigger
    /// contacts and a cache of message methods found by reflection. Step reads and changes that
    /// state one frame at a time. LoadScene and Reset clear it through the same destroy path.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>The scenes a host can load, each built in code by its action.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        /// <summary>While true, new GameObjects are assets (prefabs): outside the scene and sent no messages.</summary>
        public static bool buildingAssets;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static int frame;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Collider2D a, Collider2D b)> contacts = new List<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static bool inEndOfFrame;

        public static string loadedScene { get; private set; }

        /// <summary>Runs one frame; what the host does in it (a click, a contact) runs before the Update pass, as the physics and event system do.</summary>
        public static void Step(Action inFrame = null)
        {
            frame++;
            Input.NextFrame();
            for (var pending = Behaviours(b => !b.started); pending.Count > 0; pending = Behaviours(b => !b.started))
            {
                foreach (var b in pending)
                {
                    if (b.started || !b || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                    b.started = true;
                    var start = FindMethod(b.GetType(), "Start", 0);
                    if (start == null) continue;
                    object result = Invoke(start, b, null);
                    if (result is IEnumerator routine) StartCoroutine(b, routine);
                }
            }
            RaiseStays();
            try { inFrame?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            // Update is the only per-frame message sent to scripts; FixedUpdate and LateUpdate,
            // which Unity also calls, never reach them here.
            foreach (var b in Behaviours(b => b.started))
                if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && ((co.wait == Coroutine.Wait.Frame && frame >= co.resumeFrame) || (co.wait == Coroutine.Wait.Seconds && Time.time >= co.resumeTime)))
                    Advance(co);
            Animator.Advance(Time.deltaTime);
            AudioSource.Advance(Time.deltaTime);
            inEndOfFrame = true;
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.wait == Coroutine.Wait.EndOfFrame && frame >= co.resumeFrame) Advance(co);
            inEndOfFrame = false;
            coroutines.RemoveAll(co => co.done);
            ProcessDestroys();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Replaces the scene at once: every object not kept by DontDestroyOnLoad goes, then the scene's builder runs.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene named " + name);
            foreach (var root in roots.ToArray()) if (!root.keepOnLoad) DestroyNow(root);
            ProcessDestroys();
            loadedScene = name;
            build();
        }

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Empties the world: every object goes, kept or not; the clock, input, contacts and window start again.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            ProcessDestroys();
            roots.Clear();
            coroutines.Clear();
            contacts.Clear();
            pendingScene = null;
            loadedScene = null;
            frame = 0;
            Input.Clear();
            Screen.SetResolution(1920, 1080, false);
        }

        /// <summary>Active scene objects in hierarchy order, those kept across loads first.</summary>
        internal static IEnumerable<GameObject> SceneObjects(bool activeOnly)
        {
            foreach (var root in roots.Where(r => r.keepOnLoad).Concat(roots.Where(r => !r.keepOnLoad)).ToArray())
                foreach (var go in Walk(root, activeOnly)) yield return go;
        }

        static IEnumerable<GameObject> Walk(GameObject go, bool activeOnly)
        {
            if (go.destroyed || (activeOnly && !go.activeSelf)) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var found in Walk(child.gameObject, activeOnly)) yield return found;
        }

        static List<MonoBehaviour> Behaviours(Func<MonoBehaviour, bool> filter)
            => SceneObjects(true).SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => b.enabled && filter(b)).ToList();

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(Component); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methods[key] = found;
        }

        internal static object Invoke(MethodInfo method, object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        /// <summary>Calls a message method by name on one component, if it has one.</summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            var method = FindMethod(c.GetType(), message, arg == null ? 0 : 1);
            if (method != null) Invoke(method, c, arg == null ? null : new[] { arg });
        }

        /// <summary>Calls a message method on every MonoBehaviour of an active object, as SendMessage and animation events do.</summary>
        internal static void SendToObject(GameObject go, string message, object arg = null)
        {
            if (!go || !go.activeInHierarchy || !go.InScene) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) if (b) Send(b, message, arg);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was || !go.InScene) return;
            foreach (var obj in Walk(go, true))
                foreach (var b in obj.components.OfType<Behaviour>().ToArray())
                    if (b.enabled)
                    {
                        if (!now) coroutines.RemoveAll(co => co.owner == b);
                        Send(b, now ? "OnEnable" : "OnDisable");
                    }
        }

        // ---------- destroy ----------

        internal static void QueueDestroy(Object obj)
        {
            if (obj && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                // Any other object, such as a single component, is only flagged as destroyed here.
                // It stays in its object's component list and gets neither OnDisable nor
                // OnDestroy, which Unity sends when a component is destroyed.
                if (obj is GameObject go) DestroyNow(go);
                else obj.destroyed = true;
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var all = Walk(go, false).ToList();
            bool inScene = go.InScene;
            if (inScene && go.activeInHierarchy)
                foreach (var obj in all)
                    if (obj.activeInHierarchy)
                        foreach (var b in obj.components.OfType<Behaviour>().ToArray()) if (b.enabled) Send(b, "OnDisable");
            // OnDestroy reaches every script in the tree, also on objects that were never active;
            // Unity sends it only to objects that have been active.
            if (inScene)
                foreach (var obj in all)
                    foreach (var b in obj.components.OfType<MonoBehaviour>().ToArray()) Send(b, "OnDestroy");
            var t = go.transform;
            if (t.parentTransform is null) roots.Remove(go);
            else t.parentTransform.children.Remove(t);
            foreach (var obj in all)
            {
                obj.destroyed = true;
                foreach (var c in obj.components) c.destroyed = true;
            }
            coroutines.RemoveAll(co => co.owner.destroyed);
        }

        // ---------- instantiate ----------

        internal static GameObject Clone(GameObject original, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? place)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, map);
            foreach (var pair in map)
                if (pair.Key is Component from) Serialization.CopyFields(from, pair.Value, map);
            copy.name = original.name + "(Clone)";
            var t = copy.transform;
            if (place.HasValue)
            {
                t.position = place.Value.position;
                t.rotation = place.Value.rotation;
            }
            if (parent is null) roots.Add(copy);
            else
            {
                Vector3 world = t.position;
                parent.children.Add(t);
                t.parentTransform = parent;
                if (worldPositionStays) t.position = world;
            }
            ActiveChanged(copy, false);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, false, false) { tag = original.tag, layer = original.layer };
            copy.SetActiveQuietly(original.activeSelf);
            map[original] = copy;
            foreach (var c in original.components)
            {
                Component made;
                if (c is Transform)
                {
                    made = c.GetType() == typeof(Transform) ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                    made.gameObject = copy;
                    copy.components[0] = made;
                }
                else
                {
                    made = (Component)Activator.CreateInstance(c.GetType(), true);
                    made.gameObject = copy;
                    copy.components.Add(made);
                }
                map[c] = made;
            }
            foreach (var child in original.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.stack.Count == 0 || !co.owner)
                {
                    Finish(co);
                    return;
                }
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.wait = Coroutine.Wait.Seconds;
                        co.resumeTime = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        co.wait = Coroutine.Wait.EndOfFrame;
                        co.resumeFrame = inEndOfFrame ? frame + 1 : frame;
                        return;
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other when !other.done:
                        co.wait = Coroutine.Wait.Other;
                        other.waiting.Add(co);
                        return;
                    case Coroutine _:
                        continue;
                    default:
                        co.wait = Coroutine.Wait.Frame;
                        co.resumeFrame = frame + 1;
                        return;
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var waiter in co.waiting) if (!waiter.done) Advance(waiter);
        }

        // ---------- trigger contacts (raised by the host, as the engine's physics would) ----------

        /// <summary>Starts a contact: OnTriggerEnter2D on both objects now, OnTriggerStay2D each frame after, until Part.</summary>
        public static bool Touch(Collider2D a, Collider2D b)
        {
            // No Rigidbody2D is needed for a contact here, whereas Unity raises trigger messages
            // only when one of the two colliders has a Rigidbody2D.
            if (!Live(a) || !Live(b) || contacts.Contains((a, b)) || contacts.Contains((b, a))) return false;
            contacts.Add((a, b));
            Raise(a, b, "OnTriggerEnter2D");
            return true;
        }

        /// <summary>Ends a contact with OnTriggerExit2D on both objects.</summary>
        public static bool Part(Collider2D a, Collider2D b)
        {
            int removed = contacts.RemoveAll(c => (c.a == a && c.b == b) || (c.a == b && c.b == a));
            if (removed > 0) Raise(a, b, "OnTriggerExit2D");
            return removed > 0;
        }

        static bool Live(Collider2D c) => c && c.enabled && c.gameObject.activeInHierarchy;

        static void RaiseStays()
        {
            foreach (var (a, b) in contacts.ToArray())
            {
                if (Live(a) && Live(b)) Raise(a, b, "OnTriggerStay2D");
                else
                {
                    contacts.Remove((a, b));
                    Raise(a, b, "OnTriggerExit2D");
                }
            }
        }

        static void Raise(Collider2D a, Collider2D b, string message)
        {
            if (a) SendToObject(a.gameObject, message, b);
            if (b) SendToObject(b.gameObject, message, a);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Other }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> waiting = new List<Coroutine>();
        internal Wait wait;
        internal int resumeFrame;
        internal float resumeTime;
        internal bool done;
    }
}
