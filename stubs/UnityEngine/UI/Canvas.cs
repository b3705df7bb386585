// Stand-in for the game engine: the root of a UI; nothing is drawn, so there is no layout to bring up to date.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
