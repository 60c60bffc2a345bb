// Stand-in for Unity's scene objects (Object, GameObject, Component, Behaviour, MonoBehaviour):
// plain C#, with Unity's semantics where the game depends on them (destroyed objects compare equal
// to null, Instantiate deep-copies a hierarchy, lifecycle messages are called by name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool isDestroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        /// <summary>
        /// Destruction takes effect at once in this stub, while Unity's Destroy defers it to the
        /// end of the current frame. OnDestroy is never sent here, though Unity sends it to scripts
        /// that had awoken.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null) { go.DestroyGameObject(); return; }
            Component c = obj as Component;
            // A Transform passed here is removed like any other component, whereas Unity refuses
            // to destroy a Transform and logs an error.
            if (c != null) c.gameObject.RemoveComponent(c);
            else obj.isDestroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform objectTransform;
        bool isActiveSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            objectTransform = new Transform();
            objectTransform.AttachTo(this);
            components.Add(objectTransform);
            Engine.objects.Add(this);
        }

        public Transform transform { get { return objectTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return isActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!isActiveSelf || isDestroyed) return false;
                Transform p = objectTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        internal void SetActiveSilently(bool value) { isActiveSelf = value; }
        internal void SetTransform(Transform t) { objectTransform = t; }

        public void SetActive(bool value)
        {
            if (isActiveSelf == value) return;
            ChangeHierarchy(() => isActiveSelf = value);
        }

        /// <summary>Applies a change and sends the activation messages it causes in this subtree.</summary>
        internal void ChangeHierarchy(Action change)
        {
            List<GameObject> subtree = new List<GameObject>();
            objectTransform.CollectSubtree(subtree);
            bool[] was = new bool[subtree.Count];
            for (int i = 0; i < subtree.Count; i++) was[i] = subtree[i].activeInHierarchy;
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                bool now = subtree[i].activeInHierarchy;
                if (now && !was[i]) subtree[i].Activated();
                else if (!now && was[i]) subtree[i].Deactivated();
            }
        }

        void Activated()
        {
            foreach (Component c in components.ToArray())
            {
                if (c.isDestroyed || !activeInHierarchy) continue;
                c.OnActivated();
            }
        }

        void Deactivated()
        {
            foreach (Component c in components.ToArray())
            {
                if (!c.isDestroyed) c.OnDeactivated();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            if (c is Transform)
            {
                Transform old = objectTransform;
                Transform t = c as Transform;
                t.CopyPlacementFrom(old);
                components[components.IndexOf(old)] = t;
                objectTransform = t;
                t.AttachTo(this);
                old.isDestroyed = true;
                return c;
            }
            c.AttachTo(this);
            components.Add(c);
            if (activeInHierarchy) c.OnActivated();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.isDestroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = objectTransform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        internal void RemoveComponent(Component c)
        {
            if (activeInHierarchy) c.OnDeactivated();
            components.Remove(c);
            c.isDestroyed = true;
        }

        internal void DestroyGameObject()
        {
            if (activeInHierarchy) ChangeHierarchy(() => isActiveSelf = false);
            List<GameObject> subtree = new List<GameObject>();
            objectTransform.CollectSubtree(subtree);
            if (objectTransform.parent != null) objectTransform.parent.children.Remove(objectTransform);
            foreach (GameObject go in subtree)
            {
                go.isDestroyed = true;
                foreach (Component c in go.components) c.isDestroyed = true;
                Engine.objects.Remove(go);
            }
        }
    }

    public class Component : Object
    {
        GameObject owner;

        internal void AttachTo(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        /// <summary>
        /// Only the getter is overridden, so setting name on a component stores a value this getter
        /// never returns; in Unity, setting it renames the GameObject.
        /// </summary>
        public override string name
        {
            get { return owner.name; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public bool CompareTag(string t) { return owner.CompareTag(t); }

        /// <summary>The engine's part when the object becomes active in the hierarchy.</summary>
        internal virtual void OnActivated() { }
        internal virtual void OnDeactivated() { }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) OnActivated();
                    else OnDeactivated();
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }

        internal void SetEnabledSilently(bool value) { isEnabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal override void OnActivated()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Call(this, "Awake");
                if (isDestroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled) Engine.Call(this, "OnEnable");
        }

        internal override void OnDeactivated()
        {
            if (awoken && enabled) Engine.Call(this, "OnDisable");
            if (!gameObject.activeInHierarchy || isDestroyed) StopAllCoroutines();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }
    }

    /// <summary>
    /// Instantiate's deep copy: every object of the hierarchy is copied with its components; fields
    /// that point inside the copied hierarchy point to the copies, others stay shared. Scripts get
    /// their serialized fields (public or [SerializeField]) copied, like Unity.
    /// </summary>
    static class Cloner
    {
        public static Object Clone(Object original)
        {
            // Only GameObjects and components can be cloned here, and any other Object fails the
            // cast, while Unity's Instantiate also copies assets such as a ScriptableObject.
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> originals = new List<GameObject>();
            root.transform.CollectSubtree(originals);

            foreach (GameObject go in originals)
            {
                // Copies keep the original's name, while Unity appends "(Clone)" to the name of
                // the instantiated root.
                GameObject copy = new GameObject(go.name);
                copy.tag = go.tag;
                copy.layer = go.layer;
                map[go] = copy;
            }
            foreach (GameObject go in originals)
            {
                GameObject copy = (GameObject)map[go];
                copy.SetActiveSilently(go.activeSelf);
                copy.components.Clear();
                foreach (Component c in go.components)
                {
                    Component cc;
                    if (c is MonoBehaviour) cc = (Component)Activator.CreateInstance(c.GetType());
                    else cc = (Component)CloneShallow(c);
                    cc.AttachTo(copy);
                    copy.components.Add(cc);
                    map[c] = cc;
                }
                copy.SetTransform((Transform)map[go.transform]);
            }
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            foreach (GameObject go in originals)
            {
                Transform t = (Transform)map[go.transform];
                t.children.Clear();
                foreach (Transform child in go.transform.children) t.children.Add((Transform)map[child]);
                t.SetParentSilently(go == root ? null : (Transform)map[go.transform.parent]);
            }

            GameObject rootCopy = (GameObject)map[root];
            bool active = rootCopy.activeSelf;
            rootCopy.SetActiveSilently(false);
            if (active) rootCopy.SetActive(true);
            return map[original];
        }

        static object CloneShallow(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool script = from is MonoBehaviour;
            if (script) ((Behaviour)to).SetEnabledSilently(((Behaviour)from).enabled);
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    // Every public or [SerializeField] field is copied whatever its type,
                    // including [NonSerialized] fields and types Unity does not serialize, such as
                    // Dictionary, which Unity leaves at the new instance's initial value.
                    if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            return value;
        }
    }
}
