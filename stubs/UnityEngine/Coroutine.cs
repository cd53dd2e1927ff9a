// Stand-in for the Unity engine's coroutines and their yield instructions: null (next frame), WaitForSeconds,
// WaitForEndOfFrame, WaitUntil/WaitWhile, a nested IEnumerator, another Coroutine and an AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has WaitForFixedUpdate and WaitForSecondsRealtime. Neither exists here. As in
    /// Unity, any yielded object that Advance does not handle makes the coroutine wait one frame.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal bool done;
        int resumeFrame = -1;
        float resumeTime = -1f;
        internal bool endOfFrame;
        Coroutine waitFor;
        AsyncOperation waitOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            Root = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        internal bool Ready
        {
            get
            {
                if (done || endOfFrame)
                {
                    return false;
                }
                if (waitFor != null)
                {
                    return waitFor.done;
                }
                if (waitOp != null)
                {
                    return waitOp.isDone;
                }
                if (Time.frameCount < resumeFrame)
                {
                    return false;
                }
                return resumeTime < 0f || Time.time >= resumeTime - 0.0001f;
            }
        }

        internal void Advance()
        {
            waitFor = null;
            waitOp = null;
            resumeTime = -1f;
            resumeFrame = -1;
            endOfFrame = false;
            while (!done)
            {
                if (stack.Count == 0)
                {
                    Stop();
                    return;
                }
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e, owner, MethodName ?? "coroutine");
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds ws)
                {
                    resumeTime = Time.time + ws.seconds;
                    resumeFrame = Time.frameCount + 1;
                    return;
                }
                if (current is WaitForEndOfFrame)
                {
                    endOfFrame = true;
                    return;
                }
                if (current is Coroutine co)
                {
                    if (co.done)
                    {
                        continue;
                    }
                    waitFor = co;
                    return;
                }
                if (current is AsyncOperation op)
                {
                    waitOp = op;
                    return;
                }
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                return;
            }
        }
    }
}
