// Stand-in for the Unity engine: MonoBehaviour (Invoke and coroutines), Coroutine and WaitForSeconds.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public void Invoke(string methodName, float time)
        {
            var m = Engine.Method(GetType(), methodName, 0);
            if (m == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            else Engine.invokes.Add(new Engine.Call { owner = this, method = m, time = Time.time + time });
        }

        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.Method(GetType(), methodName, 0);
            if (m != null) return StartCoroutine((IEnumerator)m.Invoke(this, null), methodName);
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, name = methodName };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.routines)
                if (ReferenceEquals(c.owner, this) && c.name == methodName) c.stopped = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal float until;
        internal bool stopped;

        internal void Step()
        {
            while (!stopped)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e) { Engine.Report(e); stopped = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) stopped = true;
                    continue;
                }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                frame = Engine.frame + 1;
                // Any other yielded value, a Coroutine among them, waits just one frame here,
                // while Unity waits for a yielded Coroutine to finish.
                until = top.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
