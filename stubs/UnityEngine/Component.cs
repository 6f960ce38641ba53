// Plain stand-in for the Unity engine: components, behaviours, scripts and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, onEnabled;

        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        public T GetComponent<T>() where T : class { return go.GetComponent<T>(); }
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
        /// <summary>
        /// Any string is simply compared here, while Unity reports an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string t) { return go.tag == t; }

        // Whether the engine treats this component as enabled (Behaviours can be switched off).
        internal virtual bool Enabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled { get { return _enabled; } set { if (_enabled != value) { _enabled = value; if (go != null) Engine.Refresh(go); } } }
        internal override bool Enabled { get { return _enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts even on an inactive object here and runs up to the first wait, while Unity
        /// refuses with an error when the object is inactive.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopAllCoroutines() { coroutines.Clear(); }
    }

    // A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float until;
        internal bool endOfFrame, done;
        internal Coroutine waitFor, waiter;
        internal int frame;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
