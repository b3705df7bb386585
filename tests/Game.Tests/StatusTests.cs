/*
 * Checks curse statuses on the player in the shop room. A curse taken from the giver adds its
 * status and makes the player's hit do more than the base damage. A barrier curse applied twice
 * absorbs two hits before it ends.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class StatusTests : ShopPlay
{
    /// <summary>
    /// The first health manager whose name starts with the reward enemy key; First throws if there
    /// is none.
    /// </summary>
    private static ClassicHealthManager Enemy => Object.FindObjectsOfType<ClassicHealthManager>().First(h => h.name.StartsWith(EconomyExtras.RewardEnemyKey));

    [Fact]
    public void CurseTakenAtTheCurseGiverGivesItsStatusAndThePlayersHitDoesMore()
    {
        GameObject player = ShopRoom();
        CurseCardSelectionUI cards = Object.FindObjectOfType<PauseMenu>().GetComponentInChildren<CurseCardSelectionUI>(true);
        Type("-Horizontal 70", "Interact", "wait 90", "-UIHorizontal");
        CursesList.CurseDescriptor curse = cards.allCards[0].AssociatedNode.Descriptor;
        Type("UIValidate", "wait 90");
        Assert.Contains(player.GetComponent<StatusBehavior>().AllEffects, e => e.MyStatuData == curse.statusAndChances[0].statusData);

        float life = Enemy.CurrentLife;
        Type("-Horizontal 110", "Attack", "wait 20");
        Assert.True(life - Enemy.CurrentLife > PlayerPrefab.AttackDamages[0]);
    }

    [Fact]
    public void EachBarrierStackAbsorbsOneWholeHitAndTheLastEndsTheBarrier()
    {
        GameObject player = ShopRoom();
        // The first bonus curse of any branch with a barrier among its statuses.
        CursesList.CurseDescriptor curse = ProgressionData.CurseList.branchesCurses.SelectMany(b => b.bonusCurses).First(c => c.statusAndChances.Any(s => s.statusData is BarrierStatuData));
        curse.ApplyEffect();
        curse.ApplyEffect();
        StatusBehavior statuses = player.GetComponent<StatusBehavior>();
        ClassicHealthManager health = player.GetComponent<ClassicHealthManager>();
        // Two applications stack on a single effect rather than adding a second one.
        Assert.Equal(2, statuses.AllEffects.Single().NbStacks);
        Type("-Horizontal 180");
        // Steps one wait at a time, capped at 600, until the barrier is gone; life must still be
        // full, and only the hits after that lower it.
        for (int i = 0; i < 600 && statuses.AllEffects.Count > 0; i++)
        {
            Type("wait 1");
        }
        Assert.Equal(100f, health.CurrentLife);
        Type("wait 120");
        Assert.True(health.CurrentLife < 100f);
    }
}
