/*
 * Singleton settings asset referencing the active curse list.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Magic/Gameplay/Curses/CursesSettings")]
public class CursesSettings : SingletonScriptableObject<CursesSettings>
{
    public CursesList currentCursesList;
}
