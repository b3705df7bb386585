/*
 * Decides whether a game run event passes a list of filter data, with the filters combined as Or
 * or AllMustValidate.
 */
using System.Collections.Generic;
using Magic.Helpers;

namespace Magic.Gameplay.GameRunEvents
{
    public static class GameRunEventUtils
    {
        /// <summary>
        /// A list without filters passes every event; null entries are skipped. context only names
        /// the owner in the log.
        /// </summary>
        public static bool ValidateFilters(GameRunEvent evt, List<GameRunEventFilterData> filters, GameRunEventFilterData.EFilterBehavior filterBehavior, UnityEngine.Object context = null)
        {
            if (evt == null)
                return false;

            // Only non-null filters count, so a list holding nothing but nulls passes like an
            // empty one.
            bool anyFilter = false;
            if (filters != null)
            {
                foreach (GameRunEventFilterData filter in filters)
                {
                    if (filter == null)
                    {
                        MagicDebug.DebugLogError("Empty game run event filter in the list", context);
                        continue;
                    }
                    anyFilter = true;
                    bool valid = filter.IsEventValid(evt);
                    if (valid && filterBehavior == GameRunEventFilterData.EFilterBehavior.Or)
                        return true;
                    if (!valid && filterBehavior == GameRunEventFilterData.EFilterBehavior.AllMustValidate)
                        return false;
                }
            }
            // Reached only after every filter ran. With Or, none passed, so the result is false;
            // with AllMustValidate, all passed, so it is true. Example: with two filters where the
            // first fails and the second passes, Or returns true at the second, and
            // AllMustValidate returns false at the first.
            return !anyFilter || filterBehavior == GameRunEventFilterData.EFilterBehavior.AllMustValidate;
        }
    }
}
