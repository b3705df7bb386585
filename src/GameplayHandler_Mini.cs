/*
 * Gameplay handler asset reporting Unity's scaled time since launch as elapsed time.
 */
using UnityEngine;


[CreateAssetMenu(menuName = "Magic/Gameplay/GameplayHandler_Mini", order = 1000)]
public class GameplayHandler_Mini : GameplayHandler
{
    public string GameName;

    public override float GetElapsedTime()
    {
        return Time.time;
    }
}
