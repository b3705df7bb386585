using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// A menu's link button as its scene holds it: the button's click opens the link through
    /// OpenURLBehaviour.
    /// </summary>
    public static class WorldLinks
    {
        public static Button Link(string name, string url, Transform parent)
        {
            GameObject go = FirstScene.UI(name, parent);
            OpenURLBehaviour link = go.AddComponent<OpenURLBehaviour>();
            link.urlLink = url;
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(link.Open);
            return button;
        }
    }
}
