// Stand-in for Unity's engine part: coroutines and yield instructions (engine not available here), written for
// this project. Coroutines resume in the frame phases of Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartupAsDouble + time; }
        public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < until - 1e-6;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool _isDone;
        public bool isDone => _isDone;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// Here a handler added after Complete has run is never called, whereas Unity calls a
        /// handler registered on an already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            progress = 1f; _isDone = true;
            try { completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Until }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        Wait wait;
        int lastFrame;
        double resumeAt;
        Func<bool> until;
        List<Coroutine> waiters;   // coroutines that yielded this one; resumed the moment it ends

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner; root = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            owner.coroutines.Remove(this);
            if (waiters == null) return;
            foreach (var w in waiters.ToArray()) if (!w.done && w.wait == Wait.Until && w.ReadyIn(Wait.Frame)) w.Advance();
        }

        internal bool ReadyIn(Wait phase)
        {
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy) { Stop(); return false; }
            switch (wait)
            {
                case Wait.Frame: return phase == Wait.Frame && lastFrame < Engine.FrameCount;
                case Wait.Seconds: return phase == Wait.Frame && lastFrame < Engine.FrameCount && Time.timeAsDouble >= resumeAt - 1e-6;
                case Wait.Until: return phase == Wait.Frame && until();
                default: return phase == wait;
            }
        }

        // Runs the routine to its next yield (nested enumerators run inside it, like Unity's nested coroutines).
        internal void Advance()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                lastFrame = Engine.FrameCount;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds ws: wait = Wait.Seconds; resumeAt = Time.timeAsDouble + ws.seconds; return;
                    case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                    case WaitForFixedUpdate _: wait = Wait.FixedUpdate; return;
                    case Coroutine other:
                        wait = Wait.Until; until = () => other.done;
                        if (!other.done) (other.waiters ??= new List<Coroutine>()).Add(this);
                        return;
                    case AsyncOperation op: wait = Wait.Until; until = () => op.isDone; return;
                    default: wait = Wait.Frame; return;
                }
            }
        }
    }
}
