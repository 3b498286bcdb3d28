// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour. MonoBehaviour messages (Awake,
// Update, LateUpdate, OnGUI, OnDestroy) are parameterless instance methods of any visibility declared on
// the class or its bases, found by reflection and called by GameObject and Frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        internal void Attach(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }
        public bool CompareTag(string other) => owner.tag == other;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);

        // Removes the component from its GameObject (the Transform can only go with its GameObject).
        internal override void OnDestroying()
        {
            if (destroyed || this is Transform) return;
            owner?.components.Remove(this);
            MarkDestroyed();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken;
        bool inDestroy;

        // The most derived parameterless instance method of that name, or null.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        // Calls the message if the class has it; an exception is logged and recorded, as the engine logs and goes on.
        internal bool Send(string message)
        {
            var m = FindMessage(GetType(), message);
            if (m == null) return false;
            try { m.Invoke(this, null); }
            catch (TargetInvocationException e) { Frame.Report(e.InnerException ?? e); }
            return true;
        }

        internal void RunAwake()
        {
            if (awoken || destroyed) return;
            awoken = true;
            Send("Awake");
        }

        // OnDestroy runs (for behaviours that have been awake) before the component is gone.
        internal override void OnDestroying()
        {
            if (destroyed || inDestroy) return;
            inDestroy = true;
            if (awoken) Send("OnDestroy");
            base.OnDestroying();
        }
    }
}
