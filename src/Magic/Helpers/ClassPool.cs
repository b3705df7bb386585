/*
 * Keeps free instances on a stack, with a set mirroring it for quick membership tests.
 */
using System.Collections.Generic;

namespace Magic.Helpers
{
    /// <summary>
    /// Reuses instances of a plain class. prepoolCount instances are made ahead, at once when
    /// loadOnInstantiatePreDatas, else on the first request.
    /// </summary>
    public class ClassPool<T> where T : class, new()
    {
        private readonly Stack<T> available = new Stack<T>();
        /// <summary>
        /// Stops one instance from being pushed twice, which would hand it to two callers.
        /// </summary>
        private readonly HashSet<T> availableSet = new HashSet<T>();
        private readonly int prepoolCount;
        private bool prepooled;

        public ClassPool(int prepoolCount, bool loadOnInstantiatePreDatas)
        {
            this.prepoolCount = prepoolCount;
            if (loadOnInstantiatePreDatas)
                Prepool();
        }

        public T GetNextAvailable()
        {
            if (!prepooled)
                Prepool();
            // An empty pool makes a new instance, which joins the pool only once it is put back.
            if (available.Count == 0)
                return new T();
            T item = available.Pop();
            availableSet.Remove(item);
            return item;
        }

        public void PutBackAvailable(T item)
        {
            if (item != null && availableSet.Add(item))
                available.Push(item);
        }

        private void Prepool()
        {
            // Set before filling, so a zero count still counts as prepooled and the fill runs only
            // once.
            prepooled = true;
            for (int i = 0; i < prepoolCount; i++)
                PutBackAvailable(new T());
        }
    }
}
