using System.Collections.Generic;
using I2.Loc;
using Magic.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The lobby's way into a run as its scene holds it: the elevator to the run's first level and,
    /// before it, the kiosk where the run's contracts are picked (one at least, two at most);
    /// validating them with Pause sends the player into the elevator. The contracts are the first
    /// scene's data of the before-elevator manager.
    /// </summary>
    public static class LobbyElevator
    {
        /// <summary>The contracts offered: one of each list a pick.</summary>
        public static List<BeforeElevatorContractData> Contracts { get; } = new List<BeforeElevatorContractData>();

        /// <summary>Gives the before-elevator manager its data: two lists of one contract each; a reroll costs 50 gold.</summary>
        public static void Register(GameObject managers)
        {
            if (Contracts.Count == 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    BeforeElevatorContractData contract = ScriptableObject.CreateInstance<BeforeElevatorContractData>();
                    contract.name = "RunContract" + i;
                    ContractsData.Set(contract, "guid", contract.name);
                    ContractsData.Set(contract, "hasQuest", false);
                    ContractsData.Set(contract, "effects", ScriptableObject.CreateInstance<BeforeElevatorContractEffectData>());
                    ContractsData.Set(contract, "contractLocKey", ContractsData.Term("BeforeElevator/" + contract.name, "Contract " + i));
                    Contracts.Add(contract);
                }
            }
            foreach (BeforeElevatorContractData contract in Contracts)
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(contract))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(contract);
                }
            }
            BeforeElevatorData data = ScriptableObject.CreateInstance<BeforeElevatorData>();
            List<RandomListContainer> lists = new List<RandomListContainer>();
            foreach (BeforeElevatorContractData contract in Contracts)
            {
                RandomList list = ScriptableObject.CreateInstance<RandomList>();
                list.allAssets.allAssets.Add(new BE_ContractAndWeight { item = contract });
                lists.Add(new RandomListContainer { randomL = list });
            }
            ContractsData.Set(data, "possiblesQuestsByDifficulty", lists);
            managers.GetComponent<BeforeElevatorManager>().data = data;
        }

        /// <summary>The elevator at x and its kiosk four steps before it.</summary>
        public static void Build(Transform room, float x)
        {
            LevelTransitionBehaviour elevator = RunFlowElevator.Build(room, new Vector3(x, 0f, 0f));
            elevator.transitionType = LevelTransitionBehaviour.TransitionType.FirstLevel;
            // The elevator is entered through its kiosk only.
            elevator.listerner.enabled = false;

            GameObject root = WorldDialogs.TalkingNpc("BeforeElevatorGPE", new Vector3(x - 4f, 0f, 0f), NPCDialogManagerBehaviour.ActivationType.GameplayNPC).gameObject;
            BeforeElevatorGPE kiosk = root.AddComponent<BeforeElevatorGPE>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "";
            ContractsData.Set(kiosk, "data", data);
            kiosk.inputListener = root.GetComponentInChildren<InputListener>();
            kiosk.dialogManagerBehaviour = root.GetComponent<NPCDialogManagerBehaviour>();
            kiosk.levelTransitionBehaviour = elevator;
            kiosk.influenceTarget = root.AddComponent<LockCameraActivable>();
            kiosk.animator = root.AddComponent<Animator>();
            kiosk.beforeElevatorUI = Menu(FirstScene.UI("BeforeElevatorCanvas", root.transform, typeof(Canvas)).transform);
            root.SetActive(true);
        }

        private static BeforeElevatorUI Menu(Transform canvas)
        {
            GameObject go = FirstScene.UI("BeforeElevatorUI", canvas);
            go.SetActive(false);
            BeforeElevatorUI menu = go.AddComponent<BeforeElevatorUI>();
            menu.moduleName = "BeforeElevatorUI";
            menu.timerTerm = ContractsData.Term("BeforeElevator/Timer", "{0}");
            menu.nbValidatedContractsTerm = ContractsData.Term("BeforeElevator/Validated", "{0}/{1}");
            menu.cancelTerm = ContractsData.Term("BeforeElevator/Cancel", "Cancel");
            menu.goBackTerm = ContractsData.Term("BeforeElevator/GoBack", "Go back");
            menu.goBackText = FirstScene.UI("GoBack", go.transform).AddComponent<Localize>();
            menu.proposedContractsParent = FirstScene.UI("Proposed", go.transform);
            GameObject validated = FirstScene.UI("Validated", go.transform);
            Button[] buttons = new Button[Contracts.Count];
            for (int i = 0; i < Contracts.Count; i++)
            {
                menu.proposedContractsUI.Add(Card("Proposed" + i, menu.proposedContractsParent.transform));
                buttons[i] = menu.proposedContractsUI[i].GetComponent<Button>();
                menu.validatedContractsUI.Add(Card("Validated" + i, validated.transform));
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnLeft = buttons[(i + buttons.Length - 1) % buttons.Length];
                navigation.selectOnRight = buttons[(i + 1) % buttons.Length];
                buttons[i].navigation = navigation;
            }
            menu.timeBeforeCloseMenuOnContractAll = 1f;
            DeathAndBoss.Filled(menu);
            // Inactive until shown and again once hidden: its Update reads the pad unchecked.
            menu.destroyDisableAfterTime = 0.01f;
            return menu;
        }

        /// <summary>A contract card: clicking plays its choice clip, whose end hands the choice to the menu.</summary>
        private static BeforeElevatorContractUI Card(string name, Transform parent)
        {
            GameObject go = FirstScene.UI(name, parent, typeof(Animator));
            BeforeElevatorContractUI card = go.AddComponent<BeforeElevatorContractUI>();
            card.animator = go.GetComponent<Animator>();
            foreach (BeforeElevatorContractUI.InstantEffectUI effect in new[] { card.instantEffectUI, card.questEffectUI })
            {
                effect.textEffect = FirstScene.Text("Effect", go.transform);
                effect.imageEffect = FirstScene.UI("EffectImage", go.transform).AddComponent<Image>();
                effect.bigImageEffect = FirstScene.UI("BigImage", go.transform).AddComponent<Image>();
            }
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(card.OnClick);
            WeaponsSelection.On(card, card.OnSelected, card.OnUnselected);
            UIStateAnimation choose = go.AddComponent<UIStateAnimation>();
            choose.animator = card.animator;
            choose.parameter = "Choosed";
            choose.state = "Choosed";
            choose.endEvent = nameof(BeforeElevatorContractUI.OnChoosedAnimationDone);
            return DeathAndBoss.Filled(card);
        }
    }
}
