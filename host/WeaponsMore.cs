using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// What the weapon and curse screens hold besides their widgets: the art groups of a curse tree
    /// item and the transformation tree's "Transform" clip with its two animation events.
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

        /// <summary>The transformation tree's "Transform" clip: it refreshes the tree half way and gives the pause menu its input back at its end.</summary>
        public static void TransformClip(ForgeTransformWeaponUI tree)
        {
            UIPlayedAnimation clip = tree.gameObject.AddComponent<UIPlayedAnimation>();
            clip.animator = tree.animator;
            clip.state = "Transform";
            clip.middleEvent = "EffectiveSwitchStat";
            clip.endEvent = "EndSwitchAnimation";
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
