using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The event trigger that the scene puts on each title-screen button: selecting the button
    /// tells the title screen its index.
    /// </summary>
    public class MenuButtonSelection : MonoBehaviour, ISelectHandler
    {
        private SplashScreen splash;
        private int index;

        public void Set(SplashScreen splashScreen, int buttonIndex)
        {
            splash = splashScreen;
            index = buttonIndex;
        }

        public void OnSelect(BaseEventData eventData)
        {
            splash.OnChangeButton(index);
        }
    }
}
