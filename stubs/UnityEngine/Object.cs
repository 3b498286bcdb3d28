// Stand-in for UnityEngine's Object, ScriptableObject, HideFlags and Resources: every live Object is
// registered (creation order) until destroyed; a destroyed Object compares equal to null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { HideAndDontSave = 61 }

    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        string objectName = "";

        public Object() { Live.Add(this); }

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        // Copy used by Instantiate; default is a shallow copy, types with owned state override it.
        protected virtual Object Clone() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var copy = original.Clone();
            copy.destroyed = false;
            if (!Live.Contains(copy)) Live.Add(copy);
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        // Immediate destruction (the engine defers to the end of the frame; callers here do not rely on that).
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            obj.OnDestroying();
        }

        internal virtual void OnDestroying() => MarkDestroyed();
        internal void MarkDestroyed() { destroyed = true; Live.Remove(this); }

        // Live components of type T on active GameObjects.
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Live.OfType<T>().Where(o => o is Component c ? c.gameObject.activeInHierarchy : !(o is GameObject g) || g.activeInHierarchy).ToArray();
    }

    public class ScriptableObject : Object { }

    public static class Resources
    {
        static readonly Dictionary<string, Object> builtins = new Dictionary<string, Object>();

        // Every live Object of type T, active or not.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();

        // One shared builtin resource per path (only fonts are known).
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (builtins.TryGetValue(path, out var o) && o) return o as T;
            if (typeof(T) != typeof(Font)) return null;
            var f = new Font(System.IO.Path.GetFileNameWithoutExtension(path)) { builtin = true, hideFlags = HideFlags.HideAndDontSave };
            builtins[path] = f;
            return f as T;
        }
    }
}
