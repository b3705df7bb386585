using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The lobby's run summary as the lobby scene holds it: the NPC beside which the player reads
    /// the statistics of the past runs, and its menu on the lobby's canvas, a page per run and a
    /// page of general statistics.
    /// </summary>
    public static class RunSummary
    {
        public static void BuildLobby()
        {
            Lobby.Build();
            Npc(new Vector3(Lobby.RunSummaryX, 0f, 0f));
        }

        public static RunSummaryNPC Npc(Vector3 position)
        {
            InputListener listener = WorldElements.Interactable("RunSummaryNPC", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            RunSummaryNPC npc = root.AddComponent<RunSummaryNPC>();
            npc.inputListener = listener;
            // Its own menu is its field; no prompt module (names left empty as the asset serializes them).
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "";
            typeof(GameplayNPC<GameplayNPCData>).GetField("data", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(npc, data);
            npc.runSummaryModuleUI = Menu(FirstScene.UI("LobbyCanvas", root.transform, typeof(Canvas)).transform);
            npc.influenceTarget = root.AddComponent<LockCameraActivable>();
            npc.bookTarget = new GameObject("BookTarget");
            npc.bookTarget.transform.SetParent(root.transform, false);
            npc.bookTarget.transform.localPosition = new Vector3(-1f, 1.5f, 0f);
            root.SetActive(true);
            return npc;
        }

        private static RunSummaryModuleUI Menu(Transform canvas)
        {
            RunSummaryModuleUI menu = FirstScene.Module<RunSummaryModuleUI>("RunSummary", canvas);
            menu.moduleName = "RunSummary";
            // The menu maps hold the moves the summary reads (Horizontal, Skill), so the player waits while it is open.
            menu.onOpenMenuActions = new GameAction[] { PlayerStateAction.To("Wait") };
            menu.onCloseMenuActions = new GameAction[] { PlayerStateAction.To("NormalMovement") };
            menu.onSwitchPageActions = new GameAction[0];
            DeathAndBoss.Filled(menu);
            DeathAndBoss.RunStatistics(menu.statsPanel);
            DeathAndBoss.GeneralStatistics(menu.generalStatsPanel);
            // Hidden, it is switched off, as the menu reads the pad only while it is open.
            menu.destroyDisableAfterTime = menu.fadeDuration;
            menu.gameObject.SetActive(false);
            return menu;
        }
    }
}
