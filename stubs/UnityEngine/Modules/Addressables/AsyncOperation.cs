// Stand-in for Addressables: the state shared by the handles of one load.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    internal sealed class AsyncOperation
    {
        public object result;
        public AsyncOperationStatus status;
        public bool released;
    }
}
