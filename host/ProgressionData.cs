/*
 * Builds in code, as fresh in-memory ScriptableObjects, the settings that curses, the forge,
 * permanent upgrades and difficulty read, and hands them to their singletons, to Resources and to
 * the save database. Register is the entry point. It builds the curse list and tree settings,
 * fills ForgeSettings, lists the weapon flags for the console, and builds the permanent upgrades
 * and the difficulties. Scythes, Spells, Difficulties and savedModifiers are static state made
 * once and reused on later calls, while every other asset is rebuilt on each Register. Forge must
 * run before anything reads Scythes or Spells, because it calls WeaponFlags, which first creates
 * those lists.
 */
using System.Collections.Generic;
using System.Linq;
using Magic.Core;
using Magic.Helpers;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The plainest data that curses, the forge, permanent upgrades and difficulty read: names and
    /// numbers only, no content. The settings assets are registered in Resources by their type name.
    /// </summary>
    public static class ProgressionData
    {
        /// <summary>
        /// The count of curse branches. Curses makes one group per branch and Tree makes one
        /// main-branch setting per branch, both named "Branch" plus the index, so the two stay
        /// matched.
        /// </summary>
        public const int BranchCount = 3;
        /// <summary>
        /// Each branch gets bonus curses for levels 1 to LevelCount plus one final curse, so 8 per
        /// branch. The danger group spans levels 0 to LevelCount, three curses each, so 24.
        /// </summary>
        public const int LevelCount = 7;
        public const float DashBlastRadius = 3f;
        public const float DashBlastDamage = 5f;

        /// <summary>
        /// Set on every Register to a newly built list, which is also handed to
        /// CursesSettings.Instance.
        /// </summary>
        public static CursesList CurseList { get; private set; }
        public static CursesTreeGenerationData TreeSettings { get; private set; }
        public static PermanentUpgradeListData Upgrades { get; private set; }
        public static DifficultySystemData Difficulties { get; private set; }
        /// <summary>
        /// Null until WeaponFlags first runs. Forge and the flag loop in Register index into it, so
        /// nothing may read it before WeaponFlags.
        /// </summary>
        public static List<Flag> Scythes { get; private set; }
        public static List<Flag> Spells { get; private set; }

        /// <summary>The difficulties' and easy mode's modifiers, which the slot's save names.</summary>
        private static readonly List<GlobalDataModifier> savedModifiers = new List<GlobalDataModifier>();

        /// <summary>
        /// Apart from the weapon flags and the difficulties, each call replaces every asset with
        /// new instances. The singletons are filled before Resources.Register, so a lookup by type
        /// name finds the filled settings.
        /// </summary>
        public static void Register()
        {
            CurseList = Curses();
            CursesSettings.Instance.currentCursesList = CurseList;
            Resources.Register(nameof(CursesSettings), CursesSettings.Instance);
            TreeSettings = Tree();

            // Forge calls WeaponFlags, which is what makes Scythes and Spells non-null for the
            // Concat below. Moving the flag loop above this line would throw in Concat.
            Forge(ForgeSettings.Instance);
            Resources.Register(nameof(ForgeSettings), ForgeSettings.Instance);
            // The flags that the cheat console finds by name.
            FlagToPooledList flags = Asset<FlagToPooledList>(nameof(FlagToPooledList));
            // There are seven entries, the four scythes followed by the three spells. Only the
            // flag is set in each entry, and its asset fields keep their defaults.
            foreach (Flag flag in Scythes.Concat(Spells))
            {
                flags.allFlagData.Add(new FlagToPooledList.FlagAndAssets { flag = flag });
            }
            Resources.Register(nameof(FlagToPooledList), flags);
            Upgrades = PermanentUpgrades();
            // The difficulties are made once, as a build holds them, and their modifiers put in the
            // save database, so a save names them by ID and finds these same modifiers again in
            // that boot or the next.
            if (Difficulties == null)
            {
                // Difficulty fills savedModifiers through SavedModifier. Because it runs only
                // while Difficulties is null, the list gets its four modifiers (easy mode plus
                // three difficulties) once, not once per Register.
                Difficulties = Difficulty();
            }
            // This runs on every Register. The Contains check stops repeated calls from adding the
            // same modifier to the database twice.
            foreach (GlobalDataModifier modifier in savedModifiers)
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(modifier))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(modifier);
                }
            }
        }

        /// <summary>
        /// Every asset in this file comes from here. Each call makes a distinct instance even when
        /// the name repeats, so names such as a status's type name can be shared by different
        /// objects.
        /// </summary>
        private static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static CursesList Curses()
        {
            CursesList list = Asset<CursesList>("CursesList");
            // Index 0 holds the five hit statuses and index 1 holds the eleven other statuses.
            GenericStatusData[][] statuses = Statuses();
            // The common group is only named, and no curse is ever added to it.
            list.commonCurses = new CursesList.CursesSubGroup { groupName = "Common" };
            for (int branch = 0; branch < BranchCount; branch++)
            {
                CursesList.CursesSubGroup group = new CursesList.CursesSubGroup { groupName = "Branch" + branch };
                // Mathf.Min(branch, 1) gives branch 0 the hit statuses, while branches 1 and 2
                // share the other statuses.
                GenericStatusData[] given = statuses[Mathf.Min(branch, 1)];
                // Enough of each level for the branch's ten nodes, the deeper ones drawing lower levels.
                for (int level = 1; level <= LevelCount; level++)
                {
                    // The index steps by LevelCount + 1 = 8 per branch, so each branch continues
                    // where the last left off in the array. Branch 0 level 1 takes index 0
                    // (Critical). Branch 1 level 1 takes 8 % 11 = 8 (the weapon-levels status).
                    // Branch 2 level 1 takes 16 % 11 = 5 (Tori).
                    group.bonusCurses.Add(Curse(group.groupName + " L" + level, level, 3, false, given[(branch * (LevelCount + 1) + level - 1) % given.Length]));
                }
                // The final curse takes the index just after level LevelCount, so a branch's eight
                // curses use consecutive indexes. For branch 0 that is 7 % 5 = 2, the close-enemy
                // status.
                group.bonusCurses.Add(Curse(group.groupName + " Final", LevelCount, 3, true, given[(branch * (LevelCount + 1) + LevelCount) % given.Length]));
                list.branchesCurses.Add(group);
            }
            list.dangerCurses = new CursesList.CursesSubGroup { groupName = "Danger" };
            // Every enemy heals a point of life a second.
            Status_ModifyHealth_Action heal = Asset<Status_ModifyHealth_Action>("EnemyHeal");
            // With the one-second tickInterval set below, this gives 1 life per second.
            heal.healthValueHandle.defaultValue = 1f;
            Statu_GameActionOverTimeData regeneration = Status<Statu_GameActionOverTimeData>(s => { s.tickInterval = 1f; s.onTickActions = new GameAction[] { heal }; });
            // The third penalty of each level also drops a level of one of the player's weapons.
            GameAction[] defective = { Asset<DefectiveUpgradeGameAction>("DefectiveUpgrade") };
            // Levels run from 0 to LevelCount inclusive, so there are eight levels with three
            // variants each. The level-0 penalties lower the heal by 0.
            for (int level = 0; level <= LevelCount; level++)
            {
                // As many penalties a level as the cards a danger node offers.
                foreach (string variant in new[] { "", " B", " C" })
                {
                    // These names start with "Danger", which is what makes Curse build them as
                    // penalties. They get a negative heal and a global status for enemies instead
                    // of a status for the player.
                    list.dangerCurses.bonusCurses.Add(Curse("Danger L" + level + variant, level, 3, false, regeneration));
                }
                // The last curse added is the " C" variant of this level. Its empty actions are
                // replaced by the one defective array, which all eight levels share.
                list.dangerCurses.bonusCurses[list.dangerCurses.bonusCurses.Count - 1].actions = defective;
            }
            // Nullify does not start with "Danger", so it takes the bonus path: the heal changes
            // by +0, and the null status leaves statusAndChances empty. Its quantity is 99 against
            // 3 for every other curse.
            list.nullifyCurse = Curse("Nullify", 0, 99, false, null);
            return list;
        }

        /// <summary>
        /// A curse of the level: a bonus raises the heal of a charge of anima by the level and
        /// gives the player its status, a penalty lowers the heal by the level and gives its
        /// status to every enemy.
        /// </summary>
        private static CursesList.CurseDescriptor Curse(string name, int level, int quantity, bool final, GenericStatusData status)
        {
            // Penalty comes from the name prefix alone, so any name beginning with "Danger" is
            // built as a penalty whatever the other arguments are.
            bool penalty = name.StartsWith("Danger");
            GlobalDataModifier effect = Asset<GlobalDataModifier>(name);
            GlobalDataModifier.VariableModifier heal = new GlobalDataModifier.VariableModifier { touchedVariable = "AnimaManagerData/AnimaHealingAmount" };
            // For example, "Danger L3 B" gives -3 and "Branch1 L3" gives +3.
            heal.floatVariable.value = penalty ? -level : level;
            effect.modifiers.Add(heal);
            CursesList.CurseDescriptor curse = new CursesList.CurseDescriptor
            {
                name = name,
                inGameName = ContractsData.Term("Curses/" + name, name),
                inGameDescription = ContractsData.Term("Curses/" + name + "_Desc", (penalty ? "Anima heals less: -" : "Anima heals more: +") + level),
                level = level,
                quantity = quantity,
                isFinalCurse = final,
                modifiers = new[] { effect },
                statusAndChances = status == null || penalty ? new List<CursesList.CurseDescriptor.StatusAndChance>() : new List<CursesList.CurseDescriptor.StatusAndChance> { new CursesList.CurseDescriptor.StatusAndChance { statusData = status } },
                globalStatus = penalty ? new[] { new GlobalStatusManager.GlobalStatusAndFilter { status = status, controllerTypes = new List<string> { "Enemy" } } } : new GlobalStatusManager.GlobalStatusAndFilter[0],
                actions = new GameAction[0],
                // The keyword that the card's info panel explains: the heal of a charge of anima.
                keywordInfoType = new List<KeywordCurseInfoPanelUI.CurseInfoType> { KeywordCurseInfoPanelUI.CurseInfoType.AnimaHeal },
            };
            // The same id at each boot, as the asset holds it.
            ContractsData.Set(curse, "curseDescriptorIndex", "Curse_" + name);
            return curse;
        }

        /// <summary>
        /// The statuses that the bonus curses give in turn: the first branch's raise the damage of
        /// the player's hits, the other branches' are the other statuses.
        /// </summary>
        private static GenericStatusData[][] Statuses()
        {
            // The one +5 damage modifier is shared by the close-enemy, immobile, weapon-level and
            // weapon-type statuses. Changing its value changes all of them.
            GlobalDataModifier damage = Asset<GlobalDataModifier>("CurseDamage");
            GlobalDataModifier.VariableModifier bonus = new GlobalDataModifier.VariableModifier { touchedVariable = "AttackData/Damage" };
            bonus.floatVariable.value = 5f;
            damage.modifiers.Add(bonus);
            // The add and remove actions point at the same modifier object, so the remove undoes
            // exactly what the add applied.
            AddGlobalDataModifierAction addDamage = Asset<AddGlobalDataModifierAction>("AddCurseDamage");
            addDamage.modifier = damage;
            RemoveGlobalDataModifierAction removeDamage = Asset<RemoveGlobalDataModifierAction>("RemoveCurseDamage");
            removeDamage.modifier = damage;
            // The barrier stacks up to three. The same instance is also given on each dash by the
            // OnDash status below.
            BarrierStatuData barrier = Status<BarrierStatuData>(s => { s.gameActionWhenBarrier = new UpdatableGameActionGroup(); s.maxStackForThisStatusHandle.defaultValue = 3; });
            IncreaseDamageAgainstSpecificTagStatusGameAction tagged = Asset<IncreaseDamageAgainstSpecificTagStatusGameAction>("AgainstEnemies");
            tagged.tag = "Enemy";
            tagged.flatDamageIncrease = 2f;
            IncreaseDamageDependingOnDistanceStatuGameAction near = Asset<IncreaseDamageDependingOnDistanceStatuGameAction>("Near");
            near.distance = 3f;
            near.flatDamageIncrease = 2f;
            IncreaseDamageFlatStatusGameAction flat = Asset<IncreaseDamageFlatStatusGameAction>("Flat");
            flat.flatDamage.defaultValue = 2f;
            // Each hit taken adds a stack, which the next hit spends on more damage.
            Statu_GameActionOverTimeData riposte = Status<Statu_GameActionOverTimeData>(s => s.maxStackForThisStatusHandle.defaultValue = 3);
            IncreaseNextAttackDamageStatusGameAction next = Asset<IncreaseNextAttackDamageStatusGameAction>("NextAttack");
            next.scaleWithStackAmount = true;
            next.flatDamageIncrease = 5f;
            RemoveStacksStatusGameAction spend = Asset<RemoveStacksStatusGameAction>("SpendStacks");
            spend.removeAllStacks = true;
            // Riposte's received-hit action gives riposte itself, so the status has to exist
            // before its action arrays are set.
            riposte.onReceiveHitActions = new GameAction[] { RunRooms.Give(riposte) };
            // In the array, the stack-scaled bonus and the stack action come before the action
            // that removes all stacks.
            riposte.onHitActions = new GameAction[] { next, Asset<IncreaseDamageStackStatusGameAction>("Stack"), spend };
            IncreaseDamageConfusedHitStatusGameAction confused = Asset<IncreaseDamageConfusedHitStatusGameAction>("Confused");
            confused.rangeForRandomHandle.defaultValue = 0.1f;
            IncreaseDamageMasterStrikeGameAction master = Asset<IncreaseDamageMasterStrikeGameAction>("MasterStrike");
            master.masterStrikeBonusDamageHandle.defaultValue = 2f;
            IncreaseDamageBasedOnMaxHpStatusGameAction life = Asset<IncreaseDamageBasedOnMaxHpStatusGameAction>("Life");
            life.ratioHandle.defaultValue = 0.02f;
            // These are the five hit statuses. The last two are both Statu_GameActionOverTimeData,
            // so they share an asset name with each other, with riposte and with the regeneration
            // status.
            GenericStatusData[] hits =
            {
                Status<CriticalStatuData>(null),
                Status<SharpeningStatuData>(s => Boost(s, 3f)),
                Status<AddModifierWhenEnemyIsCloseData>(s => { s.activationDistance = 3f; s.modifier = damage; }),
                Status<Statu_GameActionOverTimeData>(s => s.onHitActions = new GameAction[] { Asset<IncreaseDamageFirstStrikeStatusGameAction>("FirstStrike"), Asset<IncreaseDamageFinalStrikeStatusGameAction>("FinalStrike"), Asset<IncreaseDamageEnnemyStunnedStatusGameAction>("Stunned"), Asset<IncreaseDamageCounterHitStatusGameAction>("CounterHit"), Asset<IncreaseDamagePercentHitStatusGameAction>("PercentHit"), Asset<IncreaseDamageBackstabStatusGameAction>("Backstab"), tagged, near }),
                Status<Statu_GameActionOverTimeData>(s => s.onHitActions = new GameAction[] { Asset<IncreaseDamageBasedOnAnimaStatusGameAction>("Anima"), life, Asset<IncreaseDamageWhenLowLifeStatusGameAction>("LowLife"), flat, confused, master }),
            };
            // The order of these eleven entries decides which status each branch-1 and branch-2
            // curse draws, through the modulo index in Curses.
            GenericStatusData[] others =
            {
                barrier,
                Status<DashHitStatuData>(s => Boost(s, 1f)),
                Status<SwapHitStatuData>(s => Boost(s, 2f)),
                Status<RevengeHitStatuData>(s => Boost(s, 3f)),
                Status<MasterOfDeathStatuData>(s => s.type = MasterOfDeathStatuData.MasterOfDeathType.OnlyOnce),
                Status<ToriStatuData>(null),
                Status<OnDashStatusData>(s => s.onDashActions = new GameAction[] { RunRooms.Give(barrier), DashBlast() }),
                Status<LaunchActionWhenImmobileStatusData>(s => { s.timeBeforeImmobile = 1f; s.onImmobile = new GameAction[] { addDamage }; s.onMove = new GameAction[] { removeDamage }; }),
                Status<AddModifierDependingOnWeaponLevelsStatusData>(s => s.modifier = damage),
                Status<AddModifierDependingWeaponTypesStatusData>(s => s.modifier = damage),
                riposte,
            };
            // The array order has to match the Mathf.Min(branch, 1) lookup in Curses.
            return new[] { hits, others };
        }

        /// <summary>A dash hits every enemy within DashBlastRadius of the player.</summary>
        private static DamageAllEnemiesInRadiusGameAction DashBlast()
        {
            // This is a new asset on each call; Statuses calls it once, for the OnDash status.
            DamageAllEnemiesInRadiusGameAction blast = Asset<DamageAllEnemiesInRadiusGameAction>("DashBlast");
            blast.damageRadius = DashBlastRadius;
            blast.damage = DashBlastDamage;
            return blast;
        }

        /// <summary>
        /// The asset is named after its type, and a null set leaves every field at its default.
        /// </summary>
        private static T Status<T>(System.Action<T> set) where T : GenericStatusData
        {
            T status = Asset<T>(typeof(T).Name);
            set?.Invoke(status);
            return status;
        }

        /// <summary>A damage bonus that lasts <paramref name="seconds"/> from the stack that starts it.</summary>
        private static void Boost(ModifyDamageStatuData status, float seconds)
        {
            // The boost lasts 1 second for the dash hit, 2 for the swap hit and 3 for the revenge
            // hit and sharpening.
            status.timeBeforeEffectFade = seconds;
            // Only sharpening keeps its effect once the bonus is applied; every other boost
            // resets.
            status.resetEffectAfterBonusApplied = !(status is SharpeningStatuData);
            status.updatableGameactionDuringBoost = new UpdatableGameActionGroup();
        }

        private static CursesTreeGenerationData Tree()
        {
            CursesTreeGenerationData tree = Asset<CursesTreeGenerationData>("CursesTreeGenerationData");
            tree.curseMainBranchSettings = new List<CursesTreeGenerationData.CurseMainBranchSettings>();
            for (int branch = 0; branch < BranchCount; branch++)
            {
                // The direction runs from -1 to 1 across the branches: branch 0 gets -1, branch 1
                // gets 0 and branch 2 gets 1.
                tree.curseMainBranchSettings.Add(new CursesTreeGenerationData.CurseMainBranchSettings { branchName = "Branch" + branch, direction = branch - 1 });
            }
            // Both color arrays hold exactly three entries, one per branch at the present
            // BranchCount.
            tree.branchColor = new[] { Color.red, Color.green, Color.blue };
            tree.branchBackgroundColor = new[] { Color.red, Color.green, Color.blue };
            // Three penalty cards are offered when a danger node is taken.
            tree.dangerChoiceCountHandle = new HandleInt(3, "DangerChoiceCountHandle", typeof(CursesTreeGenerationData));
            return tree;
        }

        private static void Forge(ForgeSettings forge)
        {
            WeaponUpgradesList upgrades = Asset<WeaponUpgradesList>("WeaponUpgradesList");
            upgrades.weaponTransformationData = Asset<WeaponTransformationData>("WeaponTransformationData");
            upgrades.weaponTransformationData.weaponInfo = new List<WeaponTransformationData.WeaponTransformationInfo>();
            forge.alternativeScytheList = Asset<RandomList>("AlternativeScythes");
            // This must come before the loops, which index Scythes[0..3] and Spells[0..2]. The
            // counts of 4 and 3 here must match the counts WeaponFlags creates.
            WeaponFlags();
            for (int i = 0; i < 4; i++)
            {
                Flag scythe = Scythes[i];
                ContractsData.Term("Weapons/" + scythe.name, "Scythe " + (i + 1));
                ContractsData.Term("Weapons/" + scythe.name + "_Desc", "Two strikes in a row; held, a charged strike.");
                upgrades.weaponsUpgrades.Add(scythe, Weapon(CursesList.CurseDescriptor.CurseRarity.Common, scythe.name));
                // Transforms with depth 2 gives two transformations, each with two of its own, so
                // six entries per scythe.
                upgrades.weaponTransformationData.weaponInfo.Add(new WeaponTransformationData.WeaponTransformationInfo { weaponFlag = scythe, nextLevelTransform = Transforms(scythe.name, 2) });
                // Scythe0 becomes the default scythe below and is left out of the alternatives.
                // Scythes 1 to 3 enter the random list, each tagged with its own name.
                if (i > 0)
                {
                    forge.alternativeScytheList.allAssets.allAssets.Add(new FlagAndWeight { flag = scythe, randomListTags = { scythe.name } });
                }
            }
            forge.defaultScythe = Scythes[0];
            for (int i = 0; i < 3; i++)
            {
                Flag spell = Spells[i];
                ContractsData.Term("Weapons/" + spell.name, "Spell " + (i + 1));
                ContractsData.Term("Weapons/" + spell.name + "_Desc", "A cast for mana; forged, each cast heals 5 life.");
                // The spell index is cast directly to a rarity, so spells 0, 1 and 2 take the
                // enum's first three values.
                upgrades.weaponsUpgrades.Add(spell, Weapon((CursesList.CurseDescriptor.CurseRarity)i, spell.name));
            }
            forge.currentUpgradeList = upgrades;
            forge.weaponRecyclePrices = Asset<WeaponRecycleData>("WeaponRecycleData");
            // The weapon details count the damage that a weapon's upgrades add.
            GlobalDataModifier.VariableModifier damage = new GlobalDataModifier.VariableModifier { touchedVariable = "AttackData/Damage" };
            forge.watchedVariable = new[] { new ForgeSettings.ForgeVariableToWatch { watchedVariable = damage, variableTerm = "UI/Forge/Damage" } };
        }

        /// <summary>
        /// The weapon flags are made once, as a build holds them, and put in the save database, so
        /// a save names them by ID and finds these same flags again in that boot or the next.
        /// </summary>
        public static void WeaponFlags()
        {
            // Only Scythes is tested, because Spells is always created in the same block. Later
            // calls keep these same flag objects.
            if (Scythes == null)
            {
                Scythes = new List<Flag>();
                Spells = new List<Flag>();
                for (int i = 0; i < 4; i++)
                {
                    // The names Scythe0 to Scythe3 and Spell0 to Spell2 become the weapon term
                    // keys and random-list tags in Forge.
                    UniqueFlag scythe = Asset<UniqueFlag>("Scythe" + i);
                    scythe.category = PlayerPrefab.WeaponCategory;
                    Scythes.Add(scythe);
                }
                for (int i = 0; i < 3; i++)
                {
                    UniqueFlag spell = Asset<UniqueFlag>("Spell" + i);
                    spell.category = PlayerPrefab.SpellCategory;
                    Spells.Add(spell);
                }
            }
            // This runs on every call, and the Contains check keeps the save database free of
            // duplicate flags.
            foreach (Flag flag in Scythes.Concat(Spells))
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(flag))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(flag);
                }
            }
        }

        /// <summary>A weapon's upgrades, its drop entries in random lists tagged with its name.</summary>
        private static WeaponUpgradesList.WeaponInfo Weapon(CursesList.CurseDescriptor.CurseRarity rarity, string randomListTag)
        {
            // Each weapon gets three upgrade entries, all left at their defaults.
            return new WeaponUpgradesList.WeaponInfo
            {
                rarity = rarity,
                associatedRandomListTag = randomListTag,
                upgrades = new[] { new WeaponUpgradesList.UpgradeInfo(), new WeaponUpgradesList.UpgradeInfo(), new WeaponUpgradesList.UpgradeInfo() },
            };
        }

        /// <summary>Two transformations at each level, <paramref name="depth"/> levels deep.</summary>
        private static List<WeaponTransformationData.WeaponTransformLevelInfo> Transforms(string name, int depth)
        {
            List<WeaponTransformationData.WeaponTransformLevelInfo> list = new List<WeaponTransformationData.WeaponTransformLevelInfo>();
            // Testing depth in the loop condition ends the recursion: depth 0 returns an empty
            // list. With "X" and depth 2 the names are X-0, X-0-0, X-0-1, X-1, X-1-0 and X-1-1.
            for (int i = 0; depth > 0 && i < 2; i++)
            {
                string childName = name + "-" + i;
                list.Add(new WeaponTransformationData.WeaponTransformLevelInfo { name = childName, nextLevelTransform = Transforms(childName, depth - 1) });
            }
            return list;
        }

        private static PermanentUpgradeListData PermanentUpgrades()
        {
            PermanentUpgradeListData list = Asset<PermanentUpgradeListData>("PermanentUpgradeListData");
            // Three experience thresholds, 100, 200 and 300, to reach the next levels.
            list.xptoGoToNextLevelList = new List<int> { 100, 200, 300 };
            list.obsoleteModifier = new GlobalDataModifier[0];
            list.giftPerElevatorLevel = new List<ElevatorGiftPackBehaviour.GiftPack>();
            IncreaseGoldGainUpgrade gold = Asset<IncreaseGoldGainUpgrade>("GoldGain10");
            gold.upgradeLevel = 1;
            gold.increaseGoldGainPercentage = 10;
            gold.descriptionTerm = ContractsData.Term("PermanentUpgrades/GoldGain10", "Gold gain +10%");
            AddGlobalDataModifierPermanentUpgrade modifier = Asset<AddGlobalDataModifierPermanentUpgrade>("Modifier");
            modifier.upgradeLevel = 2;
            modifier.unique = true;
            modifier.modifier = Asset<GlobalDataModifier>("PermanentModifier");
            modifier.descriptionTerm = ContractsData.Term("PermanentUpgrades/Modifier", "A lasting bonus");
            IncreaseGoldGainUpgrade moreGold = Asset<IncreaseGoldGainUpgrade>("GoldGain25");
            moreGold.upgradeLevel = 3;
            moreGold.increaseGoldGainPercentage = 25;
            moreGold.descriptionTerm = ContractsData.Term("PermanentUpgrades/GoldGain25", "Gold gain +25%");
            moreGold.overrideOtherUpgrade = true;
            // The 25% gold upgrade at level 3 names the 10% one as the upgrade it overrides.
            moreGold.upgradeToOverride = new PermanentUpgrade[] { gold };
            // From level 2 the shop discounts one of its items.
            ShopPromotionUpgrade promotion = Asset<ShopPromotionUpgrade>("ShopPromotion");
            promotion.upgradeLevel = 2;
            promotion.descriptionTerm = ContractsData.Term("PermanentUpgrades/ShopPromotion", "The shop discounts an item");
            // A chance of 100 is paired with the level-2 promotion upgrade above.
            list.shopPromoChance = 100f;
            // From level 2 the lobby's boss elevator takes the player straight to the world's boss,
            // and each run starts with a bag of money at the player's feet.
            BossElevatorUpgrade boss = Asset<BossElevatorUpgrade>("BossElevator");
            boss.upgradeLevel = 2;
            // The destination's level name is RunData.WorldName, and both the boss name and the
            // chunk name are "Boss".
            boss.data = new BossElevatorSelectionUI.BossElevatorData { bossName = "Boss", levelName = RunData.WorldName, chunkName = "Boss" };
            boss.descriptionTerm = ContractsData.Term("PermanentUpgrades/BossElevator", "The lobby's boss elevator goes straight to the boss");
            GiveItemPermaUpgrade bag = Asset<GiveItemPermaUpgrade>("StartingBag");
            bag.upgradeLevel = 2;
            bag.amount = 1;
            bag.itemToGive = new Magic.Packages.MagicLoading.Runtime.Loading.MagicAsset(EconomyScene.SoulBagKey);
            bag.descriptionTerm = ContractsData.Term("PermanentUpgrades/StartingBag", "Each run starts with a bag of money");
            // All six upgrades are listed here; the promotion, boss elevator and bag share upgrade
            // level 2.
            list.upgradeList = new List<PermanentUpgrade> { gold, modifier, moreGold, promotion, boss, bag };
            return list;
        }

        /// <summary>
        /// A modifier that the chosen difficulty holds: it lasts until another is chosen, so it is
        /// kept in the slot's save and back after a reboot.
        /// </summary>
        private static GlobalDataModifier SavedModifier(string name)
        {
            // Because the modifier goes into savedModifiers, Register puts it into the save
            // database. Difficulty runs only once per process, so each modifier is added only
            // once.
            GlobalDataModifier modifier = Asset<GlobalDataModifier>(name);
            modifier.permanentModifier = true;
            savedModifiers.Add(modifier);
            return modifier;
        }

        private static DifficultySystemData Difficulty()
        {
            DifficultySystemData data = Asset<DifficultySystemData>("DifficultySystemData");
            data.easyModeData = Asset<EasyModeDifficultyData>("EasyModeDifficultyData");
            data.easyModeData.title = ContractsData.Term("Difficulty/Easy", "Easy mode");
            data.easyModeData.desc = ContractsData.Term("Difficulty/Easy_Desc", "The enemies are weaker");
            // While easy mode is chosen the enemies have half their life.
            AddGlobalDataModifierAction weaker = Asset<AddGlobalDataModifierAction>("AddEasyMode");
            weaker.modifier = SavedModifier("EasyMode");
            GlobalDataModifier.VariableModifier halfLife = new GlobalDataModifier.VariableModifier { touchedVariable = "GenericHealthManagerData/Max Life", variableTagsFilter = { EnemyPrefab.LifeTag } };
            halfLife.floatVariable.operation = GlobalDataModifier.NumericOperation.Multiplication;
            // The operation is Multiplication with a value of -50, applied only to variables
            // carrying EnemyPrefab.LifeTag.
            halfLife.floatVariable.value = -50f;
            weaker.modifier.modifiers.Add(halfLife);
            RemoveGlobalDataModifierAction stronger = Asset<RemoveGlobalDataModifierAction>("RemoveEasyMode");
            // The remove action holds the same modifier object as the add, so leaving easy mode
            // takes off exactly what choosing it added.
            stronger.modifier = weaker.modifier;
            EasyModeDifficultyData.Actions tier = new EasyModeDifficultyData.Actions { onEffectActions = { weaker }, onModeUnchoosedActions = { stronger } };
            // The one tier appears as the single entry of eachDeathActions.
            // ApplyEffectOnChoosedActions is set, and the effect's ID is 0.
            data.easyModeData.easyModeEffects.Add(new EasyModeDifficultyData.EffectData { ID = 0, applyEffectOnChoosedActions = true, eachDeathActions = { tier }, descriptionTerm = ContractsData.Term("Difficulty/Easy_Effect", "Enemies have half their life") });
            for (int i = 0; i < 3; i++)
            {
                AddGlobalDataModifierAction add = Asset<AddGlobalDataModifierAction>("AddDifficulty" + i);
                add.modifier = SavedModifier("Difficulty" + i);
                // Each difficulty above the base gives the enemies half their life more.
                GlobalDataModifier.VariableModifier life = new GlobalDataModifier.VariableModifier { touchedVariable = "GenericHealthManagerData/Max Life", variableTagsFilter = { EnemyPrefab.LifeTag } };
                life.floatVariable.operation = GlobalDataModifier.NumericOperation.Multiplication;
                // The multiplier grows by 50 per difficulty: 0, 50 and 100. For i = 1 the
                // description reads "Enemies have 50% more life".
                life.floatVariable.value = 50f * i;
                add.modifier.modifiers.Add(life);
                add.modifier.description = "Enemies have " + 50 * i + "% more life";
                RemoveGlobalDataModifierAction remove = Asset<RemoveGlobalDataModifierAction>("RemoveDifficulty" + i);
                remove.modifier = add.modifier;
                DifficultySystemData.DifficultyEffect effect = new DifficultySystemData.DifficultyEffect();
                effect.actionsToLaunch.Add(add);
                effect.onUnselectActions.Add(remove);
                // The first difficulty is the base one: it changes nothing.
                data.difficulties.Add(new DifficultySystemData.Difficulty { ID = i, difficultyTitleTerm = ContractsData.Term("Difficulty/" + i, "Difficulty " + i), difficultyDescTerm = ContractsData.Term("Difficulty/" + i + "_Desc", i == 0 ? "The base difficulty" : "Difficulty level " + i), effects = new List<DifficultySystemData.DifficultyEffect>(i == 0 ? new DifficultySystemData.DifficultyEffect[0] : new[] { effect }) });
            }
            return data;
        }
    }
}
