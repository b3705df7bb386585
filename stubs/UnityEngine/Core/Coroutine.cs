// Stand-in for the game engine: a running coroutine, a stack of enumerators and what it waits on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private int yieldFrame;
        private double resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        /// <summary>Whether what it waits on is over at this point of the frame.</summary>
        internal bool IsReady(EngineLoop.Phase phase)
        {
            switch (waitingOn)
            {
                case WaitForEndOfFrame _:
                    return phase == EngineLoop.Phase.EndOfFrame;
                case WaitForFixedUpdate _:
                    return phase == EngineLoop.Phase.FixedUpdate;
                case Coroutine other:
                    return other.done && phase == EngineLoop.Phase.Coroutines;
                case AsyncOperation operation:
                    return operation.isDone && phase == EngineLoop.Phase.Coroutines;
                case WaitForSeconds _:
                    return phase == EngineLoop.Phase.Coroutines && Time.frameCount > yieldFrame && Time.timeAsDouble + 1e-6 >= resumeTime;
                default:
                    return phase == EngineLoop.Phase.Coroutines && Time.frameCount > yieldFrame;
            }
        }

        /// <summary>Runs on to the next yield that waits; nested enumerators run inside.</summary>
        internal void MoveNext()
        {
            while (!done)
            {
                if (stack.Count == 0)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait)
                {
                    resumeTime = Time.timeAsDouble + wait.seconds;
                }
                return;
            }
        }
    }
}
