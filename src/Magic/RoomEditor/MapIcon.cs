using System.Collections.Generic;
using UnityEngine;

namespace Magic.RoomEditor
{
    /// <summary>Something in the world that the map marks with an icon while it is enabled.</summary>
    public class MapIcon : MonoBehaviour
    {
        private static readonly List<MapIcon> enabledIcons = new List<MapIcon>();

        public Sprite icon;
        public bool showOnMiniMap = true;

        public static IReadOnlyList<MapIcon> EnabledIcons => enabledIcons;

        protected virtual void OnEnable()
        {
            enabledIcons.Add(this);
        }

        protected virtual void OnDisable()
        {
            enabledIcons.Remove(this);
        }
    }
}
