using System.Collections.Generic;
using System.Reflection;
using Magic.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The lobby's weapon showroom as its prefab holds it: the NPC with its visual and animator, and
    /// under it the showroom menu (module "WeaponShowRoom") with a tab for scythes and one for
    /// spells over every scythe and spell of the forge list. The weapons unlocked are the active
    /// entries of the unlock list, "UnlockableWeapons", that UnlockedItemManager reads.
    /// </summary>
    public static class WeaponsShowRoom
    {
        /// <summary>The first scene's unlock list: the default scythe and the first spell unlocked, the others locked; each entry tagged with its weapon's name, which a contract's modifier unlocks.</summary>
        public static void Register(GameObject managers)
        {
            RandomList unlockable = ScriptableObject.CreateInstance<RandomList>();
            unlockable.name = "UnlockableWeapons";
            foreach (Flag weapon in Weapons())
            {
                unlockable.allAssets.allAssets.Add(new FlagAndWeight { flag = weapon, randomListTags = { weapon.name }, isInactive = weapon != ProgressionData.Scythes[0] && weapon != ProgressionData.Spells[0] });
            }
            managers.GetComponent<UnlockedItemManager>().data.allItemsRandomLists.Add(unlockable);
        }

        private static List<Flag> Weapons()
        {
            List<Flag> weapons = new List<Flag>(ProgressionData.Scythes);
            weapons.AddRange(ProgressionData.Spells);
            return weapons;
        }

        public static WeaponShowRoom_NPC Build(Vector3 position, WeaponShowRoom_NPC.EBehaviour behaviour = WeaponShowRoom_NPC.EBehaviour.NORMAL)
        {
            InputListener listener = WorldElements.Interactable("WeaponShowRoomNPC", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            WeaponShowRoom_NPC npc = root.AddComponent<WeaponShowRoom_NPC>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "WeaponShowRoom";
            typeof(GameplayNPC<GameplayNPCData>).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(npc, data);
            npc.inputListener = listener;
            npc.gpeBehaviour = behaviour;
            npc.anim = root.AddComponent<Animator>();
            npc.influenceTarget = root.AddComponent<LockCameraActivable>();
            GameObject visual = new GameObject("WeaponVisual");
            visual.transform.SetParent(root.transform, false);
            npc.weaponVisual = visual.AddComponent<WeaponVisualBehavior>();
            npc.weaponVisual.weaponImage = new GameObject("WeaponImage").AddComponent<SpriteRenderer>();
            npc.weaponVisual.weaponImage.transform.SetParent(visual.transform, false);
            visual.SetActive(false);
            npc.showRoomUI = Menu(root.transform, Weapons());
            root.SetActive(true);
            return npc;
        }

        private static WeaponShowRoomUI Menu(Transform parent, List<Flag> weapons)
        {
            GameObject go = FirstScene.UI("WeaponShowRoom", parent);
            go.SetActive(false);
            WeaponShowRoomUI menu = go.AddComponent<WeaponShowRoomUI>();
            menu.moduleName = "WeaponShowRoom";
            menu.allDeathWeapons = ScriptableObject.CreateInstance<ASG_Group>();
            List<ASG_Group.Couple> couples = new List<ASG_Group.Couple>();
            foreach (Flag weapon in weapons)
            {
                AttackSetGroup group = ScriptableObject.CreateInstance<AttackSetGroup>();
                group.inGameDescription.inGameName = "Weapons/" + weapon.name;
                group.inGameDescription.inGameIcon = new Sprite { name = weapon.name };
                couples.Add(new ASG_Group.Couple { flag = weapon, data = group });
            }
            menu.allDeathWeapons.allData.flagToDataCouples = couples.ToArray();
            menu.tabsFlagCtg = new List<string> { PlayerPrefab.WeaponCategory, PlayerPrefab.SpellCategory };
            menu.tabs = new List<EncyclopediaTabUI>();
            foreach (string category in menu.tabsFlagCtg)
            {
                EncyclopediaTabUI tab = FirstScene.Module<EncyclopediaTabUI>("Tab" + category, go.transform);
                tab.selectGO = FirstScene.UI("Selected", tab.transform);
                tab.counterText = FirstScene.UI("Counter", tab.transform).AddComponent<TextMeshProUGUI>();
                menu.tabs.Add(tab);
            }
            menu.entriesScrollRect = FirstScene.UI("Scroll", go.transform).AddComponent<ScrollRect>();
            menu.entriesScrollRect.viewport = (RectTransform)FirstScene.UI("Viewport", menu.entriesScrollRect.transform).transform;
            menu.entriesScrollRect.viewport.sizeDelta = new Vector2(400f, 600f);
            menu.entriesScrollRect.content = (RectTransform)FirstScene.UI("Content", menu.entriesScrollRect.viewport).transform;
            menu.content = menu.entriesScrollRect.content;
            menu.slotPrefab = Slot();
            // The player waits while it is open, as the menu maps hold its moves.
            menu.onOpenMenuActions = new GameAction[] { PlayerStateAction.To("Wait") };
            menu.onCloseMenuActions = new GameAction[] { PlayerStateAction.To("NormalMovement") };
            DeathAndBoss.Filled(menu);
            go.SetActive(true);
            // Hidden, it is switched off, as the menu reads the pad only while it is open.
            menu.destroyDisableAfterTime = 0.01f;
            go.SetActive(false);
            return menu;
        }

        /// <summary>A slot: the weapon's name and icon, its lock, its highlight and a visual per rarity.</summary>
        private static GameObject Slot()
        {
            GameObject prefab = FirstScene.UI("WeaponShowRoomSlot", null);
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            WeaponShowRoomSlot slot = prefab.AddComponent<WeaponShowRoomSlot>();
            slot.rectTransform = (RectTransform)prefab.transform;
            slot.rectTransform.sizeDelta = new Vector2(400f, 100f);
            slot.rarityVisual = new GameObject[4];
            for (int i = 0; i < slot.rarityVisual.Length; i++)
            {
                slot.rarityVisual[i] = FirstScene.UI("Rarity" + i, prefab.transform);
            }
            DeathAndBoss.Filled(slot);
            return prefab;
        }
    }
}
