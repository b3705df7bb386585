// Stand-in for the game engine: a background operation (scene load/unload) that the player loop completes.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        /// <summary>
        /// Nothing in this class reads this flag; in Unity, false holds a scene load at progress
        /// 0.9.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completedHandlers?.Invoke(this);
        }

        internal void SetProgress(float value)
        {
            progress = value;
        }
    }
}
