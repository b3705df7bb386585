/*
 * Plays weapon features through scripted input: the shop filling both spell slots, the swap menu,
 * the forge's upgrade and transformation, and the lobby's show room, recycler and scythe choice.
 * The last two tests drive weighted drops on a RandomList built in code. They count how the
 * WeaponOddsModeler shifts weights across runs and drops. The shared Draw helper seeds
 * System.Random, so the same seed always gives the same draw. It also fails unless exactly one
 * entry is drawn.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class WeaponsTests : ShopPlay
{
    [Fact]
    public void SpellsBoughtThenOneLyingSwappedInAndTheScytheUpgradedAndTransformedAtTheForge()
    {
        GameObject player = ShopRoom();
        PlayerMeleeFightComponent fight = player.GetComponent<PlayerMeleeFightComponent>();
        Money(40);
        // The spell and the random spell of the shop fill both spell slots.
        ShopMenu();
        Type("UIHorizontal", "wait 10", "UIHorizontal", "wait 10", "UIValidate", "wait 10", "UIHorizontal", "UIValidate", "wait 10", "UICancel", "Horizontal 45");
        Assert.Same(ProgressionData.Spells[1], fight.CurrentAdditionalWeapon2.weaponFlag);
        // The soul container beside the shop breaks and drops two good souls.
        GameHost.Input("Horizontal");
        GameHost.Input("Attack");
        GameHost.Input("wait 240");
        // These two souls are what the transformation later spends, leaving the count at 1.
        Assert.Equal(2, PlayerData.instance.GetCollectibleCount(0, (int)ElementID.PRISM));

        // The spell lying by the fountain: both slots full, the swap menu puts it in the second.
        GameHost.Input("-Horizontal 165");
        GameHost.Input("Interact");
        GameHost.Input("wait 30");
        Assert.True(WeaponsScreens.Swap.IsDisplay);
        GameHost.Input("UIValidate");
        GameHost.Input("wait 30");
        Assert.Same(ProgressionData.Spells[0], fight.CurrentAdditionalWeapon1.weaponFlag);
        Assert.Same(ProgressionData.Spells[2], fight.CurrentAdditionalWeapon2.weaponFlag);

        // The forge: the held button fills the scythe's next level with money.
        GameHost.Input("Horizontal 220");
        GameHost.Input("Interact");
        GameHost.Input("wait 90");
        // Gold is read only after the forge has opened, so the drop of 100 measures just the held
        // upgrade button.
        int gold = Gold;
        GameHost.Input("UIXmenu 150");
        Assert.Equal(1, fight.CurrentNormalWeapon.level);
        Assert.Equal(gold - 100, Gold);
        // Its transformation panel: the next scythe's node, taken for a good soul.
        GameHost.Input("UINext");
        GameHost.Input("wait 60");
        GameHost.Input("UIHorizontal");
        // The node's flag is read before validating, so the equipped scythe can be compared with
        // the one the panel offered.
        Flag next = Object.FindObjectOfType<ForgeTransformWeaponUI>().nodes[3].TransformationInfo.scytheFlag;
        GameHost.Input("UIValidate 90");
        // NotSame against the first scythe shows that the weapon really changed and was not kept
        // as it was.
        Assert.NotSame(ProgressionData.Scythes[0], next);
        Assert.Same(next, fight.CurrentNormalWeaponFlag);
        Assert.Equal(1, PlayerData.instance.GetCollectibleCount(0, (int)ElementID.PRISM));
    }

    [Fact]
    public void InTheLobbyTheShowRoomGivesAnUnlockedSpellOnlyTheRecyclerTakesItForSoulsAndTheScytheChoiceEquipsItsScythe()
    {
        LobbyTests.InLobby();
        PlayerMeleeFightComponent fight = PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>();
        LobbyTests.Walk(Lobby.ShowRoomX);
        GameHost.Input("Interact");
        GameHost.Input("UINext");
        // The two locked spells get no slot: down stays on the first spell.
        Assert.Equal("1/3", Object.FindObjectOfType<WeaponShowRoomUI>().tabs[1].counterText.text);
        GameHost.Input("-UIVertical");
        GameHost.Input("UIValidate");
        Assert.Same(ProgressionData.Spells[0], fight.CurrentAdditionalWeapon1.weaponFlag);
        GameHost.Input("UICancel");

        LobbyTests.Walk(Lobby.RecycleX);
        Assert.True(WeaponsScreens.Recycle.IsDisplay);
        GameHost.Input("Interact");
        GameHost.Input("UIValidate");
        GameHost.Input("wait 30");
        // The recycling is checked three ways: the slot is emptied, the weapon is kept as the last
        // recycled one, and the scene's pickable count is 5.
        Assert.Null(fight.CurrentAdditionalWeapon1);
        Assert.Same(ProgressionData.Spells[0], fight.LastRecycledWeapon.weaponFlag);
        Assert.Equal(5, Object.FindObjectsOfType<PickableObjectBehavior>().Length);
        GameHost.Input("UICancel");

        // The scythe choice shows from the fourth run on.
        LobbyTests.Walk(Lobby.ScytheX);
        Assert.False(WeaponsScreens.ScytheSelection.IsDisplay);
        // The lobby is loaded again after the two increments, so the scythe spot is checked
        // against the raised run count.
        foreach (string line in new[] { "cheat IncreaseRunTried", "cheat IncreaseRunTried", "cheat LoadWorld Lobby", "wait 360" })
        {
            GameHost.Input(line);
        }
        // The choice opens as the player comes near, which stops the walk.
        LobbyTests.Walk(Lobby.ScytheX + 1.5f);
        Assert.True(WeaponsScreens.ScytheSelection.IsDisplay);
        // The component is looked up again after the reload instead of reusing the reference taken
        // before it.
        fight = PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>();
        GameHost.Input("wait 40");
        Flag offered = WeaponsScreens.ScytheSelection.weaponsUI[0].AssociatedFlag;
        GameHost.Input("UIValidate");
        Assert.Same(offered, PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>().CurrentNormalWeaponFlag);
        // The chosen scythe also becomes the root of the forge's transform tree.
        Assert.Same(offered, ForgeSettings.Instance.ScytheTransformTree[0].scytheFlag);
    }

    [Fact]
    public void ADroppedWeaponWeighsMoreInItsTaggedListsForTwoRunsAndASeededDrawRepeats()
    {
        Boot();
        RandomList drops = ScriptableObject.CreateInstance<RandomList>();
        foreach (Flag spell in ProgressionData.Spells)
        {
            // Each spell is tagged with its own name, so a weight change for one tag touches only
            // that spell's entry.
            drops.allAssets.allAssets.Add(new Magic.Helpers.FlagAndWeight { flag = spell, randomListTags = { spell.name } });
        }
        int Draws(Flag spell)
        {
            drops.RefreshRandomList();
            // RefreshRandomList runs before counting so that current modifiers are applied. Seeds
            // 0 to 399 are fixed, so the count is the same on every run.
            return Enumerable.Range(0, 400).Count(seed => ((Magic.Helpers.FlagAndWeight)Draw(drops, seed)).flag == spell);
        }
        Flag dropped = ProgressionData.Spells[1];
        // Three equal weights give about a third of 400, near 133, inside 90 to 180.
        Assert.InRange(Draws(dropped), 90, 180);

        RunModelerManager.singleton.OnWeaponDropped(dropped);
        // Its weight 1 + 5 against 1 and 1.
        Assert.InRange(Draws(dropped), 260, 340);
        // The same seed picks the same entry, which makes the draw repeatable.
        Assert.Same(Draw(drops, 11), Draw(drops, 11));
        // The boost lasts through one run end and is gone after the second.
        RunModelerManager.singleton.weaponOddsModeler.OnRunEnd();
        Assert.InRange(Draws(dropped), 260, 340);
        RunModelerManager.singleton.weaponOddsModeler.OnRunEnd();
        Assert.InRange(Draws(dropped), 90, 180);
    }

    [Fact]
    public void RunsWithoutADropRaiseTheOddsOfTheRarityUntilOneDrops()
    {
        Boot();
        WeaponOddsModeler odds = RunModelerManager.singleton.weaponOddsModeler;
        // After two runs without a drop, the weight gains 3.
        odds.weaponOddsData.modifyOnNoDropsByRunsNumber.Add(new WeaponOddsModelerData.ModifyByNoRunDrop { runNumber = 2, modifyWeightValue = 3 });
        // Dropping an Uncommon sets its added weight to 0.
        odds.weaponOddsData.overrideByRarities.Add(new WeaponOddsModelerData.OverrideByRarity { rarity = CursesList.CurseDescriptor.CurseRarity.Uncommon, randomListModifierTag = "Uncommon", overrideOnDrop = true, overrideModifyWeightValueOnDrop = 0 });
        // Called after both additions, so the modeler works on the edited data.
        odds.ApplySavedData();
        Magic.Helpers.FlagAndWeight rare = new Magic.Helpers.FlagAndWeight { flag = ProgressionData.Spells[1], randomListTags = { "Uncommon" } };
        RandomList drops = ScriptableObject.CreateInstance<RandomList>();
        drops.allAssets.allAssets.Add(rare);
        float Weight()
        {
            drops.RefreshRandomList();
            return rare.CurrentWeight;
        }

        odds.OnRunStart();
        odds.OnRunEnd();
        // One run without a drop is below runNumber 2, so the weight stays at 1.
        Assert.Equal(1f, Weight());
        odds.OnRunStart();
        odds.OnRunEnd();
        // The second dry run reaches runNumber 2: 1 + 3 gives 4.
        Assert.Equal(4f, Weight());
        // A drop of that rarity ends the boost and, its drop value 0, adds none.
        odds.OnWeaponDropped(ProgressionData.Spells[1]);
        Assert.Equal(1f, Weight());
    }

    private static ObjectAndWeight Draw(RandomList list, int seed)
    {
        list.GetAssetToSpawn(new System.Random(seed), out System.Collections.Generic.List<ObjectAndWeight> drawn);
        // Assert.Single fails unless exactly one entry was drawn, and returns that entry.
        return Assert.Single(drawn);
    }
}
