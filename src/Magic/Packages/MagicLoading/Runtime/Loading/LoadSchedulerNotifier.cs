using System;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// Tells listeners where the loading stands: around the unloading of everything, and once a
    /// loaded scene's objects are ready.
    /// </summary>
    public static class LoadSchedulerNotifier
    {
        public static event Action OnUnloadStart;
        public static event Action OnUnloadEnd;
        public static event Action OnPrepoolEnd;

        public static bool isUnloading { get; private set; }

        public static void NotifyUnloadStart()
        {
            isUnloading = true;
            OnUnloadStart?.Invoke();
        }

        public static void NotifyUnloadEnd()
        {
            isUnloading = false;
            OnUnloadEnd?.Invoke();
        }

        public static void NotifyPrepoolEnd()
        {
            OnPrepoolEnd?.Invoke();
        }
    }
}
