/*
 * Keeps a snapshot of the last screen state in static fields. Each Print scans the screen again,
 * writes only the differences to the console, and then replaces the snapshot. Reset clears every
 * snapshot, so the next Print reports everything now present as new. Modules and texts both go
 * through Visible, which walks up a transform's ancestors looking for canvas groups faded to zero.
 */
using System;
using System.Collections.Generic;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The renderer's plain stand-in: writes what changed on the screen since it last looked, one
    /// line each: the UI modules shown or hidden, the selected control, each visible text whose
    /// content changed (a text that comes into view counts as changed from empty), where the player
    /// stands, and each achievement that the store shows unlocked (its overlay's popup).
    /// </summary>
    public static class ScreenPrinter
    {
        /// <summary>
        /// Holds the names of the modules that were displayed and visible at the last Print; each
        /// call replaces the whole set.
        /// </summary>
        private static HashSet<string> shownModules = new HashSet<string>();
        /// <summary>
        /// Holds the last printed content of each text graphic; a graphic that goes inactive drops
        /// out, so its text prints again when it returns.
        /// </summary>
        private static Dictionary<Graphic, string> visibleTexts = new Dictionary<Graphic, string>();
        private static GameObject selected;
        private static string player;
        private static HashSet<string> achievements = new HashSet<string>();

        public static void Reset()
        {
            shownModules.Clear();
            visibleTexts.Clear();
            selected = null;
            player = null;
            achievements.Clear();
        }

        public static void Print()
        {
            // Keyed by ModuleName, so two modules with the same name count as one entry.
            HashSet<string> modules = new HashSet<string>();
            foreach (UIModule module in Object.FindObjectsOfType<UIModule>())
            {
                if (module.IsDisplay && Visible(module.transform))
                {
                    modules.Add(module.ModuleName);
                }
            }
            // Within one Print, the hidden lines are written before the shown lines.
            foreach (string name in shownModules)
            {
                if (!modules.Contains(name))
                {
                    Console.WriteLine("hidden: " + name);
                }
            }
            foreach (string name in modules)
            {
                if (!shownModules.Contains(name))
                {
                    Console.WriteLine("shown: " + name);
                }
            }
            shownModules = modules;

            // When there is no current EventSystem, the selection counts as none.
            GameObject nowSelected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (nowSelected != selected)
            {
                selected = nowSelected;
                Console.WriteLine("selected: " + (selected ? selected.name : "none"));
            }

            Dictionary<Graphic, string> texts = new Dictionary<Graphic, string>();
            foreach (Graphic graphic in Object.FindObjectsOfType<Graphic>())
            {
                // Only TextMeshPro and legacy Text graphics carry text; other graphics yield null
                // and are skipped, as are inactive or faded ones.
                string text = graphic is TMP_Text tmp ? tmp.text : (graphic as Text)?.text;
                if (text == null || !graphic.isActiveAndEnabled || !Visible(graphic.transform))
                {
                    continue;
                }
                texts[graphic] = text;
                // A newly visible empty text matches the empty default and prints nothing, while a
                // newly visible "Go" prints.
                if (text != (visibleTexts.TryGetValue(graphic, out string before) ? before : ""))
                {
                    // Newlines become " / " so that each change stays on one console line.
                    Console.WriteLine("text " + graphic.name + ": " + text.Replace("\n", " / "));
                }
            }
            visibleTexts = texts;

            // The position is cast to Vector2 and formatted to one decimal, so a move from 1.02 to
            // 1.04 gives the same "1.0" and prints nothing.
            string nowPlayer = PlayerSpawner.AtLeastOneSpawnedPlayer() ? "player: " + ((Vector2)PlayerSpawner.GetFirstPlayer().transform.position).ToString("F1") : null;
            // When the player is gone, the snapshot turns null without printing, so the next spawn
            // prints even at the old position.
            if (nowPlayer != null && nowPlayer != player)
            {
                Console.WriteLine(nowPlayer);
            }
            player = nowPlayer;

            foreach (Steamworks.Data.Achievement achievement in Steamworks.SteamUserStats.Achievements)
            {
                // HashSet.Add returns false for an identifier already recorded, so each unlock
                // prints once until Reset.
                if (achievement.State && achievements.Add(achievement.Identifier))
                {
                    Console.WriteLine("achievement: " + achievement.Identifier);
                }
            }
        }

        /// <summary>No enabled canvas group at alpha 0 above it, up to one that ignores its parents.</summary>
        private static bool Visible(Transform current)
        {
            // Starts at the object itself and moves toward the root; when one object has several
            // groups, they are checked in component order.
            for (; current != null; current = current.parent)
            {
                foreach (CanvasGroup group in current.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && group.alpha <= 0f)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }
}
