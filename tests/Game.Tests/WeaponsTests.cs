using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class WeaponsTests
{
    private static PlayerMeleeFightComponent Boot()
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(StartTests.NewDataPath());
        ProgressionTests.AddLevelManagerIfMissing();
        GameObject player = PlayerPrefab.Spawn(Vector3.zero);
        GameHost.Frame();
        return player.GetComponent<PlayerMeleeFightComponent>();
    }

    [Fact]
    public void SwapMenuPutsTheNewSpellInTheChosenSlot()
    {
        PlayerMeleeFightComponent fight = Boot();
        fight.ChangeWeapon(ProgressionData.Spells[0]);
        fight.ChangeWeapon(ProgressionData.Spells[1]);
        SwapWeaponMenuUI swap = WeaponsScreens.Swap;

        // As a weapon pickup does when both spell slots are full.
        swap.Setup(fight, new PlayerMeleeFightComponent.WeaponInfo { weaponFlag = ProgressionData.Spells[2], level = 1 });
        swap.DisplayUI(true);
        GameHost.Frames(3);
        GameHost.Press("UIValidate");

        Assert.False(swap.IsDisplay);
        Assert.Same(ProgressionData.Spells[0], fight.CurrentAdditionalWeapon1.weaponFlag);
        Assert.Same(ProgressionData.Spells[2], fight.CurrentAdditionalWeapon2.weaponFlag);
        Assert.Equal(1, fight.CurrentAdditionalWeapon2.level);
        Assert.Same(ProgressionData.Spells[1], swap.PreviousWeapon.weaponFlag);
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
        Assert.Null(fight.CurrentAdditionalWeapon1);
        Assert.Same(ProgressionData.Spells[0], fight.LastRecycledWeapon.weaponFlag);
        Assert.Equal(5, Object.FindObjectsOfType<PickableObjectBehavior>().Length);
        GameHost.Input("UICancel");

        // The scythe choice shows from the fourth run on.
        LobbyTests.Walk(Lobby.ScytheX);
        Assert.False(WeaponsScreens.ScytheSelection.IsDisplay);
        foreach (string line in new[] { "cheat IncreaseRunTried", "cheat IncreaseRunTried", "cheat LoadWorld Lobby", "wait 360" })
        {
            GameHost.Input(line);
        }
        LobbyTests.Walk(Lobby.ScytheX);
        Assert.True(WeaponsScreens.ScytheSelection.IsDisplay);
        fight = PlayerSpawner.GetFirstPlayer().GetComponent<PlayerMeleeFightComponent>();
        GameHost.Input("wait 40");
        Flag offered = WeaponsScreens.ScytheSelection.weaponsUI[0].AssociatedFlag;
        GameHost.Input("UIValidate");
        Assert.Same(offered, fight.CurrentNormalWeaponFlag);
        Assert.Same(offered, ForgeSettings.Instance.ScytheTransformTree[0].scytheFlag);
    }

    [Fact]
    public void ForgeTransformationSpendsAGoodSoulAndChangesTheScythe()
    {
        PlayerMeleeFightComponent fight = Boot();
        fight.ChangeWeapon(ProgressionData.Scythes[0]);
        ForgeSettings.Instance.BuildScytheTransformTree(ProgressionData.Scythes[0]);
        PlayerData.instance.IncrementCollectibleCount(0, 1, 2);
        PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
        bool? transformed = null;

        pause.OpenForgeMenu(ForgeUI.PanelType.Transform, done => transformed = done);
        GameHost.Frames(60);
        ForgeTransformWeaponUI tree = Object.FindObjectOfType<ForgeTransformWeaponUI>();
        Assert.True(tree.gameObject.activeInHierarchy);
        // The first level of the second scythe, below the equipped one.
        ForgeWeaponNodeUI node = tree.nodes[3];
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(node.gameObject);
        Flag next = node.TransformationInfo.scytheFlag;
        Rewired.ReInput.Press(RewiredActions.UIValidate);
        GameHost.Frames(90);
        Rewired.ReInput.Release(RewiredActions.UIValidate);
        GameHost.Frame();

        Assert.NotSame(ProgressionData.Scythes[0], next);
        Assert.Same(next, fight.CurrentNormalWeaponFlag);
        Assert.Equal(1, PlayerData.instance.GetCollectibleCount(0, 1));
        Assert.True(node.TransformationInfo.levelInfo[0].isCurrentWeapon);
        // The Transform clip's end event gives the pause menu its input back.
        Assert.True(pause.DisableInput);
        GameHost.Frames(40);
        Assert.False(pause.DisableInput);
        pause.DisablePauseMenu();
        Assert.True(transformed);
    }

    [Fact]
    public void ADroppedWeaponWeighsMoreInItsTaggedListsForTwoRunsAndASeededDrawRepeats()
    {
        Boot();
        RandomList drops = ScriptableObject.CreateInstance<RandomList>();
        foreach (Flag spell in ProgressionData.Spells)
        {
            drops.allAssets.allAssets.Add(new Magic.Helpers.FlagAndWeight { flag = spell, randomListTags = { spell.name } });
        }
        int Draws(Flag spell)
        {
            drops.RefreshRandomList();
            return Enumerable.Range(0, 400).Count(seed => ((Magic.Helpers.FlagAndWeight)Draw(drops, seed)).flag == spell);
        }
        Flag dropped = ProgressionData.Spells[1];
        Assert.InRange(Draws(dropped), 90, 180);

        RunModelerManager.singleton.OnWeaponDropped(dropped);
        // Its weight 1 + 5 against 1 and 1.
        Assert.InRange(Draws(dropped), 260, 340);
        Assert.Same(Draw(drops, 11), Draw(drops, 11));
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
        odds.weaponOddsData.modifyOnNoDropsByRunsNumber.Add(new WeaponOddsModelerData.ModifyByNoRunDrop { runNumber = 2, modifyWeightValue = 3 });
        odds.weaponOddsData.overrideByRarities.Add(new WeaponOddsModelerData.OverrideByRarity { rarity = CursesList.CurseDescriptor.CurseRarity.Uncommon, randomListModifierTag = "Uncommon", overrideOnDrop = true, overrideModifyWeightValueOnDrop = 0 });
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
        Assert.Equal(1f, Weight());
        odds.OnRunStart();
        odds.OnRunEnd();
        Assert.Equal(4f, Weight());
        // A drop of that rarity ends the boost and, its drop value 0, adds none.
        odds.OnWeaponDropped(ProgressionData.Spells[1]);
        Assert.Equal(1f, Weight());
    }

    private static ObjectAndWeight Draw(RandomList list, int seed)
    {
        list.GetAssetToSpawn(new System.Random(seed), out System.Collections.Generic.List<ObjectAndWeight> drawn);
        return Assert.Single(drawn);
    }
}
