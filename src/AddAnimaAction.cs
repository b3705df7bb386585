/*
 * Game action that, at once or after timeDelay seconds, asks the first spawned player's
 * AnimaManager to roll an anima drop. It then runs the normal or rare follow-up actions depending
 * on the result. The manager is looked up once and cached in animaManager.
 */
using UnityEngine;

public class AddAnimaAction : GameAction, IGameActionWithValue
{
    public int animaAmount;
    public float chanceToLoot;
    public float increaseChanceRatio;
    [Space]
    public int rareAnimaAmount;
    public float rareAnimachanceToLoot;


    public float timeDelay;

    private AnimaManager animaManager;

    public GameAction[] onAnimaSpawn;
    public GameAction[] onRareAnimaSpawn;

    public override void Action(MonoBehaviour actionCaller)
    {
        if (timeDelay == 0)
        {
            AddAnima(actionCaller);
        }
        else
        {
            // The caller is captured, so the delayed roll still spawns anima from the caller's
            // position.
            Magic.Helpers.MagicUtility.RunAfter(() => { AddAnima(actionCaller); }, timeDelay);
        }
    }

    public void AddAnima(MonoBehaviour caller)
    {
        // Without a spawned player nothing happens and neither follow-up list runs.
        if (PlayerSpawner.SpawnedPlayers.Count > 0)
        {
            if (animaManager == null)
            {
                PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out animaManager);
            }

            bool success = false;
            bool isRareAnima = false;

            if (animaManager)
            {
                // The manager decides both success and rarity, and a failed roll runs neither
                // action list.
                success = animaManager.TryToAddAnima(animaAmount, chanceToLoot, 0, rareAnimaAmount, rareAnimachanceToLoot, caller, out isRareAnima);
            }

            if (success)
            {
                if (isRareAnima)
                {
                    onRareAnimaSpawn?.Execute(caller);
                }
                else
                {
                    onAnimaSpawn?.Execute(caller);
                }
            }
        }
    }

    public string GetValueAsString()
    {
        return animaAmount.ToString();
    }
}
