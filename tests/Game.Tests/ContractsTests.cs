using System.Linq;
using Host;
using Magic.Gameplay.GameRunEvents;
using Magic.UI;
using Xunit;

public class ContractsTests
{
    /// <summary>Boots with the player in a room: buying spends the spawned player's currency.</summary>
    internal static void Boot()
    {
        SplashScreen.justLaunch = false;
        EconomyTests.StartWithPlayer();
    }

    [Fact]
    public void AContractShownByItsQuestIsRefusedUnpaidThenBoughtAtItsDiscountAndItsRewardApplies()
    {
        Boot();
        Contract contract = ContractorManager.singleton.Contracts.Single(c => c.Data == ContractsData.Weapon);
        Assert.Equal(Contract.EContractState.HIDDEN, contract.ContractState);

        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        Assert.Equal(Contract.EContractState.UNLOCKED, contract.ContractState);
        Assert.Equal(ContractsData.ContractPrice, contract.GetCurrentDiscountPrice());

        ContractorUI menu = (ContractorUI)UIModuleManager.singleton.GetModule("ContractorUI");
        EconomyTests.SetGold(ContractsData.ContractPrice - 1);
        menu.DisplayUI();
        GameHost.Frame();
        Assert.Same(ContractsData.Weapon, menu.GetSelectedContractData());
        GameHost.Press("Interact");
        Assert.False(contract.IsBuyed);
        Assert.Equal(ContractsData.ContractPrice - 1, EconomyTests.Gold);

        // One cleared run of two reaches the 50% threshold: half price.
        GameRunManager.singleton.SendGameRunEvent(new DA_ClearRunGameRunEvent(1, 0, false, 0f, true));
        Assert.Equal(ContractsData.ContractPrice / 2, contract.GetCurrentDiscountPrice());
        GameHost.Press("Interact");

        Assert.True(contract.IsBuyed);
        Assert.Equal(ContractsData.ContractPrice / 2 - 1, EconomyTests.Gold);
        Assert.Contains(ContractsData.WeaponReward, GlobalDataModifierManager.singleton.CurrentModifiers);
        Assert.Equal(1, ContractorManager.singleton.GetAllBoughtContractsAmount());
    }

    /// <summary>Title screen, Play, the first slot: a new game there, or the saved one loaded.</summary>
    private static void PlaySlot0(string dataPath, int frames)
    {
        SplashScreen.justLaunch = false;
        GameHost.Boot(dataPath);
        GameHost.Press("Jump");
        GameHost.Press("UIValidate");
        GameHost.Frames(30);
        GameHost.Press("UIValidate");
        GameHost.Frames(frames);
    }

    [Fact]
    public void ARenovationIsRefusedUnpaidThenBoughtReplacesTheDefaultAndIsKeptInTheSave()
    {
        string dataPath = StartTests.NewDataPath();
        PlaySlot0(dataPath, 60 * 20);
        RenovatorManager renovator = RenovatorManager.singleton;
        RenovatorContract bought = renovator.GetAssociatedContract(ContractsData.BoughtRenovation);
        Assert.True(renovator.CheckRenovatorDataActive(ContractsData.DefaultRenovation));
        Assert.True(bought.IsUnlocked);

        EconomyTests.SetGold(ContractsData.RenovationPrice - 1);
        bought.BuyContract();
        Assert.False(bought.IsBuyed);
        EconomyTests.SetGold(ContractsData.RenovationPrice);
        bought.BuyContract();
        bought.SetSelected(true);
        Assert.Equal(0, EconomyTests.Gold);
        SaveManager.SaveNormalSave();

        PlaySlot0(dataPath, 60 * 6);
        renovator = RenovatorManager.singleton;
        Assert.True(renovator.GetAssociatedContract(ContractsData.BoughtRenovation).IsBuyed);
        Assert.True(renovator.CheckRenovatorDataActive(ContractsData.BoughtRenovation));
        Assert.False(renovator.CheckRenovatorDataActive(ContractsData.DefaultRenovation));
        Assert.Equal(2, renovator.GetAllBoughtContracts());
    }

    [Fact]
    public void AGuideEntryIsUnlockedByItsQuestAndItsInsightShowsItsTitle()
    {
        Boot();
        WorkerGuideManager.singleton.ApplySavedData();
        GameHost.Frames(3);
        Assert.False(ContractsData.GuideEntry.IsUnlock());

        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        GameHost.Frames(2);

        Assert.True(ContractsData.GuideEntry.IsUnlock());
        WorkerGuideInsightManager insights = WorkerGuideInsightManager.singleton;
        Assert.True(insights.insightUI.IsDisplay);
        Assert.Equal(ContractsData.GuideEntry.IGEntryTitle, insights.insightUI.titleText.Term);
        Assert.Contains(WorkerGuideManager.singleton.EntriesInfo, e => e.entry == ContractsData.GuideEntry.entryName && e.unlocked);
    }

    [Fact]
    public void TheGalleryShowsTheShardOfABoughtContractOnly()
    {
        Boot();
        GalleryBehavior gallery = CodexScene.Gallery(UnityEngine.Vector3.zero, ContractsData.Weapon);
        GalleryBehavior.ShardsByContract shard = gallery.shardByContracts[0];
        GameHost.Frames(60 * 2 + 5);
        Assert.False(shard.itemRenderer.gameObject.activeSelf);
        Assert.Equal(gallery.colorLocked.colorCage, shard.cageRenderer.color);

        Contract contract = ContractorManager.singleton.Contracts.Single(c => c.Data == ContractsData.Weapon);
        GameRunManager.singleton.SendGameRunEvent(new DA_StartRunGameRunEvent(1, 0, false));
        EconomyTests.SetGold(ContractsData.ContractPrice);
        contract.BuyContract();
        gallery.gameObject.SetActive(false);
        gallery.gameObject.SetActive(true);
        GameHost.Frames(60 * 2 + 5);

        Assert.True(shard.itemRenderer.gameObject.activeSelf);
        Assert.Equal(gallery.colorByCategorie[0].colorWeapon, shard.itemRenderer.color);
        Assert.True(shard.rootTransform.position.y > 0f);
    }
}
