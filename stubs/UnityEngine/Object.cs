// Plain stand-in for the Unity engine: the base object, instantiation and destruction.
using System;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool Dead(Object o) { return (object)o == null || o.destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { return Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, default(Quaternion)); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

        // Destruction is deferred to the end of the frame.
        public static void Destroy(Object obj) { if (!Dead(obj)) Engine.pendingDestroy.Add(obj); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.objects)
                if (go.InScene && go.activeInHierarchy) foreach (var c in go.components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
    }
}
