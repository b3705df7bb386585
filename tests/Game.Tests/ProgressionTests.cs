/*
 * Checks the meta progression: the seeded curse tree and its drawn cards, experience levels and
 * their upgrades, the difficulty picked in the lobby, the forge's scythe transform tree, and the
 * curse giver in the shop. Determinism is shown by seeding either Unity's Random or the manager's
 * own seed, building twice, and comparing string fingerprints. Shape is the fingerprint for the
 * curse tree. The other asserts pin each structure's rules: counts, where danger nodes may sit,
 * what can be unlocked, and how levels, upgrades and modifiers combine.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using Magic.Core;
using UnityEngine;
using Xunit;

public class ProgressionTests : ShopPlay
{
    /// <summary>
    /// Flattens every branch into one string, node by node: index, depth, the curse and node type
    /// names, then after '&lt;' the indexes of the node's parents. For example, node 5 at depth 1
    /// with parent 2 becomes 5:1, its two type names, then &lt;2. Two trees match exactly when
    /// these strings do.
    /// </summary>
    private static string Shape(CursesManager curses)
    {
        return string.Join(";", curses.CurseTreeNodes.SelectMany(b => b).Select(n =>
            n.nodeIndex + ":" + n.depth + n.curseType + n.nodeType + "<" + string.Join(",", n.parents.Select(p => p.nodeIndex))));
    }

    [Fact]
    public void CurseTreeFromASeedIsTheSameTreeWithItsRules()
    {
        Boot();
        CursesManager curses = CursesManager.singleton;

        // The same seed twice must give the same tree, and seed 43 must give a different one, so
        // GenerateTrees draws from Unity's Random.
        Random.InitState(42);
        curses.GenerateTrees();
        string first = Shape(curses);
        Random.InitState(42);
        curses.GenerateTrees();
        Assert.Equal(first, Shape(curses));
        Random.InitState(43);
        curses.GenerateTrees();
        Assert.NotEqual(first, Shape(curses));

        Assert.True(curses.IsInit);
        // Ten curses per branch.
        Assert.Equal(ProgressionData.BranchCount * 10, curses.CurseCount);
        List<CursesManager.CurseTreeNode> all = curses.CurseTreeNodes.SelectMany(b => b).ToList();
        int dangers = all.Count(n => n.curseType == CursesManager.CurseTreeNode.CurseType.Danger);
        // Danger nodes number 8 to 13, at least one Final node is Danger, and no depth-0 node is.
        Assert.InRange(dangers, 8, 13);
        Assert.Contains(all, n => n.nodeType == CursesManager.CurseTreeNode.NodeType.Final && n.curseType == CursesManager.CurseTreeNode.CurseType.Danger);
        Assert.DoesNotContain(all, n => n.depth == 0 && n.curseType == CursesManager.CurseTreeNode.CurseType.Danger);
        // Only the roots can be unlocked before anything is.
        Assert.Equal(curses.CurseTreeNodes.Select(b => b[0]), curses.GetUnlockableCurses());
    }

    [Fact]
    public void ExperienceLevelsUpAndTheLevelsUpgradesApply()
    {
        Boot();
        PermanentUpgradesManager upgrades = PermanentUpgradesManager.singleton;

        upgrades.GiveXp(250);
        // 250 XP leaves level 1 with 150 over, so the first level costs 100.
        Assert.Equal(1, upgrades.GetCurrentLevel());
        Assert.Equal(150, upgrades.GetCurrentXp());
        // Negative XP is ignored rather than subtracted.
        upgrades.GiveXp(-10);
        Assert.Equal(150, upgrades.GetCurrentXp());

        upgrades.ApplyUpgradesCurrentLevel();
        Assert.Equal(10, upgrades.BonusGoldPercentage);

        // The sum is more than the remaining levels need; the level stops at 3, and the XP still
        // needed then reads -1.
        upgrades.GiveXp(50 + 300 + 1000);
        Assert.True(upgrades.IsMaxLevel());
        Assert.Equal(3, upgrades.GetCurrentLevel());
        Assert.Equal(-1, upgrades.GetCurrentLevelUpXpNeeded());

        upgrades.ApplyUpgradesCurrentLevel();
        // Applied twice on purpose, so the values below prove that repeating it adds nothing.
        upgrades.ApplyUpgradesCurrentLevel();
        // The level 3 upgrade overrides the level 1 one; the unique modifier is added once.
        Assert.Equal(25, upgrades.BonusGoldPercentage);
        GlobalDataModifier modifier = ((AddGlobalDataModifierPermanentUpgrade)ProgressionData.Upgrades.upgradeList[1]).modifier;
        Assert.Equal(1, GlobalDataModifierManager.singleton.CurrentModifiers.Count(m => m == modifier));
    }

    [Fact]
    public void TheDifficultyNPCGoesUpToTheLastUnlockedDifficultyWhoseModifierIsInForceInTheNextRun()
    {
        LobbyTests.InLobby();
        List<GlobalDataModifier> modifiers = GlobalDataModifierManager.singleton.CurrentModifiers;
        // The third difficulty's modifier, read from its first effect's first action.
        GlobalDataModifier hard = ((AddGlobalDataModifierAction)ProgressionData.Difficulties.difficulties[2].effects[0].actionsToLaunch[0]).modifier;
        LobbyTests.Walk(Lobby.DifficultyX);
        GameHost.Input("Interact");
        DifficultyMenuUI menu = Object.FindObjectOfType<DifficultyMenuUI>();
        foreach (string line in new[] { "UIHorizontal", "wait 40", "UIHorizontal", "wait 40", "UIHorizontal" })
        {
            GameHost.Input(line);
        }
        // No difficulty above the third: the last push is refused.
        Assert.Equal(2, menu.currentSelectedIndex);
        Assert.Equal(0, PersistentGameData.instance.allData.currentDifficultyIndex);
        GameHost.Input("UICancel");
        Assert.Equal(2, PersistentGameData.instance.allData.currentDifficultyIndex);

        LobbyTests.TakeElevator();
        Assert.Equal(RunData.StartRoom, Object.FindObjectOfType<Magic.RoomEditor.RoomData>().gameObject.scene.name);
        // The list was captured before the elevator and is checked by equality, so the hard
        // modifier must be in it exactly once.
        Assert.Single(modifiers, hard);
        GameHost.Input("Pause");
        // The pause menu's difficulty label term carries the index.
        Assert.Equal("Difficulty/2", Object.FindObjectOfType<GameMenu>().difficultyText.Term);
    }

    [Fact]
    public void ScytheTransformTreeFromTheLevelSeedAndItsTransformRules()
    {
        Boot();
        ForgeSettings forge = ForgeSettings.Instance;
        Flag chosen = ProgressionData.Scythes[0];

        // Built twice from the same flag with no seed set between, and the fingerprints of flag
        // names and level indexes must match.
        forge.BuildScytheTransformTree(chosen);
        string first = string.Join(";", forge.ScytheTransformTree.Select(t => t.scytheFlag.name + ":" + string.Join(",", t.levelInfo.Select(l => l.index))));
        forge.BuildScytheTransformTree(chosen);
        Assert.Equal(first, string.Join(";", forge.ScytheTransformTree.Select(t => t.scytheFlag.name + ":" + string.Join(",", t.levelInfo.Select(l => l.index)))));

        List<ForgeSettings.ScytheTransformInfo> tree = forge.ScytheTransformTree;
        // The chosen scythe comes first with three levels; after it come two other distinct
        // scythes with two levels each.
        Assert.Equal(3, tree.Count);
        Assert.Same(chosen, tree[0].scytheFlag);
        Assert.Equal(3, tree[0].levelInfo.Count);
        Assert.Equal(2, tree.Skip(1).Select(t => t.scytheFlag).Distinct().Count(f => f != chosen));
        Assert.All(tree.Skip(1), t => Assert.Equal(2, t.levelInfo.Count));

        // Among the levels checked, CanTransform is true only at level 1 for the chosen scythe and
        // at level 0 for the next one.
        Assert.False(tree[0].CanTransform(0));
        Assert.True(tree[0].CanTransform(1));
        Assert.False(tree[0].CanTransform(2));
        Assert.True(tree[1].CanTransform(0));
        Assert.False(tree[1].CanTransform(1));

        // The level info follows the drawn path from the scythe's root.
        string path = chosen.name + "-" + tree[0].levelInfo[1].index + "-" + tree[0].levelInfo[2].index;
        // Level 0 has no transformation info.
        Assert.Equal(path, forge.GetTransformationLevelInfo(tree[0], 2).name);
        Assert.Null(forge.GetTransformationLevelInfo(tree[0], 0));
    }

    [Fact]
    public void CurseCardsDrawnFromASeedAreTheSameAndSpendTheirQuantity()
    {
        StartRun();
        CursesManager curses = CursesManager.singleton;
        Random.InitState(7);
        curses.GenerateTrees();
        List<CursesManager.CurseTreeNode> roots = curses.GetUnlockableCurses();

        // Reseeds the manager, asks for a fresh draw, and fills the roots; the descriptor names,
        // null for an empty root, form the fingerprint.
        string Draw(int seed)
        {
            curses.SetRandomSeed(seed);
            curses.ShouldDrawNewCurses = true;
            curses.AssignCurseToNode(roots);
            return string.Join(",", roots.Select(n => n.Descriptor?.name));
        }
        string first = Draw(5);
        Assert.Equal(first, Draw(5));
        // A draw clears the request flag once it is done.
        Assert.False(curses.ShouldDrawNewCurses);
        // Each root of a branch gets a curse of its own branch (or the common ones) near level 1.
        for (int i = 0; i < roots.Count; i++)
        {
            Assert.StartsWith("Branch" + roots[i].branchIndex + " L", roots[i].Descriptor.name);
            Assert.InRange(roots[i].Descriptor.level, 1, 2);
            // Each drawn card has spent one of its quantity.
            Assert.Equal(roots[i].Descriptor.quantity - 1, roots[i].Descriptor.CurrentQuantity);
        }

        // An unlocked root opens its children and counts for its branch.
        roots[0].isUnlock = true;
        // The per-branch counts come from the isUnlock flags only when this is called.
        curses.UpdateCurseUnlockCount();
        Assert.Equal(1, curses.UnlockedCursesCount[roots[0].branchIndex]);
        Assert.Contains(roots[0].childs[0], curses.GetUnlockableCurses());
        Assert.DoesNotContain(roots[0], curses.GetUnlockableCurses());
    }
    [Fact]
    public void CurseGiverOffersCardsOneIsRerolledAndTheLeftOneTakenWithItsEffect()
    {
        GameObject player = ShopRoom();
        PauseMenu pause = Object.FindObjectOfType<PauseMenu>();
        CurseCardSelectionUI cards = pause.GetComponentInChildren<CurseCardSelectionUI>(true);
        HandleFloat heal = player.GetComponent<AnimaManager>().data.healingAmountHandle;
        // The healing amount is read before the curse is taken, so its growth can be measured.
        float healBefore = heal.GetValue();
        // One reroll is granted so that UIXmenu below has one to spend.
        GameHost.Input("cheat AddCurseReroll 1");

        GameHost.Input("-Horizontal 70");
        GameHost.Input("Interact");
        GameHost.Input("wait 90");
        Assert.True(pause.IsPaused);
        // One card is shown per branch.
        Assert.Equal(ProgressionData.BranchCount, cards.allCards.Count(c => c.gameObject.activeSelf));
        GameHost.Input("UIXmenu");
        GameHost.Input("wait 90");
        // The reroll is spent: its collectible count falls to 0 and one reroll entry is recorded.
        Assert.Equal(0, PlayerData.instance.GetCollectibleCount(0, WeaponsScreens.CurseRerollType));
        Assert.Single(cards.Cursetree.LastRerollInfo.rerollInfoList);

        GameHost.Input("-UIHorizontal");
        // The node is read after moving left and before validating, so it is the card that gets
        // taken.
        CursesManager.CurseTreeNode left = cards.allCards[0].AssociatedNode;
        GameHost.Input("UIValidate");
        GameHost.Input("wait 90");
        Assert.True(left.isUnlock);
        Assert.False(pause.IsPaused);
        // The taken curse raises healing by its level; for example, a level 2 curse on a heal of
        // 10 gives 12.
        Assert.Equal(healBefore + left.Descriptor.level, heal.GetValue());
    }
}
