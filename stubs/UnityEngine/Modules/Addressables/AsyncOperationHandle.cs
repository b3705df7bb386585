// Stand-in for Addressables: a handle on a load, valid until released.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle
    {
        private readonly AsyncOperation operation;

        internal AsyncOperationHandle(AsyncOperation operation)
        {
            this.operation = operation;
        }

        public bool IsValid() => operation != null && !operation.released;
        public bool IsDone => IsValid() && operation.status != AsyncOperationStatus.None;
        /// <summary>
        /// Null when invalid in this stub; the real package throws.
        /// </summary>
        public object Result => IsValid() ? operation.result : null;

        internal void Release()
        {
            if (operation != null)
            {
                operation.released = true;
            }
        }
    }
}
