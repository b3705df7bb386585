// Stand-in for the game engine: a component that can be enabled and disabled, with its life-cycle state.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awakeCalled;
        internal bool enableCalled;
        internal bool startCalled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (!isDestroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    EngineLoop.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
