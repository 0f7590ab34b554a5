// Stand-in for Unity's coroutine machinery: yield instructions and Coroutine, resumed by Player's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, Frame, Seconds, EndOfFrame, Fixed, Other }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal Wait wait;
        internal float resumeAt;
        internal Coroutine waitingFor;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            finished = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>True when what the coroutine waits for has come, in the given phase of the frame.</summary>
        internal bool Ready(Wait phase)
        {
            if (finished) return false;
            switch (wait)
            {
                case Wait.Frame: return phase == Wait.Frame;
                case Wait.Seconds: return phase == Wait.Frame && Time.time >= resumeAt;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
                case Wait.Fixed: return phase == Wait.Fixed;
                case Wait.Other:
                    if (phase != Wait.Frame) return false;
                    if (waitingFor != null) return waitingFor.finished;
                    return true;
                default: return false;
            }
        }

        /// <summary>Runs the routine to its next yield and records what that yield waits for.</summary>
        internal void Advance()
        {
            while (!finished)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Player.ReportException(e);
                    Stop();
                    return;
                }
                if (finished) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                waitingFor = null;
                if (y == null) wait = Wait.Frame;
                else if (y is WaitForSeconds) { wait = Wait.Seconds; resumeAt = Time.time + ((WaitForSeconds)y).seconds; }
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) wait = Wait.Fixed;
                else if (y is Coroutine) { wait = Wait.Other; waitingFor = (Coroutine)y; if (waitingFor.finished) continue; }
                else if (y is IEnumerator) { _stack.Push((IEnumerator)y); continue; }
                else wait = Wait.Frame;
                return;
            }
        }
    }
}
