// Stand-in for Addressables: a typed handle on a load; a load here ends when it starts, so Completed runs when added.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly AsyncOperation operation;

        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            operation = new AsyncOperation { result = result, status = status };
        }

        public bool IsValid() => operation != null && !operation.released;
        public bool IsDone => IsValid() && operation.status != AsyncOperationStatus.None;
        public AsyncOperationStatus Status => IsValid() ? operation.status : AsyncOperationStatus.None;
        public TObject Result => IsValid() && operation.result is TObject result ? result : default;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => value?.Invoke(this);
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.operation);
    }
}
