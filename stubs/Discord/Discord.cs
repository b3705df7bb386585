// Stand-in for the Discord Game SDK: the client; it runs the queued callbacks in RunCallbacks, and after Dispose it refuses calls.
using System;
using System.Collections.Generic;

namespace Discord
{
    public class Discord : IDisposable
    {
        private readonly Queue<Action> callbacks = new Queue<Action>();
        private ActivityManager activityManager;
        private bool disposed;

        public long ClientId { get; }

        /// <summary>
        /// The flags are ignored and nothing connects, so this never fails, unlike the SDK
        /// constructor, which can throw ResultException.
        /// </summary>
        public Discord(long clientId, ulong flags)
        {
            ClientId = clientId;
        }

        public ActivityManager GetActivityManager()
        {
            ThrowIfDisposed();
            return activityManager ??= new ActivityManager(this);
        }

        public void RunCallbacks()
        {
            ThrowIfDisposed();
            int count = callbacks.Count;
            for (int i = 0; i < count; i++)
            {
                callbacks.Dequeue()();
            }
        }

        public void Dispose()
        {
            disposed = true;
            callbacks.Clear();
        }

        internal void Queue(Action callback)
        {
            ThrowIfDisposed();
            callbacks.Enqueue(callback);
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(Discord));
            }
        }
    }
}
