// Stand-in of the Unity engine: objects, game objects, components and transforms.
// A destroyed object compares equal to null; Destroy takes effect at the end of the frame (EngineLoop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model, where each game object owns a component list whose first
    /// entry is always its Transform, and scene lookups and messages go through EngineLoop.
    /// Instantiate here accepts only a GameObject. Passing a component throws InvalidCastException,
    /// whereas Unity clones that component's whole game object and returns the matching component
    /// of the copy.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }

        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.Root().gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
            => (T)(Object)EngineLoop.Clone((GameObject)(Object)original, null, true, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)(Object)EngineLoop.Clone((GameObject)(Object)original, parent, false, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)(Object)EngineLoop.Clone((GameObject)(Object)original, parent, worldPositionStays, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)(Object)EngineLoop.Clone((GameObject)(Object)original, null, true, (position, rotation));

        /// <summary>The active scene objects, or their components, of a type, in hierarchy order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
            => EngineLoop.SceneObjects(true).SelectMany(go => go.components.Cast<Object>().Prepend(go)).OfType<T>().ToArray();

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        /// <summary>Registered with Resources or kept as a prefab: not in the scene, gets no messages.</summary>
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal bool keepOnLoad;
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parentTransform is null || transform.parentTransform.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, EngineLoop.buildingAssets, true)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool asset, bool register)
        {
            this.name = name;
            isAsset = asset;
            var t = new Transform();
            t.gameObject = this;
            this.components.Add(t);
            if (register && !asset) EngineLoop.roots.Add(this);
        }

        internal void SetActiveQuietly(bool value) => active = value;

        internal bool InScene => !isAsset && !transform.Root().gameObject.isAsset && !destroyed;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            EngineLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.type) is null) AddComponent(require.type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            if (component is Transform t)
            {
                t.TakeOver(transform);
                components[0] = t;
                return t;
            }
            components.Add(component);
            if (InScene && activeInHierarchy && component is Behaviour b && b.enabled) EngineLoop.Send(b, "OnEnable");
            return component;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (activeInHierarchy && GetComponent(typeof(T)) is T own) return own;
            foreach (var child in transform.children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>An active scene object by name, or by a path "a/b/c" that ends the object's place in the hierarchy ("/a/b" starts at a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in EngineLoop.SceneObjects(true))
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.name == parts[i]) { t = t.parentTransform; i--; }
                if (i < 0 && (!name.StartsWith("/") || t is null)) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws a UnityException
        /// for a tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineLoop.SceneObjects(true)) if (go.tag == tag) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var found = new List<GameObject>();
            foreach (var go in EngineLoop.SceneObjects(true)) if (go.tag == tag) found.Add(go);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;

        public GameObject gameObject { get => gameObjectField; internal set => gameObjectField = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.InScene && gameObject.activeInHierarchy) EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            var method = EngineLoop.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    /// <summary>Position, rotation and scale; a child's world position is its parent's plus the scaled local one (rotation is kept, not applied).</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 local;
        Vector3 scale = Vector3.one;
        Quaternion localRotation = Quaternion.identity;

        public Vector3 localPosition { get => local; set => local = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 lossyScale => parentTransform is null ? scale : Vector3.Scale(parentTransform.lossyScale, scale);
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public Vector3 position
        {
            get => parentTransform is null ? local : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, local);
            set => local = parentTransform is null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale);
        }

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position, worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            if (parentTransform is null) EngineLoop.roots.Remove(gameObject);
            else parentTransform.children.Remove(this);
            parentTransform = p;
            if (p is null) { if (!gameObject.isAsset) EngineLoop.roots.Add(gameObject); }
            else p.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                scale = parentTransform is null ? worldScale : Divide(worldScale, parentTransform.lossyScale);
            }
            EngineLoop.ActiveChanged(gameObject, was);
        }

        /// <summary>A direct child by name, or a path of names below this transform.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        internal Transform Root() => parentTransform is null ? this : parentTransform.Root();

        internal void TakeOver(Transform old)
        {
            local = old.local; scale = old.scale; localRotation = old.localRotation;
            parentTransform = old.parentTransform;
            children = old.children;
            foreach (var child in children) child.parentTransform = this;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
        }

        static Vector3 Divide(Vector3 v, Vector3 by)
            => new Vector3(by.x == 0 ? v.x : v.x / by.x, by.y == 0 ? v.y : v.y / by.y, by.z == 0 ? v.z : v.z / by.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
    }
}
