using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the weapon and curse screens hold besides their widgets: the art groups of a curse tree
    /// item, the curse card's "Reroll" clip and the transformation tree's "Transform" clip, each
    /// with its two animation events.
    /// </summary>
    public static class WeaponsMore
    {
        /// <summary>The curse screens' rank and penalty count texts (a format of the number alone) and the card backgrounds of each branch.</summary>
        public static void CurseTerms(CursesTreeUI tree)
        {
            tree.rankTerm = ContractsData.Term("UI/Curses/Rank", "{0}");
            tree.cursesCardSelection.leftPenaltyTerm = ContractsData.Term("UI/Curses/LeftPenalty", "{0}");
            foreach (CurseCardUI card in tree.cursesCardSelection.GetComponentsInChildren<CurseCardUI>(true))
            {
                card.rankTerm = tree.rankTerm;
                card.curseBonusCategoryColor = new CurseCardUI.BackGroundColor[ProgressionData.BranchCount];
                for (int i = 0; i < ProgressionData.BranchCount; i++)
                {
                    card.curseBonusCategoryColor[i] = new CurseCardUI.BackGroundColor { backgroundSprite = new Sprite { name = "CardBranch" + i } };
                }
                card.curseDangerCategoryColor = new CurseCardUI.BackGroundColor { backgroundSprite = new Sprite { name = "CardDanger" } };
            }
        }

        /// <summary>The curse info window's parts that tell the selected curse's bonus, penalty and one more penalty.</summary>
        public static void CurseInfoLinks(CurseItemInfoUI window)
        {
            window.bonusCurseInfo = Link("Bonus", window.transform);
            window.dangerCurseInfo = Link("Danger", window.transform);
            window.additionalDangerCurseInfo = new[] { Link("AdditionalDanger", window.transform) };
        }

        private static CurseItemInfoUI.CurseDestriptorLink Link(string name, Transform window)
        {
            GameObject holder = FirstScene.UI(name, window);
            TMPro.TextMeshProUGUI title = FirstScene.Text("Name", holder.transform);
            return new CurseItemInfoUI.CurseDestriptorLink
            {
                holder = holder,
                curseName = title.gameObject.AddComponent<I2.Loc.Localize>(),
                curseNameText = title,
                curseDescription = FirstScene.UI("Description", holder.transform).AddComponent<I2.Loc.Localize>(),
                curseDescriptionText = FirstScene.Text("DescriptionText", holder.transform),
            };
        }

        /// <summary>A spell's cast, by the spell's level: from the first forged level on, it heals its caster by 5.</summary>
        public static GameAction ByForgeLevel()
        {
            Status_ModifyHealth_Action heal = ScriptableObject.CreateInstance<Status_ModifyHealth_Action>();
            heal.healthValueHandle.defaultValue = 5f;
            GameActionDependingOnForgeLevel byLevel = ScriptableObject.CreateInstance<GameActionDependingOnForgeLevel>();
            byLevel.listActions.Add(new GameActionDependingOnForgeLevel.GameActionByLevel { level = 0 });
            byLevel.listActions.Add(new GameActionDependingOnForgeLevel.GameActionByLevel { level = 1, gameActions = { heal } });
            return byLevel;
        }

        /// <summary>The transformation tree's "Transform" clip: it refreshes the tree half way and gives the pause menu its input back at its end.</summary>
        public static void TransformClip(ForgeTransformWeaponUI tree)
        {
            UIPlayedAnimation clip = tree.gameObject.AddComponent<UIPlayedAnimation>();
            clip.animator = tree.animator;
            clip.state = "Transform";
            clip.middleEvent = "EffectiveSwitchStat";
            clip.endEvent = "EndSwitchAnimation";
        }

        /// <summary>The curse card's "Reroll" clip: it shows the card's new curse half way and gives the cards their input back at its end.</summary>
        public static void RerollClip(CurseCardUI card)
        {
            UIStateAnimation start = card.gameObject.AddComponent<UIStateAnimation>();
            start.animator = card.animator;
            start.parameter = "Reroll";
            start.state = "Reroll";
            start.length = 1f;
            UIPlayedAnimation clip = card.gameObject.AddComponent<UIPlayedAnimation>();
            clip.animator = card.animator;
            clip.state = "Reroll";
            clip.middleEvent = nameof(CurseCardUI.OnRerollUpdateVisual);
            clip.endEvent = nameof(CurseCardUI.OnRerollAnimEnd);
        }

        /// <summary>The curse item's normal and final art: each object and icon a child of the item.</summary>
        public static void CurseArt(CurseItemUI item)
        {
            item.normalCurseArt = Art<CurseItemUI.CurseArtInfo>("Normal", item.transform);
            item.finalCurseArt = Art<CurseItemUI.CurseArtInfo>("Final", item.transform);
        }

        private static T Art<T>(string name, Transform item) where T : new()
        {
            T art = new T();
            Transform folder = FirstScene.UI(name, item).transform;
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(art, FirstScene.UI(field.Name, folder));
                }
                else if (field.FieldType == typeof(Image[]))
                {
                    field.SetValue(art, new[] { FirstScene.UI(field.Name, folder).AddComponent<Image>() });
                }
            }
            return art;
        }
    }
}
