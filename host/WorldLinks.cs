using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// A menu's link button as its scene holds it: the button's click opens the link through
    /// OpenURLBehaviour. The title menu ends with the community link, below Quit.
    /// </summary>
    public static class WorldLinks
    {
        public const string CommunityUrl = "https://example.org/community";

        /// <summary>The community link at the end of the title menu: down from the last button, up to it again.</summary>
        public static Button Community(SplashScreen splash)
        {
            Button link = Link("Community", CommunityUrl, splash.menuFolder.transform);
            Button first = splash.menuButtons[0];
            Button last = splash.menuButtons[splash.menuButtons.Length - 1];
            link.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = last, selectOnDown = first };
            Navigation down = last.navigation;
            down.selectOnDown = link;
            last.navigation = down;
            Navigation up = first.navigation;
            up.selectOnUp = link;
            first.navigation = up;
            return link;
        }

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
