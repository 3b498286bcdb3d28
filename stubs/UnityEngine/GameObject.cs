// Stand-in for UnityEngine's GameObject: a named, tagged, layered holder of components with an
// active state; its Transform is always the first component.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.Attach(this);
            components.Add(t);
        }

        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject.active || t.gameObject.destroyed) return false;
                return true;
            }
        }

        // Activating runs Awake on behaviours that become active for the first time.
        public void SetActive(bool value)
        {
            // Deactivating only clears the flag, and activating runs Awake and nothing else; Unity
            // also calls OnDisable on active behaviours when an object is deactivated and OnEnable
            // when it is activated.
            if (active == value) return;
            active = value;
            if (value && activeInHierarchy) AwakeAll(transform);
        }
        static void AwakeAll(Transform t)
        {
            if (!t.gameObject.activeSelf) return;
            foreach (var c in t.gameObject.components.ToArray()) if (c is MonoBehaviour b) b.RunAwake();
            foreach (var child in t.Children.ToArray()) AwakeAll(child);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        // Awake runs at once when the object is active. A TextMesh brings a MeshRenderer, as the engine requires.
        public Component AddComponent(Type componentType)
        {
            // Unity throws MissingReferenceException when a destroyed GameObject is used, while
            // this stub throws InvalidOperationException with a similar message, so a catch
            // written for one type will not catch the other.
            if (destroyed) throw new InvalidOperationException("The object of type 'GameObject' has been destroyed");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: '" + componentType + "' is not a concrete Component type");
            if (componentType == typeof(Transform)) return null;
            if (componentType == typeof(TextMesh) && GetComponent<MeshRenderer>() == null) AddComponent(typeof(MeshRenderer));
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour b && activeInHierarchy) b.RunAwake();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        // Self first, then children depth-first; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            var go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in t.Children) Collect(child, includeInactive, found);
        }
        // Self, then parents upwards.
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // Destroys the components (OnDestroy), then the children, then leaves the parent.
        internal override void OnDestroying()
        {
            if (destroyed) return;
            foreach (var c in components.ToArray().Reverse()) if (!(c is Transform)) c.OnDestroying();
            foreach (var child in transform.Children.ToArray()) child.gameObject.OnDestroying();
            transform.DetachFromParent();
            transform.MarkDestroyed();
            MarkDestroyed();
        }
    }
}
