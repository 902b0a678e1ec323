// Stand-in for the Unity engine's coroutines (MonoBehaviour.StartCoroutine, Coroutine,
// WaitForEndOfFrame): a coroutine runs at once up to its first yield, then Host resumes it each
// frame after Update. yield return null waits a frame, a WWW until it is done, an IEnumerator (or
// Coroutine) until it has run through, WaitForEndOfFrame until the frame's end.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWait;
        private int mFrame;
        internal bool mDone;

        /// <summary>Runs to the next yield that waits; an exception is logged and ends it.</summary>
        internal void run()
        {
            try
            {
                while (mStack.Count > 0)
                {
                    var top = mStack.Peek();
                    if (!top.MoveNext()) mStack.Pop();
                    else if (top.Current is IEnumerator nested) mStack.Push(nested);
                    else
                    {
                        mWait = top.Current;
                        mFrame = Time.frameCount;
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            mDone = true;
        }

        internal bool ready(bool endOfFrame)
        {
            if (mWait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= mFrame) return false;
            if (mWait is WWW www) return www.isDone;
            if (mWait is Coroutine other) return other.mDone;
            return true;
        }
    }

    public partial class MonoBehaviour
    {
        private readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine();
            coroutine.mStack.Push(routine);
            coroutine.run();
            if (!coroutine.mDone) mCoroutines.Add(coroutine);
            return coroutine;
        }

        internal void resumeCoroutines(bool endOfFrame)
        {
            foreach (var c in mCoroutines.ToArray())
                if (mCoroutines.Contains(c) && c.ready(endOfFrame))
                {
                    c.run();
                    if (c.mDone) mCoroutines.Remove(c);
                }
        }

        /// <summary>An object made inactive stops its coroutines.</summary>
        internal override void activeChanged(bool active)
        {
            if (!active) mCoroutines.Clear();
            base.activeChanged(active);
        }
    }
}
