// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, coroutines (yield instructions) and
// Invoke by method name. Unity's messages (Awake, Start, Update, ...) are not declared here: the
// engine finds them by name on the game's classes, at any access level.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, heldBack;

        /// <summary>Runs to the first yield at once, then steps once a frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        /// <summary>Starts the IEnumerator method of that name (private ones too).</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.Lookup(GetType(), methodName, 0);
            if (m == null || m.GetParameters().Length > 0 || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, null), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (destroyed || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        /// <summary>Stops the routine started with this same enumerator.</summary>
        public void StopCoroutine(IEnumerator routine) => Halt(c => c.routine == routine);
        /// <summary>Stops the routines started by this method name.</summary>
        public void StopCoroutine(string methodName) => Halt(c => c.method == methodName);
        public void StopAllCoroutines() => Halt(c => true);

        void Halt(System.Func<Coroutine, bool> which)
        {
            foreach (var c in Engine.coroutines) if (c.owner == this && which(c)) c.done = true;
        }

        /// <summary>Calls the method of that name (private ones too) after time seconds.</summary>
        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Schedule(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running routine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, atEndOfFrame;
        internal int readyFrame;
        internal double resumeAt;
        internal object waitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner; this.routine = routine; this.method = method;
            stack.Push(routine);
        }
    }
}
