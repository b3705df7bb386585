/*
 * Draws the level's map from MapIcon.EnabledIcons and the player data that a subclass supplies
 * through GetRequiredData. Start switches to the minimap, and each SetDisplayTo method sets the
 * mode, turns the two visuals on or off and redraws. Each Update reads fresh data and then either
 * follows the player or applies zoom and move input. ApplyView then scales and offsets mapContent
 * and keeps one Image per icon. The icons dictionary is the only record of the spawned images, so
 * ApplyView also destroys the images of icons that are gone or disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Magic.RoomEditor
{
    /// <summary>
    /// The map of the level: the enabled MapIcons drawn in mapContent at their world positions.
    /// The minimap keeps the player in its centre; the full and teleport maps move and zoom by
    /// the player's input, on unscaled time so the paused game's map still moves.
    /// </summary>
    public abstract class MiniMap : MonoBehaviour
    {
        /// <summary>
        /// Filled by GetRequiredData; the three inputs are read only in the Full and Teleport
        /// modes.
        /// </summary>
        public struct MapPlayerData
        {
            public Vector2 playerPosition;
            public float zoomInput;
            public float moveXInput;
            public float moveYInput;
        }

        public RectTransform mapContent;
        public Image iconPrefab;
        public GameObject miniMapVisual;
        public GameObject fullMapVisual;
        /// <summary>Map pixels per world unit at zoom 1.</summary>
        public float pixelsPerUnit = 4f;
        public float miniMapZoom = 1f;
        public float minZoom = 0.5f;
        public float maxZoom = 4f;
        public float zoomSpeed = 2f;
        /// <summary>World units per second that the full map's view moves at zoom 1.</summary>
        public float moveSpeed = 50f;

        public MapMode mapMode = MapMode.None;

        /// <summary>
        /// Being an out argument, this is overwritten by every GetRequiredData call, even one that
        /// returns false.
        /// </summary>
        protected MapPlayerData mapData;
        /// <summary>
        /// Multiplies both the content's scale and its offset; entering the minimap sets it to
        /// miniMapZoom, and the full map keeps whatever value it had.
        /// </summary>
        protected float zoom = 1f;
        protected Vector2 viewCenter;

        /// <summary>
        /// Maps each drawn MapIcon to its Image under mapContent; an entry lives until its icon is
        /// destroyed or disabled.
        /// </summary>
        private readonly Dictionary<MapIcon, Image> icons = new Dictionary<MapIcon, Image>();

        /// <summary>
        /// Returning false makes Update skip the frame, and makes SetMapViewToPlayer keep the old
        /// centre.
        /// </summary>
        protected abstract bool GetRequiredData(out MapPlayerData data);

        protected virtual void Start()
        {
            EffectiveInitMiniMap();
        }

        protected virtual void EffectiveInitMiniMap()
        {
            SetDisplayToMiniMap();
        }

        public virtual void SetDisplayToFullMap()
        {
            SetMode(MapMode.Full);
        }

        public virtual void SetDisplayToTeleportMap()
        {
            SetMode(MapMode.Teleport);
        }

        public virtual void SetDisplayToMiniMap()
        {
            SetMode(MapMode.Minimap);
            // The zoom is set after SetMode, so the redraw inside SetMode still uses the old zoom;
            // the next Update that gets data redraws with miniMapZoom.
            zoom = miniMapZoom;
        }

        public virtual void SetDisplayToNoMap()
        {
            SetMode(MapMode.None);
        }

        public void SetMapViewToPlayer()
        {
            if (GetRequiredData(out mapData))
                viewCenter = mapData.playerPosition;
            ApplyView();
        }

        protected virtual void Update()
        {
            if (!GetRequiredData(out mapData))
                return;
            float deltaTime = Time.unscaledDeltaTime;
            switch (mapMode)
            {
                case MapMode.Minimap:
                    viewCenter = mapData.playerPosition;
                    break;
                case MapMode.Full:
                case MapMode.Teleport:
                    // Example: zoom 1, zoomInput 1, zoomSpeed 2 and a 0.5 s frame give 2, which is
                    // then clamped to [minZoom, maxZoom].
                    zoom = Mathf.Clamp(zoom + mapData.zoomInput * zoomSpeed * deltaTime, minZoom, maxZoom);
                    // Dividing by zoom keeps the on-screen speed fixed: at zoom 2 full input moves
                    // 25 world units per second, which is 25 × 4 × 2 = 200 pixels, the same as 50
                    // units at zoom 1.
                    viewCenter += new Vector2(mapData.moveXInput, mapData.moveYInput) * (moveSpeed * deltaTime / zoom);
                    break;
            }
            ApplyView();
        }

        private void SetMode(MapMode mode)
        {
            mapMode = mode;
            if (miniMapVisual)
                miniMapVisual.SetActive(mode == MapMode.Minimap);
            if (fullMapVisual)
                fullMapVisual.SetActive(mode == MapMode.Full || mode == MapMode.Teleport);
            ApplyView();
        }

        /// <summary>Places the content so viewCenter is in the middle, and each icon at its world position.</summary>
        private void ApplyView()
        {
            if (mapContent == null)
                return;
            mapContent.localScale = new Vector3(zoom, zoom, 1f);
            // Icons sit at world × pixelsPerUnit inside the scaled content, so this offset brings
            // viewCenter to the origin; for example, viewCenter (10, 0), 4 pixels per unit and
            // zoom 2 give (-80, 0).
            mapContent.anchoredPosition = -viewCenter * (pixelsPerUnit * zoom);
            // The stale keys are gathered first because removing entries while enumerating the
            // dictionary would throw.
            var gone = new List<MapIcon>();
            foreach (KeyValuePair<MapIcon, Image> pair in icons)
            {
                // Unity's == treats a destroyed icon as null, which catches icons destroyed since
                // the last redraw.
                if (pair.Key == null || !pair.Key.isActiveAndEnabled)
                    gone.Add(pair.Key);
            }
            foreach (MapIcon icon in gone)
            {
                // The image itself may already have been destroyed together with its parent.
                if (icons[icon] != null)
                    Destroy(icons[icon].gameObject);
                icons.Remove(icon);
            }
            // Without a prefab no images are created, and the existing ones are not moved or shown
            // either.
            if (iconPrefab == null)
                return;
            foreach (MapIcon icon in MapIcon.EnabledIcons)
            {
                if (!icons.TryGetValue(icon, out Image image))
                {
                    // The sprite is copied only when the image is created, so a later change to
                    // icon.icon is not shown.
                    image = Instantiate(iconPrefab, mapContent);
                    image.sprite = icon.icon;
                    icons[icon] = image;
                }
                // No icon is shown in None, only showOnMiniMap icons are shown in Minimap, and all
                // icons are shown on the full and teleport maps.
                image.gameObject.SetActive(mapMode != MapMode.None && (mapMode != MapMode.Minimap || icon.showOnMiniMap));
                // The position is read on every redraw, so moving icons follow; the cast drops z.
                image.rectTransform.anchoredPosition = (Vector2)icon.transform.position * pixelsPerUnit;
            }
        }
    }
}
