// Stand-in for the game engine: a UI event without argument; Invoke calls the listeners in the order added.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void Invoke()
        {
            foreach (UnityAction call in Calls)
            {
                call();
            }
        }
    }
}
