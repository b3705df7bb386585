// Stand-in for the game engine: the component that forwards UI events to listeners set in the scene (none here).
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
