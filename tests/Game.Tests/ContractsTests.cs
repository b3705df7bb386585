/*
 * Checks buying at two lobby vendors, the contractor and the renovator, by walking to each and
 * sending input lines, with money made through the cheat console. GetGold spawns one soul bag per
 * SoulBagValue of the requested amount, then waits for the bags to be picked up. The contract test
 * checks three things: an unpaid buy does nothing, a paid buy leaves the change and adds the
 * reward modifier, and a repeat buy costs nothing. The renovation test uses a fresh data path so
 * the bought renovation can be checked again after a reboot from that path.
 */
using System.Linq;
using Host;
using Magic.UI;
using Xunit;

public class ContractsTests
{
    /// <summary>
    /// Gold is the GOLD collectible count that PlayerData holds at index 0.
    /// </summary>
    private static int Gold => PlayerData.instance.GetCollectibleCount(0, CollectibleType.GOLD);

    /// <summary>Bags of gold dropped by the cheat console beside the player, five gold each.</summary>
    private static void GetGold(int amount)
    {
        // Integer division drops any remainder. For example, with a bag value of 5, an amount of
        // 25 spawns five bags and 27 also spawns five.
        for (int i = 0; i < amount / EconomyScene.SoulBagValue; i++)
        {
            GameHost.Input("cheat SpawnPickable " + EconomyScene.SoulBagKey);
        }
        GameHost.Input("wait 420");
    }

    [Fact]
    public void TheContractorSellsTheContractTheRunStartShowedOnceItsPriceIsHeldOnlyOnceAndTheGalleryThenShowsItsShard()
    {
        LobbyTests.InLobby();
        Contract contract = ContractorManager.singleton.Contracts.Single(c => c.Data == ContractsData.Weapon);
        Assert.Equal(Contract.EContractState.UNLOCKED, contract.ContractState);
        LobbyTests.Walk(Lobby.ContractorX);
        GameHost.Input("Interact");
        ContractorUI menu = (ContractorUI)UIModuleManager.singleton.GetModule("ContractorUI");
        Assert.True(menu.IsDisplay);
        Assert.Same(ContractsData.Weapon, menu.GetSelectedContractData());
        // No gold has been given yet, so this buy attempt must leave the contract unbought.
        GameHost.Input("Interact");
        Assert.False(contract.IsBuyed);
        GameHost.Input("UICancel");

        // Five over the price, so the leftover 5 can be checked after the buy.
        GetGold(ContractsData.ContractPrice + 5);
        // The first Interact opens the menu and the second buys, as in the unpaid attempt above.
        GameHost.Input("Interact");
        GameHost.Input("Interact");
        Assert.True(contract.IsBuyed);
        Assert.Equal(5, Gold);
        Assert.Contains(ContractsData.WeaponReward, GlobalDataModifierManager.singleton.CurrentModifiers);
        // Already owned: a second buy takes nothing.
        GameHost.Input("Interact");
        Assert.Equal(5, Gold);
        GameHost.Input("UICancel");

        LobbyTests.Walk(Lobby.GalleryX);
        GameHost.Input("wait 130");
        // The gallery's first shard must now be shown and raised above y = 0.
        GalleryBehavior.ShardsByContract shard = UnityEngine.Object.FindObjectOfType<GalleryBehavior>().shardByContracts[0];
        Assert.True(shard.itemRenderer.gameObject.activeSelf);
        Assert.True(shard.rootTransform.position.y > 0f);
    }

    [Fact]
    public void ARenovationIsRefusedUnpaidThenBoughtReplacesTheDefaultAndIsKeptAfterARestart()
    {
        // A new data path keeps this save apart from the saves of other tests.
        string dataPath = StartTests.NewDataPath();
        LobbyTests.InLobby(dataPath);
        RenovatorContract bought = RenovatorManager.singleton.GetAssociatedContract(ContractsData.BoughtRenovation);
        LobbyTests.Walk(Lobby.RenovatorX);
        foreach (string line in new[] { "Interact", "-Vertical", "Validate", "Pause" })
        {
            GameHost.Input(line);
        }
        Assert.False(bought.IsBuyed);

        GetGold(ContractsData.RenovationPrice);
        foreach (string line in new[] { "Interact", "-Vertical", "Validate", "wait 5", "Validate", "Pause" })
        {
            GameHost.Input(line);
        }
        Assert.Equal(0, Gold);
        // Entering the lobby again saves the slot.
        GameHost.Input("cheat LoadWorld Lobby");
        GameHost.Input("wait 360");

        // justLaunch is cleared before booting again from the same data path, and the input lines
        // then lead back into the lobby.
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        foreach (string line in new[] { "Jump", "UIValidate", "wait 120", "UIValidate", "wait 360" })
        {
            GameHost.Input(line);
        }
        Assert.True(DALevelManager.Instance.IsInLobby());
        RenovatorManager renovator = RenovatorManager.singleton;
        Assert.True(renovator.GetAssociatedContract(ContractsData.BoughtRenovation).IsBuyed);
        Assert.True(renovator.CheckRenovatorDataActive(ContractsData.BoughtRenovation));
        // Read from the reloaded save: the bought renovation is active and the default one is not.
        Assert.False(renovator.CheckRenovatorDataActive(ContractsData.DefaultRenovation));
    }
}
