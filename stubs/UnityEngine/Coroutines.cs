// Stand-in for Unity's coroutines and yield instructions: null waits a frame, WaitForSeconds
// waits scaled time, WaitForSecondsRealtime unscaled time, a WWW until its download is done, a
// Coroutine until it ends, and a nested iterator runs in place.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private int resumeFrame;
        private float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (Time.frameCount < resumeFrame)
                return false;
            switch (waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= resumeTime;
                case WaitForSecondsRealtime _:
                    return Time.realtimeSinceStartup >= resumeTime;
                // Blocks until the download ends, then lets the routine go on; Unity instead keeps
                // running frames and resumes the routine on a later frame once the WWW is done.
                case WWW www:
                    www.WaitUntilDone();
                    return true;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = yielded;
                resumeFrame = Time.frameCount + 1;
                if (yielded is WaitForSeconds seconds)
                    resumeTime = Time.time + seconds.seconds;
                else if (yielded is WaitForSecondsRealtime realtime)
                    resumeTime = Time.realtimeSinceStartup + realtime.seconds;
                return;
            }
            done = true;
        }
    }
}
